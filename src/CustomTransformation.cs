/*
 * Maps a quotation document onto a sales order within the AIS2 transformation framework.
 * CustomTransformation loads its serialized model from a resource embedded in this assembly. It
 * also declares two parallel arrays of property paths, where each index pairs a quotation path
 * with a sales order path. CustomerIDTransformation turns the quotation's account id into a
 * customer id. It walks from the source application to its Accounts entity, then to the
 * association and its query, and runs that query with an identity built from the account id. It
 * then reads IdentityValue from the document linked to the result. A missing lookup step, no
 * match, or more than one match ends in an exception.
 */
using System;
using System.Reflection;
using System.IO;
using AIS2.Adapter.Data;
using AIS2.Adapter.Data.Types;
using AIS2.Adapter.Integration;
using AIS2.Transformation;


namespace AIS2.CustomTransformations
{
    #region Custom Transformation
	[AIS2.Adapter.Integration.Component("CustomTransformation")]
	public class CustomTransformation : AIS2.Transformation.Transformation
	{
		public CustomTransformation(CollaborationBase parent) : base(parent)
		{ }
		protected override System.IO.Stream SerializedModel
		{
			// The resource name must match a resource embedded in the executing assembly;
			// GetManifestResourceStream returns null when no resource has that name.
			get { return this.ExecutingAssembly.GetManifestResourceStream("e78aed6b-50c6-43d2-bf82-732c269fda24.xml"); }
		}
		protected override Assembly ExecutingAssembly
		{
			get { return Assembly.GetExecutingAssembly(); }
		}
		protected override string[] GetAffectedSourceProperties()
		{
			// The size 11 must equal the number of assignments below, and each index must line up
			// with the same index in GetAffectedTargetProperties, e.g. index 2 AccountID pairs
			// with CustomerID and index 5 ReferencePrice with Price.
			string[] affectedSourceProperties = new string[11];

			affectedSourceProperties[0] = "/QuotationDocument/S_City";
			affectedSourceProperties[1] = "/QuotationDocument/QuotationLineItems/QuotationLineItemDocument/ProductID";
			affectedSourceProperties[2] = "/QuotationDocument/AccountID";
			affectedSourceProperties[3] = "/QuotationDocument/S_Country";
			affectedSourceProperties[4] = "/QuotationDocument/DateOfEntry";
			affectedSourceProperties[5] = "/QuotationDocument/QuotationLineItems/QuotationLineItemDocument/ReferencePrice";
			affectedSourceProperties[6] = "/QuotationDocument/QuotationLineItems/QuotationLineItemDocument/NumberOfUnits";
			affectedSourceProperties[7] = "/QuotationDocument/QuotationLineItems";
			affectedSourceProperties[8] = "/QuotationDocument/S_Number";
			affectedSourceProperties[9] = "/QuotationDocument/S_PostalCode";
			affectedSourceProperties[10] = "/QuotationDocument/S_Street";

			return affectedSourceProperties;
		}
		protected override string[] GetAffectedTargetProperties()
		{
			// Keep this order identical to the source array, since entries are paired by position.
			string[] affectedTargetProperties = new string[11];

			affectedTargetProperties[0] = "/SalesOrder/S_City";
			affectedTargetProperties[1] = "/SalesOrder/SalesOrderLineItems/SalesOrderLineItem/ProductID";
			affectedTargetProperties[2] = "/SalesOrder/CustomerID";
			affectedTargetProperties[3] = "/SalesOrder/S_Country";
			affectedTargetProperties[4] = "/SalesOrder/DateOfEntry";
			affectedTargetProperties[5] = "/SalesOrder/SalesOrderLineItems/SalesOrderLineItem/Price";
			affectedTargetProperties[6] = "/SalesOrder/SalesOrderLineItems/SalesOrderLineItem/NumberOfUnits";
			affectedTargetProperties[7] = "/SalesOrder/SalesOrderLineItems";
			affectedTargetProperties[8] = "/SalesOrder/S_Number";
			affectedTargetProperties[9] = "/SalesOrder/S_PostalCode";
			affectedTargetProperties[10] = "/SalesOrder/S_Street";

			return affectedTargetProperties;
		}
	}
	#endregion

	#region Code Blocks
	#region CustomerIDTransformation (e0a45b29-fd5c-497c-b011-5e7c084a2b72)
	[CodeBlockAttribute("e0a45b29-fd5c-497c-b011-5e7c084a2b72")]
	public class CustomerIDTransformation : PropertyTransformation
	{
		#region Property Transformation Implementation.
		protected override object TransformProperty(object[] sources)
		{
			// Only the first source is used; if it is not an AisInt, the cast throws.
			return TransformPropertyInternal((AisInt)sources[0]);
		}
		#endregion

		private AisInt TransformPropertyInternal(
			AisInt accountid)
		{
			object mappedEntityId = null;

			// The account is resolved in the application that owns the source entity, so the
			// identity provider and query below belong to that same application.
			string sourceApplicationName = base.Context.SourceEntity.Parent.Name;
			string mappedEntityName = "Accounts";
			string associationName = "AccountAssociations";
			string queryName = "AccountAssociationQueries";
			string executeName = "ListReferencedFromAccount";
			string mappedProperty = "IdentityValue";
			string mappedIdentityProvider = "AccountID";

			// get the source application
			AdapterBase mappedApplication = base.Collaboration.Applications[sourceApplicationName];
			if (mappedApplication == null)
				throw new Exception("Application " + sourceApplicationName + " not found");

			// get the mapped entity (==Account)
			EntityBase mappedEntity = mappedApplication.Entities[mappedEntityName];
			if (mappedEntity == null)
				throw new Exception("Entity " + mappedEntityName + " not found");

			// get the association (==Account Association)
			AssociationBase accountAssociation = mappedEntity.Associations[associationName];
			if (accountAssociation == null)
				throw new Exception("Association " + associationName + " not found");

			// get the outbound association query ("get all account with id")
			QueryBase associationQuery = accountAssociation.Queries[queryName];
			if (associationQuery == null)
				throw new Exception("Query " + queryName + " not found");

			// instantiate the mapped identity provider (==AccountID)
			IdentityProviderName mappedProvider = new IdentityProviderName(sourceApplicationName, mappedIdentityProvider);
			if (mappedProvider == null)
				throw new Exception("Identity Provider " + mappedIdentityProvider + " not found");
			
			// establish the link between the business partner and the account
			IIdentityProvider mappedIdProvider = base.Collaboration.GetIdentityProvider(mappedProvider);
			// The identity ties the incoming account id to that application's AccountID identity
			// provider, which is what the association query expects as input.
			Identity accountIdentity = new Identity(mappedIdProvider, Convert.ToInt32(accountid));

			// now execute the query...
			IteratorBase iterator = associationQuery.Execute(executeName, accountIdentity);
			if (iterator != null)
			{
				// The first Read moves onto the first result; false means the account has no link,
				// and the result stays null.
				if (iterator.Read())
				{
					// the requested account is available

					Identity mappedAccountIdentity = iterator.Identity;
					if (mappedAccountIdentity != null)
					{
						// the mapped account identity is available

						// now, check whether no other (account) entity is matching...
						AisDocument mappedBpDocument = accountAssociation.GetDocument(mappedAccountIdentity);
						mappedEntityId = mappedBpDocument[mappedProperty].Value;

						// A second successful Read means the account links to more than one
						// entity, so the value is discarded rather than picking one arbitrarily.
						if (iterator.Read())
						{
							// too many links found!
							mappedEntityId = null;
						}
					}
				}
			}

			// The result is null when the iterator is null, there are no rows, the identity is
			// null, the link is ambiguous, or IdentityValue itself is null.
			if (mappedEntityId == null)
				throw new Exception("MappingException: Account not linked");

			// IdentityValue must convert to Int32; a value that cannot be converted throws here.
			return new AisInt(Convert.ToInt32(mappedEntityId));
		}
	}
	#endregion
	#endregion

}

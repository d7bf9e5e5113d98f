using System;
using System.Xml.Linq;
using AIS2.Adapter.Data;
using AIS2.Adapter.Integration;
using AIS2.CustomTransformations;

namespace AIS2.Example
{
	// Does the integration server's part: builds the collaboration, runs the component on a
	// quotation file and prints the sales order.
	// Usage: QUOTATION.xml [ACCOUNT=CUSTOMER ...]
	public static class Program
	{
		public static int Main(string[] args)
		{
			try
			{
				CollaborationBase collaboration = new CollaborationBase();
				AdapterBase crm = new AdapterBase("CRM");
				EntityBase accounts = new EntityBase(crm);
				AssociationBase association = new AssociationBase();
				association.Queries["AccountAssociationQueries"] = new QueryBase(association, "ListReferencedFromAccount");
				accounts.Associations["AccountAssociations"] = association;
				crm.Entities["Accounts"] = accounts;
				collaboration.Applications[crm.Name] = crm;

				// each ACCOUNT=CUSTOMER links the account's identity to a document naming the customer
				IIdentityProvider provider = collaboration.GetIdentityProvider(new IdentityProviderName(crm.Name, "AccountID"));
				for (int i = 1; i < args.Length; i++)
				{
					string[] pair = args[i].Split('=');
					association.Link(new Identity(provider, int.Parse(pair[0])), new AisDocument("Link", new XElement("IdentityValue", pair[1])));
				}

				AisDocument quotation = new AisDocument(XElement.Load(args[0]));
				Console.WriteLine(new CustomTransformation(collaboration).Transform(new EntityBase(crm), quotation));
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}
	}
}

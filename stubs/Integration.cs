// Stand-in for the integration server's adapter types: applications, entities, associations,
// their queries and identities, held in memory. Not the server.
using System;
using System.Collections.Generic;
using AIS2.Adapter.Data;

namespace AIS2.Adapter.Integration
{
	public class ComponentAttribute : Attribute
	{
		public ComponentAttribute(string name)
		{ }
	}

	// Gives null for a name it does not hold.
	public class NamedCollection<T> : Dictionary<string, T> where T : class
	{
		public new T this[string name]
		{
			get { T item; this.TryGetValue(name, out item); return item; }
			set { base[name] = value; }
		}
	}

	public interface IIdentityProvider
	{ }

	public record IdentityProviderName(string Application, string Name) : IIdentityProvider;

	public record Identity(IIdentityProvider Provider, object Value);

	public class CollaborationBase
	{
		public NamedCollection<AdapterBase> Applications { get; } = new NamedCollection<AdapterBase>();

		// A provider is known by its application and name, so equal names give the same provider.
		public IIdentityProvider GetIdentityProvider(IdentityProviderName name)
		{
			return name;
		}
	}

	public class AdapterBase
	{
		public AdapterBase(string name)
		{
			this.Name = name;
		}
		public string Name { get; }
		public NamedCollection<EntityBase> Entities { get; } = new NamedCollection<EntityBase>();
	}

	public class EntityBase
	{
		public EntityBase(AdapterBase parent)
		{
			this.Parent = parent;
		}
		public AdapterBase Parent { get; }
		public NamedCollection<AssociationBase> Associations { get; } = new NamedCollection<AssociationBase>();
	}

	// Holds links from an identity to a document; the association is the provider of each link's identity.
	public class AssociationBase : IIdentityProvider
	{
		private readonly List<(Identity From, AisDocument Document)> links = new List<(Identity From, AisDocument Document)>();
		public NamedCollection<QueryBase> Queries { get; } = new NamedCollection<QueryBase>();

		public void Link(Identity from, AisDocument document)
		{
			this.links.Add((from, document));
		}
		public IEnumerable<Identity> LinksFrom(Identity from)
		{
			for (int i = 0; i < this.links.Count; i++)
			{
				if (this.links[i].From.Equals(from))
					yield return new Identity(this, i);
			}
		}
		public AisDocument GetDocument(Identity identity)
		{
			return this.links[(int)identity.Value].Document;
		}
	}

	public class QueryBase
	{
		private readonly AssociationBase association;
		private readonly string executeName;

		public QueryBase(AssociationBase association, string executeName)
		{
			this.association = association;
			this.executeName = executeName;
		}
		public IteratorBase Execute(string executeName, Identity identity)
		{
			return executeName == this.executeName ? new IteratorBase(this.association.LinksFrom(identity)) : null;
		}
	}

	public class IteratorBase
	{
		private readonly IEnumerator<Identity> rows;

		public IteratorBase(IEnumerable<Identity> rows)
		{
			this.rows = rows.GetEnumerator();
		}
		public Identity Identity
		{
			get { return this.rows.Current; }
		}
		public bool Read()
		{
			return this.rows.MoveNext();
		}
	}
}

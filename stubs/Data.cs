// Stand-in for the integration server's document and value types. Not the server.
using System.Xml.Linq;

namespace AIS2.Adapter.Data
{
	public class AisDocument : XElement
	{
		public AisDocument(XElement other) : base(other)
		{ }
		public AisDocument(XName name, params object[] content) : base(name, content)
		{ }
		public XElement this[string name]
		{
			get { return this.Element(name); }
		}
	}
}

namespace AIS2.Adapter.Data.Types
{
	public class AisInt
	{
		private readonly int value;

		public AisInt(int value)
		{
			this.value = value;
		}
		public static implicit operator int(AisInt number)
		{
			return number.value;
		}
		public override string ToString()
		{
			return this.value.ToString();
		}
	}
}

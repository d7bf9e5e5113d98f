// Stand-in for the integration server's mapping engine and code block types. Not the server.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using AIS2.Adapter.Data;
using AIS2.Adapter.Data.Types;
using AIS2.Adapter.Integration;

namespace AIS2.Transformation
{
	public class CodeBlockAttribute : Attribute
	{
		public CodeBlockAttribute(string id)
		{
			this.Id = id;
		}
		public string Id { get; }
	}

	public record TransformationContext(EntityBase SourceEntity);

	public abstract class PropertyTransformation
	{
		protected TransformationContext Context { get; private set; }
		protected CollaborationBase Collaboration { get; private set; }
		protected abstract object TransformProperty(object[] sources);

		internal object Transform(TransformationContext context, CollaborationBase collaboration, object source)
		{
			this.Context = context;
			this.Collaboration = collaboration;
			return this.TransformProperty(new object[] { source });
		}
	}

	public abstract class Transformation
	{
		private readonly CollaborationBase collaboration;

		protected Transformation(CollaborationBase collaboration)
		{
			this.collaboration = collaboration;
		}
		protected abstract Stream SerializedModel { get; }
		protected abstract Assembly ExecutingAssembly { get; }
		protected abstract string[] GetAffectedSourceProperties();
		protected abstract string[] GetAffectedTargetProperties();

		// Builds the target document: source entry i goes to target entry i, an element on the way to
		// a listed path takes the target's name at its depth, and an unlisted element is left out.
		public AisDocument Transform(EntityBase sourceEntity, AisDocument source)
		{
			XElement model = XElement.Load(this.SerializedModel);
			string[] sources = this.GetAffectedSourceProperties();
			string[] targets = this.GetAffectedTargetProperties();
			TransformationContext context = new TransformationContext(sourceEntity);
			AisDocument target = new AisDocument(targets[0].Split('/')[1]);

			void Map(XElement from, string path, XElement to)
			{
				foreach (XElement child in from.Elements())
				{
					string childPath = path + "/" + child.Name;
					int i = Array.FindIndex(sources, s => s == childPath || s.StartsWith(childPath + "/"));
					if (i < 0)
						continue;
					XElement item = new XElement(targets[i].Split('/')[childPath.Split('/').Length - 1]);
					to.Add(item);
					if (child.HasElements)
					{
						Map(child, childPath, item);
						continue;
					}
					XElement block = model.Elements("CodeBlock").FirstOrDefault(b => (string)b.Attribute("Target") == targets[i]);
					if (block == null)
						item.Value = child.Value;
					else
					{
						// the model hands this target to the code block with its id
						Type type = this.ExecutingAssembly.GetTypes().First(t => t.GetCustomAttribute<CodeBlockAttribute>()?.Id == (string)block.Attribute("Id"));
						PropertyTransformation code = (PropertyTransformation)Activator.CreateInstance(type);
						item.Value = code.Transform(context, this.collaboration, new AisInt(int.Parse(child.Value))).ToString();
					}
				}
			}
			Map(source, "/" + source.Name, target);
			return target;
		}
	}
}

/*
 * Saves a list of objects as XML and rebuilds objects from such XML. Writing emits an Objects root
 * with one Object element per object, carrying type, id and parentId, plus one Property element
 * per serializable property. Reading makes a single forward pass. Each Object element creates an
 * object through a CREATE_OBJECT query on the message bus, and each Property element after it is
 * applied to that most recent object.
 */
using telrara.Info;
using telrara.Project;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using telrara.Executors;
using telrara.Buses;

namespace telrara.Objects
{
	public class XmlObjectListSerializer : ObjectListSerializer
	{
		public override void deserialize(Stream stream, System.Action<int> progressCallback)
		{
			if (stream == null)
			{
				return;
			}

			// Holds the object from the latest Object element. A Property element that comes
			// before any Object element, or after one whose type could not be created, finds null
			// and is skipped.
			IObject obj = null;
			int prevProgressPercent = 0;

			using (XmlReader reader = XmlReader.Create(stream))
			{
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						string name = reader.Name;
						if (name == "Object")
						{
							obj = deserializeObject(reader);

							//progress notification
							long pos = stream.Position;
							// The percent is the stream position over its length: position 512 of
							// 2048 gives 25.
							long streamLength = stream.Length;

							int progressPercent = (int)((pos / (float)streamLength) * 100.0f);
							if (prevProgressPercent != progressPercent && progressCallback != null)
							{
								progressCallback(progressPercent);
								prevProgressPercent = progressPercent;
							}
						}
						else if (name == "Property")
						{
							deserializeProperty(obj, reader);
						}
					}
				}
			}
		}

		public override void serialize(List<telrara.Objects.IObject> objects, Stream stream, System.Action<int> progressCallback)
		{
			if (objects == null)
			{
				return;
			}

			if (stream == null)
			{
				return;
			}

			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			int prevProgressPercent = 0;

			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement("Objects");

				int objectsCount = objects.Count;

				for (int i = 0; i < objects.Count; i++)
				{
					serializeObject(objects[i], writer);

					//progress notification
					int progressPercent = (int)(i / (float)objectsCount * 100.0f);

					// The percent uses the index before the object counts as done, so with 4
					// objects it is 0, 25, 50, 75. The first 0 matches the start value and is not
					// reported, and 100 is never reported.
					if (prevProgressPercent != progressPercent && progressCallback != null)
					{
						progressCallback(progressPercent);
						prevProgressPercent = progressPercent;
					}
				}

				writer.WriteEndElement();

				writer.Flush();
			}
		}
		
		private IObject deserializeObject(XmlReader reader)
		{ 
			if (reader == null)
			{
				return null;
			}

			string typeName = reader.GetAttribute("type");
			string idString = reader.GetAttribute("id");
			string parentIdString = reader.GetAttribute("parentId");

			IObject obj = createObjectByClassName(typeName);
			if (obj != null)
			{
				obj.setId(idString);
				obj.setParentId(parentIdString);
			}
			return obj;
		}

		private void deserializeProperty(IObject obj, XmlReader reader)
		{ 
			string name = reader.GetAttribute("name"); 
			string type = reader.GetAttribute("type"); 
			// This read leaves the reader on the element's end tag. The outer Read loop then
			// continues from the next node.
			string value = reader.ReadString();

			if (obj != null)
			{
				// Notification is switched off only around this one set and is then set to true.
				obj.IsChangeNotificationEnabled = false;
				obj.setPropertyValue(name, value);
				obj.IsChangeNotificationEnabled = true;
			}
		}

		private void serializeObject(IObject obj, XmlWriter writer)
		{
			if (obj == null)
			{
				return;
			}

			if (writer == null)
			{
				return;
			}

			writer.WriteStartElement("Object");

			// Only the short type name is written, and reading passes it back as the class name
			// for the CREATE_OBJECT query. An object without a parent gets an empty parentId.
			writer.WriteAttributeString("type", obj.GetType().Name);
			writer.WriteAttributeString("id", obj.getId());
			IObject parent = obj.getParent();
			if (parent != null)
			{
				writer.WriteAttributeString("parentId", parent.getId());
			}
			else
			{
				writer.WriteAttributeString("parentId", string.Empty);
			}
			

			IEnumerable<IProperty> properties = obj.getProperties();
			foreach (IProperty property in properties)
			{
				if (obj.isPropertySerializable(property))
				{
					serializeProperty(property, writer);
				}
			}
								
			writer.WriteEndElement();
		}

		private void serializeProperty(IProperty property, XmlWriter writer)
		{
			if (property == null)
			{
				return;
			}

			writer.WriteStartElement("Property");

			writer.WriteAttributeString("name", property.Name);
			writer.WriteAttributeString("type", property.PropertyType.Name);

			// The value written is the property's ToString text, and reading hands that same text
			// to setPropertyValue.
			writer.WriteValue(property.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns whatever the query holds under Object after sendQuery, with null given as the
		/// fallback argument.
		/// </summary>
		private IObject createObjectByClassName(string className)
		{
			CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT);
			query.setParameter("ClassName", className);
			MessageBus.sendQuery(query);

			IObject obj = query.getParameter<IObject>("Object", null);

			return obj;
		}

	}
}

/*
 * Writes sections of data records as an XML tree and loads such a tree back into a dictionary
 * keyed by section name. A Data root holds Section elements named by a name attribute. Each
 * Section holds DataRecord elements with a sourceId attribute and an optional tag attribute, a
 * RelativeTime child, and a Quantity child whose name attribute carries the parameter name. The
 * overloads that take a progress callback forward to the plain ones and never call it.
 */
using telrara.Project;
using telrara.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace telrara.Data
{
	public class XMLDataSerializer : DataSerializer
	{
		public override void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<int> progressCallback)
		{
			serialize(data, stream);
		}

		public override void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream)
		{
			if (data == null)
				return;

			if (stream == null)
				return;

			// The whole document is built in memory and saved in one call, so nothing reaches the
			// stream until every record has been added.
			XDocument doc = new XDocument();
			XElement root = new XElement("Data");
			doc.Add(root);

			foreach (KeyValuePair<string, List<IDataRecord>> pair in data)
			{
				XElement node_section = new XElement("Section");
				root.Add(node_section);

				//name
				XAttribute atr_name = new XAttribute("name", pair.Key);
				node_section.Add(atr_name);

				List<IDataRecord> recordList = pair.Value;

				for (int j = 0; j < recordList.Count; j++)
				{
					var element = serializeDataRecord(recordList[j]);

					node_section.Add(element);
				}
			}

			doc.Save(stream);
			
		}
		
		/// <summary>
		/// Only the source ID, tag, time, parameter name and value are written. The source file
		/// prefix is not written, so it is absent after a round trip. A null tag or parameter name
		/// leaves its attribute out.
		/// </summary>
		private XElement serializeDataRecord(IDataRecord record)
		{
			XElement element = new XElement("DataRecord");

			XAttribute atrSourceId = new XAttribute("sourceId", record.SourceID); 
			element.Add(atrSourceId);

			if (record.Tag != null)
			{
				XAttribute atrTag = new XAttribute("tag", record.Tag);
				element.Add(atrTag);
			}

			XElement elementRelativeTime = new XElement("RelativeTime", record.RelativeTime.ToString());
			element.Add(elementRelativeTime);

			string valueString = record.Value.ToString();

			XElement elementQuantity = new XElement("Quantity", valueString);
			if (record.ParameterName != null)
			{
				XAttribute atrParameterName = new XAttribute("name", record.ParameterName);

				elementQuantity.Add(atrParameterName);
			}
			element.Add(elementQuantity);

			return element;
		}

		public override void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<int> progressCallback)
		{
			deserialize(data, stream);
		}


		public override void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream)
		{
			if (data == null)
				return;

			if (stream == null)
				return;

			// A DTD in the input is rejected rather than processed, and no resolver is set for
			// external resources.
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.DtdProcessing = DtdProcessing.Prohibit;
			readerSettings.XmlResolver = null;

			XDocument docData;
			using (XmlReader xmlReader = XmlReader.Create(stream, readerSettings))
			{
				docData = XDocument.Load(xmlReader);
			}
			XElement rootElement = docData.Element("Data");
			if (rootElement == null)
			{
				return;
			}
			var sectionElements = rootElement.Elements("Section");

			if (sectionElements == null)
			{
				return;
			}

			foreach (var sectionElement in sectionElements)
			{
				var sectionNameAttribute = sectionElement.Attribute("name");
				if (sectionNameAttribute != null)
				{
					string sectionName = sectionNameAttribute.Value;
					// A section whose name is blank, is already a key in data, or repeats an
					// earlier section in the file is skipped whole. Only the first occurrence of a
					// name is loaded.
					if (!string.IsNullOrWhiteSpace(sectionName) && !data.ContainsKey(sectionName))
					{
						List<IDataRecord> list = new List<IDataRecord>();

						var recordElements = sectionElement.Elements("DataRecord");

						foreach (var recordElement in recordElements)
						{
							IDataRecord record = deserializeRecord(recordElement);

							if (record != null)
							{
								list.Add(record);
							}
						}
						data.Add(sectionName, list);
					}
				}
			}

		}

		/// <summary>
		/// A record without a sourceId attribute or a RelativeTime element yields null, and the
		/// caller leaves it out.
		/// </summary>
		private IDataRecord deserializeRecord(XElement recordElement)
		{
			IDataRecord record = new CDataRecord();

			var srcIDAttr = recordElement.Attribute("sourceId");
			if (srcIDAttr == null)
			{
				return null;
			}
			record.SourceID = srcIDAttr.Value;

			var tagAttr = recordElement.Attribute("tag");
			if (tagAttr != null)
			{
				record.Tag = tagAttr.Value;
			}

			var timeElement = recordElement.Element("RelativeTime");
			if (timeElement == null)
			{
				return null;
			}

			double time;
			// The parse result is ignored, so unparsable text still gives a record with whatever
			// the out parameter holds.
			CCommonFunctions.TryStrToDouble(timeElement.Value, out time);
			record.RelativeTime = time;

			var quantityElements = recordElement.Elements("Quantity");
			if (quantityElements == null)
			{
				return null;
			}
			
			// When several Quantity elements carry a name, the last one sets both the parameter
			// name and the value. A Quantity without a name is ignored.
			foreach (var quantityElement in quantityElements)
			{
				var nameAttr = quantityElement.Attribute("name");
				if (nameAttr != null)
				{
					record.ParameterName = nameAttr.Value;

					double value;
					CCommonFunctions.TryStrToDouble(quantityElement.Value, out value);
					record.Value = value;
				}
			}

			return record;
		}

	}
}

/*
 * Writes sections of data records to a stream as semicolon-separated text lines and reads that
 * text back into a dictionary keyed by section name. Each section starts with a "Section: " header
 * line, followed by one line per record. Reading relies on that order, because each record is
 * attached to the list of the most recent header. In both directions, progress goes to an optional
 * callback only when the integer percent changes.
 */
using telrara.Project;
using telrara.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace telrara.Data
{
	public class CSVDataSerializer : DataSerializer
	{

		public override void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream)
		{
			serialize(data, stream, null);
		}

		public override void serialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<int> progressCallback)
		{
			if (data == null)
				return;

			if (stream == null)
				return;

			StreamWriter writer = new StreamWriter(stream);

			// This first pass only totals the record counts, so that progress can be a share of
			// all records across every section.
			int totalRecordsCount = 0;
			foreach (KeyValuePair<string, List<IDataRecord>> pair in data)
			{
				List<IDataRecord> recordList = pair.Value;
				if (recordList != null)
				{
					totalRecordsCount += recordList.Count;
				}
			}

			int writedRecordCount = 0;

			int prevProgressPercent = 0;

			foreach (KeyValuePair<string, List<IDataRecord>> pair in data)
			{
				writer.WriteLine("Section: " + pair.Key); 

				List<IDataRecord> recordList = pair.Value;

				for (int j = 0; j < recordList.Count; j++)
				{
					serializeDataRecord(writer, recordList[j]);

					// The percent is truncated toward zero. With 3 records in total it goes 33,
					// 66, 100, and each change fires the callback once.
					writedRecordCount++;

					//progress notification
					int progressPercent = (int)((writedRecordCount / (float)totalRecordsCount) * 100.0f);
					if (progressCallback != null && progressPercent != prevProgressPercent)
					{
						progressCallback(progressPercent);
						prevProgressPercent = progressPercent;
					}

					// This flushes every 10000 records within a section, counting from j = 0. The
					// flush after the loop writes whatever remains.
					if (j%10000 == 0)
					{
						writer.Flush();
					}
				}

				writer.Flush();
			}


		}



		/// <summary>
		/// Each record becomes one line of six fields in a fixed order, each followed by ";", so
		/// the line ends with a separator, for example "S1;T;1.5;P;2;pre;".
		/// </summary>
		private void serializeDataRecord(StreamWriter writer, IDataRecord record)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(record.SourceID + ";");
			sb.Append(record.Tag + ";");
			sb.Append(record.RelativeTime.ToString() + ";");
			sb.Append(record.ParameterName + ";");

			string value = record.Value.ToString();
			sb.Append(value + ";");

			sb.Append(record.SourceFilePrefix + ";");

			writer.WriteLine(sb.ToString());
		}

		public override void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream)
		{
			deserialize(data, stream, null);
		}

		public override void deserialize(Dictionary<string, List<IDataRecord>> data, Stream stream, Action<int> progressCallback)
		{
			if (data == null)
				return;

			if (stream == null)
				return;

			StreamReader reader = new StreamReader(stream);

			string sectionName = "";
			List<IDataRecord> currentSectionList = null;

			int prevProgressPercent = 0;

			while (!reader.EndOfStream)
			{
				string recordStr = reader.ReadLine();

				if (string.IsNullOrWhiteSpace(recordStr))
				{
					continue;
				}

				recordStr = recordStr.Trim();

				if (recordStr.StartsWith("Section: "))
				{
					sectionName = recordStr.Substring("Section: ".Length);

					// A header with a blank name is ignored, and the records after it go on to the
					// previous list. A new list is added to data only when the name is not already
					// a key.
					if (!string.IsNullOrWhiteSpace(sectionName))
					{
						currentSectionList = new List<IDataRecord>();
						if (!data.ContainsKey(sectionName))
						{
							data.Add(sectionName, currentSectionList);
						}
					}
				}
				else
				{
					string[] arr = recordStr.Split(';');

					// A written line splits into seven pieces, and the last one is empty. Five
					// pieces are required. The sixth, the file prefix, defaults to empty when
					// absent. A line whose time or value fails TryStrToDouble is skipped.
					if (arr.Length >= 5)
					{
						int i = 0;
						string sourceId = arr[i++];
						string tag = arr[i++];

						double timestamp;
						if (CCommonFunctions.TryStrToDouble(arr[i++], out timestamp))
						{
							string parameter = arr[i++];

							double value;
							if (CCommonFunctions.TryStrToDouble(arr[i++], out value))
							{

								string srcNamePrefix = (arr.Length > i) ? arr[i++] : string.Empty;

								IDataRecord record = new CDataRecord();
								record.SourceID = sourceId;
								record.Tag = tag;
								record.RelativeTime = timestamp;
								record.ParameterName = parameter;
								record.Value = value;
								record.SourceFilePrefix = srcNamePrefix;

								// Records read before any header have no list and are dropped.
								if (currentSectionList != null)
								{
									currentSectionList.Add(record);
								}

								//progress notification
								long pos = stream.Position;
								// Progress is the stream position over its length, measured after
								// each parsed record. A zero-length stream reports 0.
								long streamLength = stream.Length;

								int progressPercent = 0;
								if (streamLength > 0)
								{
									progressPercent = (int)((pos / (float)streamLength) * 100.0f);
								}
								if (progressCallback != null && prevProgressPercent != progressPercent)
								{
									progressCallback(progressPercent);
									prevProgressPercent = progressPercent;
								}
							}
						}
					}
				}
			}
		}



	}
}

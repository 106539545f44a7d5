/*
 * Reads and writes parts of a ZIP package through System.IO.Packaging, either in a package file
 * named by path or in a package held in a caller's stream. Methods create or replace single parts
 * from a data stream, copy files into parts, and copy parts to new names within a package or from
 * a previous package file. Others read one part into a stream, delete every part not on a keep
 * list, and extract parts to files. Part names become relative URIs used as given, except in
 * extractParts, which adds the leading "/". Each part gets an empty content type and normal
 * compression.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.IO.Packaging;

namespace telrara.Project
{
	public class ProjectPackageManager
	{
		public void saveToNewPackage(string packageFileName, string partName, Stream dataStream)
		{
			if (dataStream == null)
				return;

			// Rewinding makes the whole data stream copy, wherever the caller left its position,
			// so the stream must be seekable.
			dataStream.Position = 0;

			// FileMode.Create replaces any existing file, so the package holds only this one part.
			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, FileMode.Create, FileAccess.ReadWrite))
			{
				PackagePart packagePart = package.CreatePart(new Uri(partName, UriKind.Relative), string.Empty, CompressionOption.Normal);

				using (Stream packageStream = packagePart.GetStream())
				{
					dataStream.CopyTo(packageStream);
				}
			}
		}

		public void saveToPackageReplaceExisting(string packageFileName, string partName, Stream dataStream)
		{
			if (dataStream == null)
				return;

			dataStream.Position = 0;

			FileMode packageFileMode = FileMode.Open;
			// A missing file is created. An existing package is opened instead, so its other parts
			// are kept.
			if (!File.Exists(packageFileName))
			{
				packageFileMode = FileMode.Create;
			}

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, packageFileMode, FileAccess.ReadWrite))
			{
				Uri partUri = new Uri(partName, UriKind.Relative);

				// The old part is deleted first because a part cannot be created under a URI that
				// already exists.
				if (package.PartExists(partUri))
				{
					package.DeletePart(partUri);
				}

				PackagePart packagePart = package.CreatePart(partUri, string.Empty, CompressionOption.Normal);

				using (Stream packageStream = packagePart.GetStream())
				{
					dataStream.CopyTo(packageStream);
				}
			}
		}

		public void saveToPackageReplaceExistingStream(Stream out_stream, string partName, Stream dataStream)
		{
			if (dataStream == null)
				return;

			dataStream.Position = 0;
			
			// An empty stream holds no package to open, so an empty package is written and closed
			// first, and the next Open reads it back. out_stream must be readable, writable and
			// seekable.
			if(out_stream.Length == 0)
			{
				using (ZipPackage package = (ZipPackage)ZipPackage.Open(out_stream, FileMode.Create))
				{
					//Create empty package
				}
			}

			FileMode packageFileMode = FileMode.Open;
			using (ZipPackage package = (ZipPackage)ZipPackage.Open(out_stream, packageFileMode))
			{
				Uri partUri = new Uri(partName, UriKind.Relative);

				if (package.PartExists(partUri))
				{
					package.DeletePart(partUri);
				}

				PackagePart packagePart = package.CreatePart(partUri, string.Empty, CompressionOption.Normal);

				using (Stream packageStream = packagePart.GetStream())
				{
					dataStream.CopyTo(packageStream);
				}
			}
		}

		/// <summary>
		/// Each pair copies the part named by Key to the part named by Value within the same
		/// package, replacing the target if it exists. Pairs with a blank name or a missing source
		/// are skipped.
		/// </summary>
		public void dublicateParts(string packageFileName, List<KeyValuePair<string, string>> parts)
		{
			if (parts == null || parts.Count == 0)
				return;

			if (!File.Exists(packageFileName))
				return;

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, FileMode.Open, FileAccess.ReadWrite))
			{
				for(int i = 0; i < parts.Count; i++)
				{
					string sourcePartName = parts[i].Key;
					string targetPartName = parts[i].Value;

					if (string.IsNullOrWhiteSpace(sourcePartName) || string.IsNullOrWhiteSpace(targetPartName))
						continue;

					Uri pkSourcePartUri = new Uri(sourcePartName, UriKind.Relative);
					Uri pkTargetPartUri = new Uri(targetPartName, UriKind.Relative);

					if (package.PartExists(pkSourcePartUri))
					{
						if (package.PartExists(pkTargetPartUri))
						{
							package.DeletePart(pkTargetPartUri);
						}

						Stream sourcePartStream = package.GetPart(pkSourcePartUri).GetStream();

						if (sourcePartStream != null)
						{
							Stream targetPartStream = package.CreatePart(pkTargetPartUri, string.Empty, CompressionOption.Normal).GetStream();

							if (targetPartStream != null)
							{
								sourcePartStream.CopyTo(targetPartStream);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Does the same copying as dublicateParts, on the package in out_stream. That stream must
		/// already contain a package, since it is opened with FileMode.Open.
		/// </summary>
		public void dublicatePartsStream(Stream out_stream, List<KeyValuePair<string, string>> parts)
		{
			if (parts == null || parts.Count == 0)
				return;

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(out_stream, FileMode.Open))
			{
				for (int i = 0; i < parts.Count; i++)
				{
					string sourcePartName = parts[i].Key;
					string targetPartName = parts[i].Value;

					if (string.IsNullOrWhiteSpace(sourcePartName) || string.IsNullOrWhiteSpace(targetPartName))
						continue;

					Uri pkSourcePartUri = new Uri(sourcePartName, UriKind.Relative);
					Uri pkTargetPartUri = new Uri(targetPartName, UriKind.Relative);

					if (package.PartExists(pkSourcePartUri))
					{
						if (package.PartExists(pkTargetPartUri))
						{
							package.DeletePart(pkTargetPartUri);
						}

						Stream sourcePartStream = package.GetPart(pkSourcePartUri).GetStream();

						if (sourcePartStream != null)
						{
							Stream targetPartStream = package.CreatePart(pkTargetPartUri, string.Empty, CompressionOption.Normal).GetStream();

							if (targetPartStream != null)
							{
								sourcePartStream.CopyTo(targetPartStream);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies each named part from the previous package into the current one under the same
		/// name. A part is copied only when the source has it and the target does not, so parts
		/// already in the target keep their content. The previous package is opened read-only.
		/// </summary>
		public void dublicateParts(string prev_packageFileName, string packageFileName, IEnumerable<string> partNames)
		{
			if (partNames == null || partNames.Count() == 0)
				return;

			if (!File.Exists(packageFileName))
				return;

			using (ZipPackage prevPackage = (ZipPackage)ZipPackage.Open(prev_packageFileName, FileMode.Open, FileAccess.Read))
			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, FileMode.Open, FileAccess.ReadWrite))
			{
				foreach (string partName in partNames)
				{
					if (string.IsNullOrWhiteSpace(partName))
						continue;

					var sourcePackage = prevPackage;
					var targetPackage = package;

					Uri pkSourcePartUri = new Uri(partName, UriKind.Relative);
					Uri pkTargetPartUri = new Uri(partName, UriKind.Relative);

					if (sourcePackage.PartExists(pkSourcePartUri) && !targetPackage.PartExists(pkTargetPartUri))
					{
						Stream sourcePartStream = sourcePackage.GetPart(pkSourcePartUri).GetStream();

						if (sourcePartStream != null)
						{
							Stream targetPartStream = targetPackage.CreatePart(pkTargetPartUri, string.Empty, CompressionOption.Normal).GetStream();

							if (targetPartStream != null)
							{
								sourcePartStream.CopyTo(targetPartStream);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Stream form of the copy from a previous package file, with the package in out_stream as
		/// the target.
		/// </summary>
		public void dublicatePartsSream(string prev_packageFileName, Stream out_stream, IEnumerable<string> partNames)
		{
			if (partNames == null || partNames.Count() == 0)
				return;


			using (ZipPackage prevPackage = (ZipPackage)ZipPackage.Open(prev_packageFileName, FileMode.Open, FileAccess.Read))
			using (ZipPackage package = (ZipPackage)ZipPackage.Open(out_stream, FileMode.Open, FileAccess.ReadWrite))
			{
				foreach (string partName in partNames)
				{
					if (string.IsNullOrWhiteSpace(partName))
						continue;

					var sourcePackage = prevPackage;
					var targetPackage = package;

					Uri pkSourcePartUri = new Uri(partName, UriKind.Relative);
					Uri pkTargetPartUri = new Uri(partName, UriKind.Relative);

					if (sourcePackage.PartExists(pkSourcePartUri) && !targetPackage.PartExists(pkTargetPartUri))
					{
						Stream sourcePartStream = sourcePackage.GetPart(pkSourcePartUri).GetStream();

						if (sourcePartStream != null)
						{
							Stream targetPartStream = targetPackage.CreatePart(pkTargetPartUri, string.Empty, CompressionOption.Normal).GetStream();

							if (targetPartStream != null)
							{
								sourcePartStream.CopyTo(targetPartStream);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Pairs partNames[i] with fileNames[i] up to the length of the shorter array. Each file's
		/// bytes go into that part, replacing any existing part. Entries with a blank part name or
		/// a missing file are skipped.
		/// </summary>
		public void saveToPackageReplaceExisting(string packageFileName, string[] partNames, string[] fileNames, Action<int> onProgress = null)
		{
			if (partNames == null || partNames.Length == 0)
				return;

			if (fileNames == null)
				return;

			FileMode packageFileMode = FileMode.Open;
			if (!File.Exists(packageFileName))
			{
				packageFileMode = FileMode.Create;
			}

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, packageFileMode, FileAccess.ReadWrite))
			{
				for (int i = 0; i < partNames.Length && i < fileNames.Length; i++)
				{
					string partName = partNames[i];
					string fileName = fileNames[i];

					if (string.IsNullOrWhiteSpace(partName) || !File.Exists(fileName))
						continue;

					Uri partUri = new Uri(partName, UriKind.Relative);

					if (package.PartExists(partUri))
					{
						package.DeletePart(partUri);
					}

					using (Stream packageStream = package.CreatePart(partUri, string.Empty, CompressionOption.Normal).GetStream())
					using (FileStream fileDataStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
					{
						fileDataStream.CopyTo(packageStream);
					}

					// Progress uses the index before the part counts as done. With 4 parts it
					// reports 0, 25, 50 and 75, and skipped entries report nothing.
					if (onProgress != null)
					{
						onProgress((int)(i / (double)partNames.Length*100));
					}
				}
			}
		}

		/// <summary>
		/// Same as the file-based overload above, but on the package in out_stream. An empty
		/// package is written first when the stream is empty.
		/// </summary>
		public void saveToPackageReplaceExistingStream(Stream out_stream, string[] partNames, string[] fileNames, Action<int> onProgress = null)
		{
			if (partNames == null || partNames.Length == 0)
				return;

			if (fileNames == null)
				return;

			if (out_stream.Length == 0)
			{
				using (ZipPackage package = (ZipPackage)ZipPackage.Open(out_stream, FileMode.Create))
				{
					//Create empty package
				}
			}

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(out_stream, FileMode.Open))
				{
					for (int i = 0; i < partNames.Length && i < fileNames.Length; i++)
					{
						string partName = partNames[i];
						string fileName = fileNames[i];

						if (string.IsNullOrWhiteSpace(partName) || !File.Exists(fileName))
							continue;

						Uri partUri = new Uri(partName, UriKind.Relative);

						if (package.PartExists(partUri))
						{
							package.DeletePart(partUri);
						}

						using (Stream packageStream = package.CreatePart(partUri, string.Empty, CompressionOption.Normal).GetStream())
						using (FileStream fileDataStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
						{
							fileDataStream.CopyTo(packageStream);
						}

						if (onProgress != null)
						{
							onProgress((int)(i / (double)partNames.Length * 100));
						}
					}
				}
			
		}

		public void readDataFromPackage(string packageFileName, string partName, Stream dataStream)
		{
			if (!File.Exists(packageFileName))
				return;

			if (string.IsNullOrWhiteSpace(partName))
				return;

			if (dataStream == null)
				return;

			// Part bytes are written into dataStream from its start. A missing part leaves the
			// stream untouched, and a missing file or blank name returns before the rewind.
			dataStream.Position = 0;

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, FileMode.Open, FileAccess.Read))
			{
				Uri pkPartUri = new Uri(partName, UriKind.Relative);

				if (package.PartExists(pkPartUri))
				{
					using (Stream packageStream = package.GetPart(pkPartUri).GetStream())
					{
						packageStream.CopyTo(dataStream);
					}
				}
			}
		}

		public void removeNonUsingParts(string packageFileName, IEnumerable<string> partNames)
		{
			if (!File.Exists(packageFileName))
				return;

			if (partNames == null)
				return;

			// Parts to delete are gathered during the scan and removed after it, so the part
			// collection is not changed while it is being enumerated.
			List<Uri> partsNamesToDelete = new List<Uri>();

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, FileMode.Open, FileAccess.ReadWrite))
			{
				foreach (PackagePart packagePart in package.GetParts())
				{
					Uri partUri = packagePart.Uri;
					string partName = partUri.ToString();

					// The test compares the part URI text, which starts with "/". Keep-list names
					// must include it: "/data.csv" keeps that part, but "data.csv" does not.
					if (!partNames.Contains(partName))
					{
						partsNamesToDelete.Add(partUri);
					}
				}

				foreach (Uri partUri in partsNamesToDelete)
				{
					package.DeletePart(partUri);
				}
			}
		}

		/// <summary>
		/// Stream form of removeNonUsingParts, on the package in out_stream.
		/// </summary>
		public void removeNonUsingPartsStream(Stream out_stream, IEnumerable<string> partNames)
		{
			if (partNames == null)
				return;

			List<Uri> partsNamesToDelete = new List<Uri>();

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(out_stream, FileMode.Open))
			{
				foreach (PackagePart packagePart in package.GetParts())
				{
					Uri partUri = packagePart.Uri;
					string partName = partUri.ToString();

					if (!partNames.Contains(partName))
					{
						partsNamesToDelete.Add(partUri);
					}
				}

				foreach (Uri partUri in partsNamesToDelete)
				{
					package.DeletePart(partUri);
				}
			}
		}

		public void extractParts(string packageFileName, string extractPath, string[] partNames, string[] fileNames)
		{
			if (!File.Exists(packageFileName))
				return;

			if (partNames == null)
				return;

			using (ZipPackage package = (ZipPackage)ZipPackage.Open(packageFileName, FileMode.Open, FileAccess.ReadWrite))
			{
				// Entries with a blank part name or file name are skipped. A part missing from the
				// package creates no file.
				for (int i = 0; i < partNames.Length && i < fileNames.Length; i++)
				{
					if (string.IsNullOrWhiteSpace(partNames[i]) ||
						string.IsNullOrWhiteSpace(fileNames[i]))
					{
						continue;
					}

					// The "/" is added here, so names are given without it: "data.csv" reads the
					// part "/data.csv".
					Uri partUri = new Uri("/" + partNames[i], UriKind.Relative);

					// Only the file-name portion of fileNames[i] is kept and joined to extractPath
					// with a backslash: "C:\tmp\a.csv" with extractPath "D:\out" becomes
					// "D:\out\a.csv". FileMode.Create overwrites an existing file.
					string fileName = extractPath + "\\" + Path.GetFileName(fileNames[i]);

					if (package.PartExists(partUri))
					{
						using (FileStream fileDataStream = new FileStream(fileName, FileMode.Create))
						using (Stream partDataStream = package.GetPart(partUri).GetStream())
						{
							partDataStream.CopyTo(fileDataStream);
						}
					}
				}
			}
		}
	}
}

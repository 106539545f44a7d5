/*
 * Reads and writes binary slice files made of records, each framed by its 4-byte length before and
 * after, and maps them to CSlice. A 146-byte header of three 30-character text records and one
 * record of six index bounds is followed by repeated frames, each a time record and a data record
 * of width × height floats. readFile wraps readStream and adds mesh and slice indices taken from
 * the file name. writeFile emits the same layout, and ExportToCsv samples several slices at one
 * point into a semicolon-separated table.
 */
using Parser.VELBELIA.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Parser.VELBELIA
{
    public class CSliceFileParser
    {
        /// <summary>
        /// lineIndex 0 takes the mesh index from the second token, and 1 takes the data file name;
        /// other indices are ignored. With no second token the mesh index is 1, but a non-numeric
        /// token gives 0 because int.TryParse zeroes it.
        /// </summary>
        public static void parseSMVFileSliceLine(string line, CSlice slice, int lineIndex = 0)
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                return;
            }
            if (slice == null)
            {
                return;
            }
            if (lineIndex == 0)
            {
                //SLCF 1 13
                var splitted = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var meshIndex = 1;
                if (splitted.Length >= 2)
                {
                    int.TryParse(splitted[1], out meshIndex);
                }
                slice.MeshIndex = meshIndex;
            }
            else if (lineIndex == 1)
            {
                var fileName = line.Trim();
                slice.SliceFileName = fileName;
            }
        }

        public CSlice readStream(Stream stream, bool readOnlyHeader = false)
        {
            var slice = new CSlice();
            if (stream == null)
            {
                return slice;
            }

            // Length and Position need a seekable stream. Anything shorter than the header returns
            // an empty CSlice, not null.
            var fileLen = stream.Length;
            if (fileLen < 146)
            {
                return slice;
            }
            // With readOnlyHeader only the header bytes are loaded, so no frames are read.
            if (readOnlyHeader)
            {
                if (fileLen > 146)
                {
                    fileLen = 146;
                }
            }
            var data = new byte[fileLen];
            stream.Position = 0;
            stream.Read(data, 0, data.Length);

            var pos = 0;
            // The header is 3 × (4 + 30 + 4) = 114 bytes of text records plus 4 + 24 + 4 = 32
            // bytes of bounds, 146 in all. The framing lengths only advance pos and are never
            // checked.
            var quantityLen = BitConverter.ToInt32(data, pos); pos += 4;
            slice.Quantity = Encoding.ASCII.GetString(data, pos, 30).Trim(); pos += 30;
            /*EorQuantityLen*/var _= BitConverter.ToInt32(data, pos); pos += 4;

            /*ShortNameLen*/var __  = BitConverter.ToInt32(data, pos); pos += 4;
            slice.ShortName = Encoding.ASCII.GetString(data, pos, 30).Trim(); pos += 30;
            /*EorShortNameLen*/var ___ = BitConverter.ToInt32(data, pos); pos += 4;

            /*UnitsLen*/ var ____ = BitConverter.ToInt32(data, pos); pos += 4;
            slice.Units = Encoding.ASCII.GetString(data, pos, 30).Trim(); pos += 30;
            /*EorUnitsLen*/ var _____ = BitConverter.ToInt32(data, pos); pos += 4;

            /*PosOrIjkLen*/var PosOrIjkLen = BitConverter.ToInt32(data, pos); pos += 4;
            slice.I1 = BitConverter.ToInt32(data, pos); pos += 4;
            slice.I2 = BitConverter.ToInt32(data, pos); pos += 4;
            slice.J1 = BitConverter.ToInt32(data, pos); pos += 4;
            slice.J2 = BitConverter.ToInt32(data, pos); pos += 4;
            slice.K1 = BitConverter.ToInt32(data, pos); pos += 4;
            slice.K2 = BitConverter.ToInt32(data, pos); pos += 4;
            /*EorPosOrIjkLen*/var EorPosOrIjkLen = BitConverter.ToInt32(data, pos); pos += 4;

            // The span equal to 1 is dropped, so for I1 = I2 = 5, J 0..10 and K 0..20 the grid is
            // 11 × 21. When no span is 1, the x and y spans are used and z is ignored.
            var xMeshIs = slice.I2 - slice.I1 + 1;
            var yMeshIs = slice.J2 - slice.J1 + 1;
            var zMeshIs = slice.K2 - slice.K1 + 1;
            int meshWidth;
            int meshHeight;
            if (xMeshIs == 1)
            {
                meshWidth = yMeshIs;
                meshHeight = zMeshIs;
            }
            else if (yMeshIs == 1)
            {
                meshWidth = xMeshIs;
                meshHeight = zMeshIs;
            }
            else
            {
                meshWidth = xMeshIs;
                meshHeight = yMeshIs;
            }
            slice.setSize(meshWidth, meshHeight);

            if (readOnlyHeader == false)
            {
                // Each frame is a 12-byte time record plus 4 + 4·w·h + 4 bytes of data, so an 11 ×
                // 21 grid takes 12 + 932 = 944 bytes. A file ending inside a frame makes
                // BitConverter throw.
                while (pos < data.Length)
                {
                    /*StartLen*/var StartLen = BitConverter.ToInt32(data, pos); pos += 4;
                    var time = BitConverter.ToSingle(data, pos); pos += 4;
                    /*StopLen*/var StopLen = BitConverter.ToInt32(data, pos); pos += 4;

                    /*DataLen*/var DataLen1 = BitConverter.ToInt32(data, pos); pos += 4;
                    var qtyElements = meshWidth * meshHeight;
                    var list = new List<CMeshElement>();
                    for (var i = 0; i < qtyElements; i++)
                    {
                        var value = BitConverter.ToSingle(data, pos); pos += 4;
                        var el = new CMeshElement();
                        el.Value = value;
                        list.Add(el);
                    }
                    slice.addValues(time, list);
                    /*EodataLen*/var DataLen2 = BitConverter.ToInt32(data, pos); pos += 4;
                }
            }
            return slice;
        }

        /// <summary>
        /// Stores the file name without its directory. Indices parsed from the name replace any
        /// that were set earlier.
        /// </summary>
        public void updateSliceIndexByFileName(CSlice slice, string fileName)
        {
            if (slice == null)
            {
                return;
            }
            int MeshIndex;
            int SliceIndex;
            GetMeshIndexFromFileName(fileName, out MeshIndex, out SliceIndex);
            slice.MeshIndex = MeshIndex;
            slice.SliceIndex = SliceIndex;
            slice.SliceFileName = Path.GetFileName(fileName);
        }

        /// <summary>
        /// Reads indices from the last two underscore-separated parts of the name without its
        /// extension. "room_2_13.sf" gives mesh 2 and slice 13, and "room_13.sf" gives mesh 1 and
        /// slice 13. A non-numeric mesh part falls back to 1, but a non-numeric last part leaves
        /// slice 0 because int.TryParse zeroes it.
        /// </summary>
        public static void GetMeshIndexFromFileName(string fileName, out int MeshIndex, out int SliceIndex)
        {
            MeshIndex = 1;
            SliceIndex = 1;
            
            var arr = Path.GetFileNameWithoutExtension(fileName).Split('_');

            if (arr.Length >= 2)
            {
                int.TryParse(arr[arr.Length - 1], out SliceIndex);
                if (arr.Length >= 3)
                {
                    if (int.TryParse(arr[arr.Length - 2], out MeshIndex) == false)
                    {
                        MeshIndex = 1;
                    }
                }
            }
        }

        public CSlice readFile(string fileName, bool readOnlyHeader = false)
        {
            CSlice slice = null;
            using (var s = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                slice = readStream(s, readOnlyHeader);
            }
            if (slice != null)
            {
                updateSliceIndexByFileName(slice, fileName);
            }
            return slice;
        }

        /// <summary>
        /// Writes the same record layout that readStream reads, replacing any existing file.
        /// Quantity, ShortName and Units must not be null, since Encoding.ASCII.GetBytes throws on
        /// null.
        /// </summary>
        public void writeFile(string fileName, CSlice slice)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }
            if (slice == null)
            {
                return;
            }
            using (var s = new FileStream(fileName, FileMode.Create))
            {
                writeString(s, slice.Quantity, 30);
                writeString(s, slice.ShortName, 30);
                writeString(s, slice.Units, 30);
                var len = 4 * 6;
                s.Write(BitConverter.GetBytes(len), 0, 4);
                s.Write(BitConverter.GetBytes(slice.I1), 0, 4);
                s.Write(BitConverter.GetBytes(slice.I2), 0, 4);
                s.Write(BitConverter.GetBytes(slice.J1), 0, 4);
                s.Write(BitConverter.GetBytes(slice.J2), 0, 4);
                s.Write(BitConverter.GetBytes(slice.K1), 0, 4);
                s.Write(BitConverter.GetBytes(slice.K2), 0, 4);
                s.Write(BitConverter.GetBytes(len), 0, 4);
                // Each element becomes a frame: a 4-byte time framed by length 4, then the values
                // framed by their byte count, which is count × 4.
                foreach (var kvp in slice.getElements())
                {
                    var value = kvp.Key;
                    var someLen = 4;
                    s.Write(BitConverter.GetBytes(someLen), 0, 4);
                    s.Write(BitConverter.GetBytes(value), 0, 4);
                    s.Write(BitConverter.GetBytes(someLen), 0, 4);
                    var list = kvp.Value;
                    var length = list.Count * 4;
                    s.Write(BitConverter.GetBytes(length), 0, 4);
                    foreach (var meshElement in list)
                    {
                        var iValue = meshElement.Value;
                        s.Write(BitConverter.GetBytes(iValue), 0, 4);
                    }
                    s.Write(BitConverter.GetBytes(length), 0, 4);
                }
            }
        }

        /// <summary>
        /// Writes one fixed-width text record. The string is space-padded or cut to fieldLen bytes,
        /// so "TEMP" becomes 4 characters plus 26 spaces in a 30-byte field, and characters outside
        /// ASCII are written as '?'.
        /// </summary>
        private void writeString(Stream stream, string str, int fieldLen)
        {
            stream.Write(BitConverter.GetBytes(fieldLen), 0, 4);
            var strLen = fieldLen;
            var buf = new byte[fieldLen];
            for (var i = 0; i < buf.Length; i++)
            {
                buf[i] = 32;
            }
            var arr = Encoding.ASCII.GetBytes(str);
            if (arr.Length < strLen)
            {
                strLen = arr.Length;
            }
            Buffer.BlockCopy(arr, 0, buf, 0, strLen);
            stream.Write(buf, 0, buf.Length);
            stream.Write(BitConverter.GetBytes(fieldLen), 0, 4);
        }

        /// <summary>
        /// Writes one row per entry of the first slice's values: its key goes under Time, and each
        /// slice's value follows, all separated by semicolons. Numbers use the writer's current
        /// culture, so the decimal mark may be a comma. An empty slices array makes enumerators[0]
        /// throw.
        /// </summary>
        public void ExportToCsv(string fileName, double x, double y, double z, params CSlice[] slices)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }
            if (slices == null)
            {
                return;
            }
            var dicts = new Dictionary<float, float>[slices.Length];
            var enumerators = new Dictionary<float, float>.Enumerator[slices.Length];
            for (int i = 0; i < slices.Length; i++)
            {
                dicts[i] = new Dictionary<float, float>();
                slices[i].getValues(x, y, z, dicts[i]);
                enumerators[i] = dicts[i].GetEnumerator();
            }
            using (var sw = File.CreateText(fileName))
            {
                var sb = new StringBuilder();
                sb.Append("Time");

                foreach (var slice in slices)
                {
                    sb.Append(";" + slice.ShortName);
                }
                sw.Write(sb.ToString());
                sw.WriteLine();
                // The other enumerators advance by position, not by matching keys, so rows line up
                // only when every slice yields its values in the same order. They are advanced in
                // place in the array because Dictionary enumerators are structs, and a copy would
                // not move.
                while (enumerators[0].MoveNext() == true)
                {
                    for (int i = 1; i < enumerators.Length; i++)
                    {
                        enumerators[i].MoveNext();
                    }
                    sw.Write(enumerators[0].Current.Key);
                    foreach (var enumerator in enumerators)
                    {
                        sw.Write(';');
                        sw.Write(enumerator.Current.Value);
                    }
                    sw.WriteLine();
                }
            }
        }
    }
}

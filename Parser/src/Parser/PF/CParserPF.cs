/*
 * Reads the text outputs of an occupant-movement simulation into object lists. The inputs are
 * comma-separated time series for rooms, doors, regions and occupant tracks, a tab-separated
 * summary report, a per-occupant parameter table, and a model file split into bracketed sections
 * such as [floors], [nodes] or [profiles]. Each public parse method opens its own reader and
 * returns newly built objects, so calls share only the Encoding property and two delimiter
 * strings. Most time-series parsers read the file twice: a first pass reads the header and
 * estimates a row total for the progress callback, and a second pass fills the per-row values. The
 * section parsers skip lines until their marker, then read entries until the next line wrapped in
 * brackets.
 */
using Newtonsoft.Json;
using Parser.VELBELIA;
using Parser.PF.Objects;
using cydetra.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using telrara;
using telrara.Buses;

namespace Parser.PF
{
    /// <summary>
    /// Keeps no parse results between calls, and its only settable member is the encoding, so one
    /// instance can run the parse methods one after another on different files.
    /// </summary>
    public class CParserPF
    {
        /// <summary>
        /// Together with _right_space_delim, removes a space on either side of "-&gt;" in location
        /// strings and summary names. The loops that use them repeat until no spaced arrow remains,
        /// so "a  -&gt; b" ends as "a-&gt;b".
        /// </summary>
        private string _left_space_delim = " ->";
        private string _right_space_delim = "-> ";
        /// <summary>
        /// On .NET Framework, Encoding.Default is the system ANSI code page; on .NET Core and later
        /// it is UTF-8. Set Encoding before parsing files written in another code page.
        /// </summary>
        private Encoding _encoding = Encoding.Default;
        /// <summary>
        /// removeDoorSuffix tests these in this order against the end of an old-format door column
        /// header. The first one that ends the header wins, and the text before it becomes the door
        /// name.
        /// </summary>
        private string[] doorColumnsSuffixes = {"width(m)","total boundary(m)",
                                                  "[+Y]", "[-Y]", "[+X]", "[-X]",
                                                  "(Q)"};

        /// <summary>
        /// Applies only to readers opened after it is set. The file-based parsers, the stream
        /// overload of parse_alloccupants_positions and both public getVersion overloads pass it to
        /// StreamReader.
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                return _encoding;
            }
            set
            {
                _encoding = value;
            }
        }

        /// <summary>
        /// Builds one CPFRoom per non-empty name column and adds one PersonCount pair per data row.
        /// If the first line contains the new-format marker, names come from the second line and
        /// data starts after five lines. Otherwise names come from the first line, the first three
        /// columns are not rooms, and data starts after one line. The second pass hands column 0
        /// and each room's column to CFDSFileHelper.getCols, then calls callbackAction once per
        /// data row with the row number and the estimated total.
        /// </summary>
        public List<CPFRoom> parse_rooms(string file, Action<String, Int32, Int32> callbackAction)
        {
            // Old-format defaults: three leading columns before the first room column, one header
            // line before the data, and a row total that is computed once the header has been
            // read.
            int POS_ROOM_DATA_HEADER = 3;
            int POS_ROOM_DATA_START = 1;
            int POS_ROOM_DATA_END = 0;

            var result = new List<CPFRoom>();

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line = sr.ReadLine();

                List<string> names;
                // New-format files carry the marker in their first line, and the room names sit on
                // the second line. GetLastName keeps only the last part of each hierarchical name.
                if (line.Contains("TeciVersion"))
                {
                    names = new List<string>();
                    line = sr.ReadLine();
                    foreach (var element in splitCSV(line))
                    {
                        var name = PFNameHelper.GetLastName(element);
                        names.Add(name);
                    }
                    POS_ROOM_DATA_HEADER = 0;
                    // Moves the header offset to the first column with a non-empty name. Example:
                    // names "", "", "Hall", "Stair" give POS_ROOM_DATA_HEADER = 2, so room 0 reads
                    // column 2 and room 1 reads column 3.
                    for (; (POS_ROOM_DATA_HEADER < names.Count) && (names[POS_ROOM_DATA_HEADER].Length == 0); POS_ROOM_DATA_HEADER++) { }
                    // In the new format the second pass skips five lines before the first data
                    // row.
                    POS_ROOM_DATA_START = 5;
                }
                else
                {
                    names = splitCSV(line);
                }

                // Rooms whose trimmed name is empty are not added. In the second pass, result
                // entry j reads column j + POS_ROOM_DATA_HEADER.
                for (int i = 0; i < names.Count - POS_ROOM_DATA_HEADER; i++)
                {
                    CPFRoom room = new CPFRoom();
                    room.Name = names[POS_ROOM_DATA_HEADER + i].Trim();
                    if (room.Name.Length > 0)
                    {
                        result.Add(room);
                    }
                }

                // Estimates the row count for progress reporting only. Twice the length of the
                // last header line read counts as the header size, and the rest of the file length
                // is divided by the length of the line after it. Example: a 10000-byte file, a
                // 100-character header line and a 50-character next line give (10000 - 200) / 50 =
                // 196.
                long posLineData = line.Length * 2;
                long tempLineData_1 = sr.ReadLine().Length;
                POS_ROOM_DATA_END = (int)((new System.IO.FileInfo(file).Length - posLineData) / tempLineData_1);
            }

            // Reopens the file so the data pass starts from the top, whatever position the first
            // reader reached.
            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                int count = 0;
                // Skips the header lines. count is then reset and reused as the 1-based data row
                // number passed to the callback.
                for (; count < POS_ROOM_DATA_START; count++)
                {
                    sr.ReadLine();
                }

                count = 0;

                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    count++;
                    string[] separator = line.Split(',');

                    for (int j = 0; j < result.Count; j++)
                    {
                        System.Collections.Generic.KeyValuePair<double, double> pair = new System.Collections.Generic.KeyValuePair<double, double>();
                        // Hands column 0 and the room's column to getCols. A pair is stored only
                        // when getCols returns true, so a rejected row leaves no entry for that
                        // room.
                        if (CFDSFileHelper.getCols(separator, 0, (j + POS_ROOM_DATA_HEADER), ref pair))
                        {
                            result[j].PersonCount.Add(pair);
                        }
                    }

                    // Runs after the row's pairs are stored, so count equals the number of data
                    // rows processed so far.
                    if (callbackAction != null)
                    {
                        callbackAction(file, count, POS_ROOM_DATA_END);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Skips the header line, then reads columns 1 and 2 of each row, each together with column
        /// 0. It stores the key of the first pair with both values as an inner pair. Example:
        /// getCols results (12.5, 40) and (12.5, 8) are stored as 12.5 -&gt; (40, 8). Rows where
        /// either column fails are dropped.
        /// </summary>
        public CPFRoomTotal parse_rooms_totals(string file)
        {
            var result = new CPFRoomTotal();

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line = sr.ReadLine();

                while ((line = sr.ReadLine()) != null)
                {
                    // Both pairs use column 0 as their key, so only kvpIn.Key is kept as the outer
                    // key.
                    KeyValuePair<double, double> kvpIn = new KeyValuePair<double, double>();
                    KeyValuePair<double, double> kvpOut = new KeyValuePair<double, double>();
                    if (CFDSFileHelper.getCols(line, 0, 1, ref kvpIn) &&
                        CFDSFileHelper.getCols(line, 0, 2, ref kvpOut))
                    {
                        result.RemainingExited.Add(new KeyValuePair<double, KeyValuePair<double, double>>(kvpIn.Key, new KeyValuePair<double, double>(kvpIn.Value, kvpOut.Value)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns region names from a header row in first-seen order. It skips column 0, blank
        /// cells, a cell equal to the previous non-blank name, and any name already collected. In
        /// parse_regions each region spans several adjacent columns, and this reduces them to one
        /// entry. Example: "t", "R1", "R1", "", "R2", "R1" gives R1, R2.
        /// </summary>
        private string[] getRegionsNames(List<string> cols)
        {
            var result = new List<string>();

            string prev = "";

            for (int i = 1; i < cols.Count; i++)
            {
                var name = cols[i].Trim();

                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }

                if (prev == name)
                {
                    continue;
                }

                if (!result.Contains(name))
                {
                    result.Add(name);
                }

                prev = name;
            }

            return result.ToArray();
        }

        /// <summary>
        /// Maps each header column from col_offset onward to a door. The first loop creates one
        /// CPFDoor per column whose kind equals col_key; the last header part is the name and the
        /// part before it is the floor. The second loop overwrites every dict entry from col_offset
        /// with the current lastDoor. A "Time Step Usage" column takes the next created door at or
        /// after its own position and joins the current group. A directional usage column takes the
        /// door at its per-direction count within that group. Columns of other kinds repeat the
        /// door of the column before them.
        /// </summary>
        private void getDoorsByCol(List<List<string>> cols, List<string> col_suffixes, Int32 col_offset, out List<CPFDoor> doors, out CPFDoor[] dict, string col_key)
        {
            doors = new List<CPFDoor>();
            // Indexed by column, so dict[i] is the door that column i belongs to, or null.
            dict = new CPFDoor[cols.Count];

            var doorsDict = new Dictionary<CPFDoor, List<string>>();
            for (int i = col_offset; i < cols.Count; i++)
            {
                // The last header part is the door name. The part before it, when present, is the
                // floor.
                var name = cols[i].Last();
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                // col_suffixes is indexed by the same column number as cols, so it needs at least
                // as many entries.
                if (col_suffixes[i] != col_key)
                {
                    continue;
                }
                // Example: header parts "Level 1", "D3" give floor "Level 1" and name "D3". A
                // single part "D3" gives an empty floor.
                var floor = cols[i].Count > 1 ? cols[i][cols[i].Count - 2] : string.Empty;
                var adoor = new CPFDoor(name);
                adoor.Floor = floor;
                doorsDict.Add(adoor, new List<string>());
                doors.Add(adoor);
                dict[i] = adoor;
            }

            // lastDoor carries the door assigned to the previous column into the next one.
            // dictOfDoors is the ordered group of doors gathered through base usage columns since
            // the last directional column.
            CPFDoor lastDoor = null;
            var dictOfDoors = new List<CPFDoor>();

            // Per-direction counters: the k-th "[+X]" usage column after the group was built maps
            // to the k-th door of the group. The other three directions work the same way.
            var px_ind = 0;
            var mx_ind = 0;
            var py_ind = 0;
            var my_ind = 0;

            for (int i = col_offset, size = dict.Length; i < size; ++i)
            {
                if (col_suffixes[i] == "Time Step Usage")
                {
                    // Array.FindIndex searches forward from column i, so a base usage column binds
                    // to the first door column at or after it. Example: usage at column 4 and a
                    // width column at 5 holding door D2 give lastDoor = D2. If no door column
                    // follows, lastDoor keeps its previous value.
                    var ind = Array.FindIndex(dict, i, x => x != null);
                    if (ind >= 0)
                    {
                        lastDoor = dict[ind];
                    }

                    // A base usage column that follows directional columns starts a new group, so
                    // the counters and the group are reset before the door is added.
                    if (px_ind + mx_ind + py_ind + my_ind > 0)
                    {
                        dictOfDoors.Clear();
                        px_ind = py_ind = mx_ind = my_ind = 0;
                    }

                    // Example: usage columns bound to D1 and D2 give the group [D1, D2]. "[+X]"
                    // columns at positions 10 and 11 then take counters 0 and 1 and map to D1 and
                    // D2.
                    dictOfDoors.Add(lastDoor);
                }
                else if (col_suffixes[i].StartsWith("Time Step Usage["))
                {
                    var ind = -1;
                    if (col_suffixes[i].Contains("[+X]"))
                    {
                        ind = px_ind++;
                    }
                    else if (col_suffixes[i].Contains("[-X]"))
                    {
                        ind = mx_ind++;
                    }
                    else if (col_suffixes[i].Contains("[+Y]"))
                    {
                        ind = py_ind++;
                    }
                    else if (col_suffixes[i].Contains("[-Y]"))
                    {
                        ind = my_ind++;
                    }

                    // A directional column with no door in the group at its count, or with an
                    // unrecognised direction, maps to no door.
                    lastDoor = null;
                    if (ind >= 0 && ind < dictOfDoors.Count)
                    {
                        lastDoor = dictOfDoors[ind];
                    }
                }

                // Also replaces the doors stored by the first loop, so after this loop every
                // column's door comes from lastDoor.
                dict[i] = lastDoor;
            }
        }

        /// <summary>
        /// Splits an old-format door header into name and kind. The name is cut at the first
        /// occurrence of the matched suffix and trimmed. When no suffix ends the header, it is
        /// returned whole with an empty suffix, and blank input returns an empty name. Example: "D1
        /// width(m)" returns "D1" with suffix "width(m)"; "D1" returns "D1" with suffix "".
        /// </summary>
        private string removeDoorSuffix(string name, out string removedSuffix)
        {
            removedSuffix = "";

            if (string.IsNullOrWhiteSpace(name))
            {
                return "";
            }

            foreach (var suffix in doorColumnsSuffixes)
            {
                if (name.EndsWith(suffix))
                {
                    name = name.Remove(name.IndexOf(suffix)).Trim();
                    removedSuffix = suffix;
                    break;
                }
            }

            return name;
        }

        /// <summary>
        /// Builds the door list and fills each door's time series from a door CSV. The first pass
        /// reads the header into per-column name parts plus a parallel list of column kinds, then
        /// getDoorsByCol creates the doors and maps columns to them. The second pass appends the
        /// row's time to every door and sends each mapped cell to the series its column kind
        /// selects. If an OutOfMemoryException occurs, an error is posted to ErrorBus and the doors
        /// read so far are returned.
        /// </summary>
        public List<CPFDoor> parse_doors(string file, Action<String, Int32, Int32> callbackAction)
        {
            bool isNewVersion = false;

            int POS_DATAHEADER = 3;
            int POS_DATASTART = 1;
            int POS_DATAEND = 0;

            List<CPFDoor> doors;
            CPFDoor[] dict;

            List<List<string>> headers;
            List<string> headers_suffixes = new List<string>();

            using (StreamReader stream = new StreamReader(file, this._encoding))
            {
                string line = stream.ReadLine();

                // The same marker as in parse_rooms selects the new layout. There, the first line
                // names each column's kind and the second line names the door.
                isNewVersion = line.Contains("TeciVersion");
                if(isNewVersion)
                {
                    // Column kinds are stored through CStringGlobalStorage.GetString, one per cell
                    // of the first line, so headers_suffixes stays index-aligned with headers and
                    // with the data columns.
                    foreach (var names in splitCSV(line))
                    {
                        headers_suffixes.Add(CStringGlobalStorage.GetString(names));
                    }
                    headers = new List<List<string>>();
                    line = stream.ReadLine();
                    foreach (var name in splitCSV(line))
                    {
                        headers.Add(new List<string>());
                        // GetNames splits each hierarchical name into parts stored in the column's
                        // own list. An empty list marks a column without a door name.
                        PFNameHelper.GetNames(name, headers.Last());
                    }

                    POS_DATAHEADER = 0;
                    // Moves the data offset to the first column that has any name parts.
                    for (; (POS_DATAHEADER < headers.Count) && (headers[POS_DATAHEADER].Count == 0); POS_DATAHEADER++) { }
                    POS_DATASTART = 5;
                }
                else
                {
                    headers = new List<List<string>>();
                    foreach (var name in splitCSV(line))
                    {
                        var name2 = name.Trim();

                        // Old layout: the first POS_DATAHEADER (three) columns get an empty name
                        // and keep their own text as the kind. Later columns are split by
                        // removeDoorSuffix. Example: "Door1 [+X]" becomes name "Door1" with kind
                        // "[+X]".
                        if (headers.Count < POS_DATAHEADER)
                        {
                            headers.Add(new List<string>() { string.Empty });
                            headers_suffixes.Add(name2);
                        }
                        else
                        {
                            var name_ = removeDoorSuffix(name2, out string _suffix_);
                            headers.Add(new List<string>() { name_});
                            headers_suffixes.Add(_suffix_);
                        }
                    }
                }
                // The width column defines a door: "Width" in the new layout, "width(m)" in the
                // old one.
                getDoorsByCol(headers, headers_suffixes, POS_DATAHEADER, out doors, out dict, isNewVersion ? "Width" : "width(m)");

                // Same progress estimate as in parse_rooms: twice the last header line length is
                // subtracted from the file length, and the rest is divided by the next line's
                // length.
                long posDataStart = line.Length * 2;
                long fstLineDataBytesCount = stream.ReadLine().Length;
                POS_DATAEND = (int)((new System.IO.FileInfo(file).Length - posDataStart) / fstLineDataBytesCount);
            }

            int count = 0;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                // After skipping, count equals POS_DATASTART and is incremented after each
                // callback, so the first data row is reported as that number.
                for (; count < POS_DATASTART; count++)
                {
                    sr.ReadLine();
                }

                try
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        var separator = line.Split(',');

                        var seps_index = 0;

                        // Counts the leading run of empty cells. When the first cell is not empty,
                        // the time is the text before the first comma.
                        for (; (seps_index < separator.Length) && separator[seps_index].Length == 0; seps_index++) { }

                        var str=line.Substring(seps_index, line.IndexOf(',', seps_index) - seps_index);

                        double db;
                        CCommonFunctions.TryStrToDouble(str,out db);

                        float time=(float)db;
                        // Every door receives the row's time, so all Time lists have one entry per
                        // data row, whichever columns are mapped.
                        foreach (var door in doors)
                        {
                            door.Time.Add(time);
                        }
                        
                        // Rows shorter than the header are read only as far as they go. Cells
                        // beyond the header are ignored.
                        var countOfUsage = Math.Min(separator.Length, headers.Count);
                        for (int i = POS_DATAHEADER; i < countOfUsage; i++)
                        {
                            var door = dict[i];
                            if (door == null)
                            {
                                continue;
                            }

                            // floor is used only by the old-layout branch, to confirm that an
                            // unlabelled column belongs to this door.
                            var val = separator[i];
                            var header = headers[i].Last();
                            var floor = headers[i].Count > 1 ? headers[i][headers[i].Count - 2] : string.Empty;

                            // The parse result is not checked. The value left in valD is stored as
                            // a float whether or not parsing succeeded.
                            double valD = Double.NaN;
                            CCommonFunctions.TryStrToDouble(val, out valD);


                            // New layout: the column kind is compared exactly. Kinds not listed
                            // here, such as the leading columns, add nothing.
                            if (isNewVersion)
                            {
                                string headerSuffix = headers_suffixes[i];
                                switch (headerSuffix)
                                {
                                    case "Time Step Usage":
                                        door.addPMXY((float)valD);
                                        break;

                                    case "Width":
                                        door.addWidth((float)valD);
                                        break;

                                    case "Total Boundary":
                                        door.addTotalBoundary((float)valD);
                                        break;

                                    case "Time Step Usage[+X]":
                                        door.addPX((float)valD);
                                        break;

                                    case "Time Step Usage[-X]":
                                        door.addMX((float)valD);
                                        break;

                                    case "Time Step Usage[+Y]":
                                        door.addPY((float)valD);
                                        break;

                                    case "Time Step Usage[-Y]":
                                        door.addMY((float)valD);
                                        break;

                                    case "Queued Occupants":
                                        door.addQ((float)valD);
                                        break;
                                }
                            }
                            else
                            {
                                // Old layout: an unlabelled column counts as overall usage only
                                // when its name and floor match the mapped door. Otherwise the
                                // kind is matched by substring, in the same order as
                                // doorColumnsSuffixes.
                                var hdr = headers_suffixes[i];
                                if (hdr.Length == 0 && header == door.Name && floor == door.Floor)
                                {
                                    door.addPMXY((float)valD);
                                }
                                else if (hdr.Contains("width(m)"))
                                {
                                    door.addWidth((float)valD);
                                }
                                else if (hdr.Contains("total boundary(m)"))
                                {
                                    door.addTotalBoundary((float)valD);
                                }
                                else if (hdr.Contains("[+X]"))
                                {
                                    door.addPX((float)valD);
                                }
                                else if (hdr.Contains("[-X]"))
                                {
                                    door.addMX((float)valD);
                                }
                                else if (hdr.Contains("[+Y]"))
                                {
                                    door.addPY((float)valD);
                                }
                                else if (hdr.Contains("[-Y]"))
                                {
                                    door.addMY((float)valD);
                                }
                                else if (hdr.Contains("(Q)"))
                                {
                                    door.addQ((float)valD);
                                }
                            }
                        }

                        if (callbackAction != null)
                        {
                            callbackAction(file, count, POS_DATAEND);
                        }

                        count++;
                    }
                }
                catch (OutOfMemoryException)
                {
                    // The returned doors keep whatever rows were added before memory ran out. The
                    // message names only the file, not the row.
                    ErrorBus.addError(telrara.Info.MessagePriority.Normal, "Недостаточно памяти для загрузки файла " + Path.GetFileName(file));
                    return doors;
                }
            }

            return doors;
        }

        /// <summary>
        /// Returns one CPFRegion per region named in the header. Each gets the shared list of row
        /// times plus its own density and velocity series. The file has a region-name header, a
        /// subheader naming each column's quantity, then rows whose first cell is the time. A first
        /// pass only estimates the row total. A second reader then makes two sweeps: one collects
        /// the times, then the stream is rewound and the cells are read column by column.
        /// </summary>
        public List<CPFRegion> parse_regions(string file, Action<string, int, int> callbackAction)
        {
            int POS_DATAEND = 0;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line = sr.ReadLine();

                var names = splitCSV(line);

                // Progress estimate as in parse_rooms, using the first header line and the line
                // after it.
                long posDataStart = line.Length * 2;
                long fstLineDataBytesCount = sr.ReadLine().Length;
                POS_DATAEND = (int)((new System.IO.FileInfo(file).Length - posDataStart) / fstLineDataBytesCount);
            }


            List<CPFRegion> regions = new List<CPFRegion>();
            Dictionary<string, CPFRegion> dict = new Dictionary<string, CPFRegion>();

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                int count = 0;

                string line = sr.ReadLine();
                count++;
                var header = splitCSV(line);

                line = sr.ReadLine();
                count++;
                // subheader[i] names the quantity held in column i. "density" and "velocity" are
                // compared without regard to case.
                var subheader = splitCSV(line);

                // Region names are de-duplicated because each region occupies several adjacent
                // header cells, one per quantity.
                var names = getRegionsNames(header);

                for (int n = 0; n < names.Length; n++)
                {
                    var region = new CPFRegion();
                    region.Name = CStringGlobalStorage.GetString(names[n]);
                    regions.Add(region);
                    // The key is the stored name. The value sweep later looks it up with the raw
                    // header text of each column.
                    dict.Add(region.Name, region);
                }

                int index = 0;
                var times = new List<double>();
                // Only rows whose first cell parses as a number count as time rows. index records
                // count at the first such row, which is 2 after the two header reads.
                while ((line = sr.ReadLine()) != null)
                {
                    var separator = line.Split(',');

                    double t;
                    if (separator != null &&
                        separator.Length >= 1 &&
                        CCommonFunctions.TryStrToDouble(separator[0].Trim(), out t))
                    {
                        if (index == 0)
                        {
                            index = count;
                        }
                        times.Add(t);
                    }
                }
                // Every region gets the same time list, so their Time lists are index-aligned with
                // each other.
                foreach (var r in dict)
                {
                    r.Value.Time.AddRange(times);
                }

                // Rewinds the underlying stream to read the data rows again. The loop below skips
                // index lines so the two header lines are not read as data.
                sr.BaseStream.Seek(0, SeekOrigin.Begin);

                count = 0;
                for (; count < index; count++)
                {
                    sr.ReadLine();
                }

                while ((line = sr.ReadLine()) != null)
                {
                    var separator = line.Split(',');

                    string name = "";
                    // Walks the cells from column 1. A column past the end of the header stops the
                    // row, and blank header cells or names without a region are skipped.
                    for (int i = 1; i < separator.Length; i++)
                    {
                        if (i < header.Count)
                        {
                            name = header[i];
                        }
                        else
                        {
                            break;
                        }

                        if (string.IsNullOrWhiteSpace(name))
                        {
                            continue;
                        }
                        CPFRegion region = null;
                        if (dict.ContainsKey(name))
                        {
                            region = dict[name];
                        }
                        if (region == null)
                        {
                            continue;
                        }

                        var val = separator[i].Trim();
                        var type = subheader[i];

                        double valD = Double.NaN;
                        // Empty cells add nothing, so a region's density or velocity list can be
                        // shorter than its Time list. A non-empty cell that fails to parse is
                        // still added with whatever value TryStrToDouble left.
                        if (val != "")
                        {
                            CCommonFunctions.TryStrToDouble(val, out valD);

                            if (type.Equals("density", StringComparison.InvariantCultureIgnoreCase))
                            {
                                region.addDensity(valD);
                            }
                            else if (type.Equals("velocity", StringComparison.InvariantCultureIgnoreCase))
                            {
                                region.addVelocity(valD);
                            }
                        }
                    }

                    if (callbackAction != null)
                    {
                        callbackAction(file, count, POS_DATAEND);
                    }
                }
            }

            return regions;
        }

        /// <summary>
        /// Splits one comma-separated line into trimmed fields. Without any quote it is a plain
        /// Split. With quotes it walks the commas; when a quote opens before the next comma and its
        /// closing quote lies after that comma, it jumps to the first comma after the closing
        /// quote, so the quoted comma stays inside the field. Quotes, spaces and line breaks are
        /// trimmed from both ends of each field. Blank input gives an empty list.
        /// </summary>
        private List<string> splitCSV(string str)
        {
            var result = new List<string>();

            if (string.IsNullOrWhiteSpace(str))
            {
                return result;
            }

            // No quote means every comma is a separator. Example: "a, b,c" gives "a", "b", "c".
            if (str.IndexOf('"') < 0)
            {
                var vals = str.Split(',');
                result.Capacity = vals.Length;
                for (int i = 0; i < vals.Length; i++)
                {
                    result.Add(vals[i].Trim());
                }
                return result;
            }

            char[] charsToTrim = { '"', ' ', '\r', '\n' };

            // Becomes false once no quote remains after start, which skips the quote search for
            // the rest of the line.
            bool quoteExpected = true;

            var start = 0;
            var index = str.IndexOf(',', start);

            while (index >= 0)
            {
                if (quoteExpected)
                {
                    var indQoutes = str.IndexOf('"', start);
                    quoteExpected = indQoutes >= 0;
                    // Example: in a,"b,c",d the second field starts at the quote at position 2.
                    // The next comma is at 4 and the closing quote at 6, so index moves to the
                    // comma at 7 and "b,c" stays whole. The last field is d.
                    if (indQoutes >= 0 && indQoutes < index)
                    {
                        // если есть ковычки которые ближе к последней найденной запятой, смотрим
                        // следующие за ними ковычки, может они опасней
                        var indQoutes2 = str.IndexOf('"', indQoutes + 1);
                        if (indQoutes2 > 0 && indQoutes2 > index)
                        {
                            // есть запятая за ковычками, ищем следующую
                            index = str.IndexOf(',', indQoutes2);
                        }
                    }
                }

                // When no comma follows a closing quote, index is -1 and the rest of the line
                // becomes the last field. Example: a,"b,c" gives a and b,c.
                if (index < start)
                {
                    break;
                }

                var val = str.Substring(start, index - start).Trim(charsToTrim);
                result.Add(val);

                start = index + 1;
                index = str.IndexOf(',', start);
            }

            // The text after the last separator is added even when empty, so a line ending in a
            // comma yields a final empty field.
            result.Add(str.Substring(start).Trim(charsToTrim));

            return result;
        }

        /// <summary>
        /// Splits on one separator and treats double-quoted text as literal. Quote characters
        /// toggle the quoted state and are dropped, and separators inside quotes are kept. Runs of
        /// separators produce no empty fields, because blank pieces are skipped. Example with a
        /// space separator: 3: "Hall 1" 5,2 gives "3:", "Hall 1" and "5,2".
        /// </summary>
        private string[] splitCSV(string str, char separator)
        {
            var result = new List<string>();

            bool marker = false;
            string current = null;

            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '"')
                {
                    marker = !marker;
                }
                else if (marker)
                {
                    current += str[i];
                }
                else if (str[i] == separator)
                {
                    if (!string.IsNullOrWhiteSpace(current))
                    {
                        result.Add(current.Trim());
                    }
                    current = null;
                }
                else
                {
                    current += str[i];
                }
            }

            // The last piece is trimmed and added without the blank check used for earlier pieces.
            if (current != null)
            {
                result.Add(current.Trim());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Same scan as the single-separator overload, but any character in separators splits.
        /// parse_common_occupants passes space and comma, so key=value items become separate tokens
        /// however they are separated.
        /// </summary>
        private string[] splitCSV(string str, char[] separators)
        {
            var result = new List<string>();

            bool marker = false;
            string current = null;

            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '"')
                {
                    marker = !marker;
                }
                else if (marker)
                {
                    current += str[i];
                }
                else if (separators.Contains(str[i]))
                {
                    if (!string.IsNullOrWhiteSpace(current))
                    {
                        result.Add(current.Trim());
                    }
                    current = null;
                }
                else
                {
                    current += str[i];
                }
            }

            if (current != null)
            {
                result.Add(current.Trim());
            }

            return result.ToArray();
        }

        /// <summary>
        /// Door totals share the room-totals layout, so parse_rooms_totals parses the pairs and
        /// they are moved into a CPFDoorTotal.
        /// </summary>
        public CPFDoorTotal parse_doors_totals(string file)
        {
            var tmp = this.parse_rooms_totals(file);

            var result = new CPFDoorTotal();
            result.RemainingExited = tmp.RemainingExited;

            return result;
        }

        /// <summary>
        /// Returns one CPFPeople per data row with at least six fields, filling ID, name and times
        /// from columns chosen by exact header text. Congestion and jam columns fill the same
        /// properties under either spelling, and the per-terrain congestion columns are ignored. A
        /// first pass estimates the row total, and callbackAction is then called after each added
        /// row with the 1-based line number, skipped rows included.
        /// </summary>
        public List<CPFPeople> parse_occupants(string file, Action<String, Int32, Int32> callbackAction)
        {
            int POS_DATAEND = 0;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line = sr.ReadLine();

                var fstLineDataBytesCount = line.Length * 2;

                // проверка есть ли в файле еще хоть одна строка данных
                if (!sr.EndOfStream)
                {
                    // Runs only when a line follows the header, so a header-only file leaves
                    // POS_DATAEND at 0 instead of reading past the end.
                    var sndLineDataBytesCount = sr.ReadLine().Length;
                    POS_DATAEND = (int)((new System.IO.FileInfo(file).Length - fstLineDataBytesCount) / sndLineDataBytesCount);
                }
            }

            var result = new List<CPFPeople>();

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                int count = 0;

                string line = sr.ReadLine();

                var header = splitCSV(line);

                while ((line = sr.ReadLine()) != null)
                {
                    count++;
                    var separator = splitCSV(line);
                    // Rows with fewer than six fields are skipped without a callback but still
                    // advance count.
                    if (separator.Count < 6)
                    {
                        continue;
                    }
                    CPFPeople item = new CPFPeople();

                    // The loop follows the header, so each row needs at least as many fields as
                    // the header.
                    for (int i = 0; i < header.Count; i++)
                    {
                        var hdr = header[i];
                        var sep = separator[i];
                        var sepssafe = sep.Trim();

                        Double valD = Double.NaN;

                        switch (hdr)
                        {
                            case "level congestion time":
                            case "stair congestion time":
                            case "ramp congestion time":
                            case "ramp jam time":
                                break;

                            case "id":
                                // int.Parse throws FormatException when the id cell is not an
                                // integer, and the exception leaves parse_occupants. The other
                                // numeric columns use TryStrToDouble and keep their defaults on
                                // failure.
                                item.ID = int.Parse(sep);
                                break;

                            case "name":
                                item.Name = CStringGlobalStorage.GetString(sepssafe);
                                break;

                            case "exit time(s)":
                                if (CCommonFunctions.TryStrToDouble(sepssafe, out valD))
                                {
                                    item.ExitTime = valD;
                                }
                                break;

                            case "active time(s)":
                                if (CCommonFunctions.TryStrToDouble(sepssafe, out valD))
                                {
                                    item.ActiveTime = valD;
                                }
                                break;

                            // Both spellings map to JamTimeTotal. If a file had both columns, the
                            // later one would win.
                            case "congestion time total(s)":
                            case "jam time total(s)":
                                if (CCommonFunctions.TryStrToDouble(sepssafe, out valD))
                                {
                                    item.JamTimeTotal = valD;
                                }
                                break;

                            case "congestion time max continuous(s)":
                            case "jam time max continuous(s)":
                                if (CCommonFunctions.TryStrToDouble(sepssafe, out valD))
                                {
                                    item.JamTimeMaxContinuous = valD;
                                }
                                break;

                            default:
                                break;
                        }
                    }

                    result.Add(item);

                    if (callbackAction != null)
                    {
                        callbackAction(file, count, POS_DATAEND);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Appends parsed track rows from a stream to result. A null stream, a null list or a blank
        /// header line returns without change. This overload builds its StreamReader without the
        /// Encoding property, so it uses StreamReader's own default of UTF-8 with byte-order-mark
        /// detection. Disposing the reader also closes the caller's stream.
        /// </summary>
        public void parse_occupant_position(System.IO.Stream stream, List<CPFOccupantPosition> result)
        {
            if (stream == null)
            {
                return;
            }
            if (result == null)
            {
                return;
            }
            using (StreamReader sr = new StreamReader(stream))
            {
                string line = sr.ReadLine();
                if (string.IsNullOrWhiteSpace(line))
                {
                    return;
                }

                var header = this.splitCSV(line);
                while ((line = sr.ReadLine()) != null)
                {
                    var res = this.parse_occupant_position_rawline(header, line);
                    if (res != null)
                    {
                        result.Add(res);
                    }
                }
            }
        }
        /// <summary>
        /// Yields track rows one at a time as the caller enumerates. The file stays open until
        /// enumeration ends or the enumerator is disposed. Rows rejected by
        /// parse_occupant_position_rawline are skipped.
        /// </summary>
        public IEnumerable<CPFOccupantPosition> parse_alloccupants_positions_Coroutine(string file)
        {
            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                var header = this.splitCSV(sr.ReadLine());

                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    var res = this.parse_occupant_position_rawline(header, line);
                    if (res != null)
                    {
                        yield return res;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the time of the first row whose t is above zero, or 0 if there is none. Example:
        /// rows at t = 0, 0, 0.5, 1.0 return 0.5, which equals the output interval when the rows
        /// start at time zero.
        /// </summary>
        public Single parse_CSVfrequency(string file)
        {
            Single res = 0;
            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;
                var header = this.splitCSV(sr.ReadLine());
                while ((line = sr.ReadLine()) != null)
                {
                    var tmp_res = this.parse_occupant_position_rawline(header, line);
                    if (tmp_res != null)
                    {
                        if (tmp_res.Time > 0)
                        {
                            res = tmp_res.Time;
                            break;
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// Opens the file with FileShare.ReadWrite, so it can be read while another process still
        /// holds it open for writing. An OutOfMemoryException is posted to ErrorBus and not
        /// rethrown, leaving in result whatever was added before it.
        /// </summary>
        public void parse_alloccupants_positions(string file, Dictionary<int, List<CPFOccupantPosition>> result)
        {
            try
            {
                using (System.IO.Stream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    parse_alloccupants_positions(stream, result);
                }
            }
            catch (OutOfMemoryException)
            {
                ErrorBus.addError(telrara.Info.MessagePriority.Normal, "Недостаточно памяти для загрузки файла " + Path.GetFileName(file));
            }
        }
        /// <summary>
        /// Groups parsed rows by occupant Id into result, appending to existing lists, so repeated
        /// calls accumulate. Each list keeps file order. A null result returns without reading.
        /// </summary>
        public void parse_alloccupants_positions(System.IO.Stream stream, Dictionary<int, List<CPFOccupantPosition>> result)
        {
            if (result == null) return;
            using (StreamReader sr = new StreamReader(stream, this._encoding))
            {
                string line;
                var header = this.splitCSV(sr.ReadLine());

                while ((line = sr.ReadLine()) != null)
                {
                    var res = this.parse_occupant_position_rawline(header, line);
                    if (res != null)
                    {
                        List<CPFOccupantPosition> data;
                        if (!result.ContainsKey(res.Id))
                        {
                            data = new List<CPFOccupantPosition>();
                            result.Add(res.Id, data);
                        }
                        else
                        {
                            data = result[res.Id];
                        }
                        data.Add(res);
                    }
                }
            }
        }
        /// <summary>
        /// Like the stream overload, but reads with the Encoding property and skips blank lines
        /// before parsing. A null result returns at once.
        /// </summary>
        public void parse_occupant_position(string file, List<CPFOccupantPosition> result)
        {
            if (result == null) return;
            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line = sr.ReadLine();
                var header = this.splitCSV(line);

                while ((line = sr.ReadLine()) != null)
                {
                    if (!String.IsNullOrWhiteSpace(line))
                    {
                        var data = this.parse_occupant_position_rawline(header, line);
                        if (data != null)
                        {
                            result.Add(data);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps one track row onto a CPFOccupantPosition by matching each header name to the cell
        /// at the same position. Numeric columns keep their defaults when a cell does not parse. An
        /// id cell that is not an integer makes the whole row return null, and every caller skips
        /// null rows. Unknown header names are ignored.
        /// </summary>
        private CPFOccupantPosition parse_occupant_position_rawline(List<String> header, String rawline)
        {
            List<String> values = splitCSV(rawline);

            var data = new CPFOccupantPosition();

            for (int i = 0; i < header.Count; i++)
            {
                string hdr = header[i];
                string val = values[i];
                var valssafe = val.Trim();

                Double valD = Double.NaN;
                int valI;

                switch (hdr)
                {
                    case "name":
                        // The name is stored untrimmed; the numeric cells are parsed from trimmed
                        // text.
                        data.Name = CStringGlobalStorage.GetString(val);
                        break;

                    case "distance":
                        if (CCommonFunctions.TryStrToDouble(valssafe, out valD))
                        {
                            data.Distance = (Single)valD;
                        }
                        break;

                    case "location":

                        // Replace removes every current occurrence, but a replacement can expose a
                        // new one, so each delimiter is replaced until none remains. Example: "A
                        // -> B" becomes "A -> B", then "A-> B", then, with the right delimiter,
                        // "A->B".
                        while (val.IndexOf(_left_space_delim) != -1)
                        {
                            val = val.Replace(_left_space_delim, "->");
                        }
                        while (val.IndexOf(_right_space_delim) != -1)
                        {
                            val = val.Replace(_right_space_delim, "->");
                        }

                        // The normalized location is trimmed and stored through the shared string
                        // storage, like the other text fields.
                        data.Location = CStringGlobalStorage.GetString(val.Trim());
                        break;
                    case "t":
                        // t is parsed from the untrimmed cell. parse_CSVfrequency relies on Time
                        // being above zero to find the first row after time zero.
                        if (CCommonFunctions.TryStrToDouble(val, out valD))
                        {
                            data.Time = (Single)valD;
                        }
                        break;
                    case "id":
                        if (int.TryParse(valssafe, out valI))
                        {
                            data.Id = valI;
                        }
                        else
                        {
                            // Returning null discards the row even if other columns parsed.
                            return null;
                        }
                        break;
                    case "active":
                        // int.Parse throws on a non-integer active cell. Any non-zero value counts
                        // as active.
                        valI = int.Parse(valssafe);
                        data.IsActive = valI != 0;
                        break;

                    case "x":
                        if (CCommonFunctions.TryStrToDouble(valssafe, out valD))
                        {
                            data.X = (Single)valD;
                        }
                        break;
                    case "y":
                        if (CCommonFunctions.TryStrToDouble(valssafe, out valD))
                        {
                            data.Y = (Single)valD;
                        }
                        break;
                    case "z":
                        if (CCommonFunctions.TryStrToDouble(valssafe, out valD))
                        {
                            data.Z = (Single)valD;
                        }
                        break;

                    case "v":
                        if (CCommonFunctions.TryStrToDouble(valssafe, out valD))
                        {
                            data.V = (Single)valD;
                        }
                        break;

                    case "terrain type":
                        // Terrain names are matched exactly after trimming. Any other text maps to
                        // unknown.
                        switch (valssafe)
                        {
                            case "level": data.Terrain = CPFOccupantPosition.TerrainType.level; break;
                            case "stair": data.Terrain = CPFOccupantPosition.TerrainType.stair; break;
                            case "ramp": data.Terrain = CPFOccupantPosition.TerrainType.ramp; break;
                            default: data.Terrain = CPFOccupantPosition.TerrainType.unknown; break;
                        }
                        break;
                    case "report_refuge_reached":
                        // The cell must be a number from 0 to 255, or Convert.ToByte throws. Any
                        // non-zero byte becomes true.
                        data.ReportRefugeReached = System.Convert.ToBoolean(System.Convert.ToByte(valssafe));
                        break;
                    default:
                        break;
                }
            }

            return data;
        }

        /// <summary>
        /// Reads the [occshapes] section of the older model format into shapes keyed by index. Each
        /// entry is "index: key=value, ...", and only the type key is used. Its value is split on
        /// spaces: token 2 gives the vertex count, and the vertices follow as x y z triples from
        /// token 3. Entries without a colon, with a non-integer index or with an empty body are
        /// skipped.
        /// </summary>
        public Dictionary<int, CPFOccShape> parse_common_occshapes(string file)
        {
            var result = new Dictionary<int, CPFOccShape>();

            bool occShapesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    // Lines up to and including the section marker are ignored.
                    if (!occShapesMark)
                    {
                        if (line.Contains("[occshapes]"))
                        {
                            occShapesMark = true;
                        }

                        continue;
                    }

                    // Any later line enclosed in brackets starts another section and ends this
                    // one.
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int firstSegment = line.IndexOf(':');
                    if (firstSegment <= 0)
                    {
                        continue;
                    }

                    string firstPart = line.Substring(0, firstSegment).Trim();
                    int occShapeInd = 0;
                    if (!int.TryParse(firstPart, out occShapeInd))
                    {
                        continue;
                    }

                    string secondPart = line.Substring(firstSegment + 1).Trim();
                    if (string.IsNullOrWhiteSpace(secondPart))
                    {
                        continue;
                    }

                    CPFOccShape occShape = new CPFOccShape();
                    occShape.Index = occShapeInd;

                    // The body is split on commas, so a type value must not itself contain commas.
                    var splits = secondPart.Split(',');
                    foreach (var part in splits)
                    {
                        string split = part.Trim();

                        if (string.IsNullOrWhiteSpace(split))
                        {
                            continue;
                        }

                        var subsplits = split.Split('=');
                        if (subsplits.Length < 2)
                        {
                            continue;
                        }

                        if (subsplits[0].Trim() != "type")
                        {
                            continue;
                        }

                        var typesplits = subsplits[1].Trim().Split(' ');
                        if (typesplits.Length < 3)
                        {
                            continue;
                        }

                        int vertexesUnits = 0;
                        int.TryParse(typesplits[2].Trim(), out vertexesUnits);

                        for (int i = 0; i < vertexesUnits; i++)
                        {
                            // Stops early when the tokens run short of the declared count.
                            // Example: "type=p 0 2 1 2 3 4 5 6" gives count 2 and vertices (1,2,3)
                            // and (4,5,6).
                            if (3 + (i + 1) * 3 - 1 > typesplits.Length)
                            {
                                break;
                            }

                            var vertex = new CPFVertex();

                            double value;
                            // A coordinate that fails to parse still creates the vertex, with
                            // whatever value TryStrToDouble left.
                            CCommonFunctions.TryStrToDouble(typesplits[3 + i * 3].Trim(), out value);
                            vertex.X = value;
                            CCommonFunctions.TryStrToDouble(typesplits[3 + i * 3 + 1].Trim(), out value);
                            vertex.Y = value;
                            CCommonFunctions.TryStrToDouble(typesplits[3 + i * 3 + 2].Trim(), out value);
                            vertex.Z = value;

                            occShape.Vertexes.Add(vertex);
                        }
                    }

                    // A repeated index keeps the first shape; later duplicates are parsed and
                    // discarded.
                    if (!result.ContainsKey(occShape.Index))
                    {
                        result.Add(occShape.Index, occShape);
                    }
                }
            }

            return result;
        }

        //версия pathfinder2019.3.1210
        public Dictionary<int, CPFOccShape> parse_common_occshapes_2019_3_1210_or_Newer(string file)
        {
            // Reads [occshapes] in the newer model layout. The type value holds the vertex count
            // at token 1 and triples from token 2, and an optional diameter key sets Diameter. The
            // loop covers count * 3 tokens in steps of three. Example: "type=p 2 1 2 3 4 5 6"
            // gives count 2, so i takes 2 and 5 and the vertices are (1,2,3) and (4,5,6). As in
            // the older parser, the first shape wins for a repeated index.
            var result = new Dictionary<int, CPFOccShape>();

            bool occShapesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!occShapesMark)
                    {
                        if (line.Contains("[occshapes]"))
                        {
                            occShapesMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int firstSegment = line.IndexOf(':');
                    if (firstSegment <= 0)
                    {
                        continue;
                    }

                    string firstPart = line.Substring(0, firstSegment).Trim();
                    int occShapeInd = 0;
                    if (!int.TryParse(firstPart, out occShapeInd))
                    {
                        continue;
                    }

                    string secondPart = line.Substring(firstSegment + 1).Trim();
                    if (string.IsNullOrWhiteSpace(secondPart))
                    {
                        continue;
                    }

                    CPFOccShape occShape = new CPFOccShape();
                    occShape.Index = occShapeInd;

                    var splits = secondPart.Split(',');
                    foreach (var part in splits)
                    {
                        string split = part.Trim();

                        if (string.IsNullOrWhiteSpace(split))
                        {
                            continue;
                        }

                        var subsplits = split.Split('=');
                        if (subsplits.Length < 2)
                        {
                            continue;
                        }
                        // Keys are trimmed, so "type =" and "type=" both match.
                        var subSplitsKey = subsplits[0].Trim();
                        if (subSplitsKey == "type")
                        {
                            var typesplits = subsplits[1].Trim().Split(' ');
                            if (typesplits.Length < 3)
                            {
                                continue;
                            }

                            int vertexesUnits = 0;
                            // When the count does not parse, vertexesUnits stays at TryParse's 0
                            // and no vertex is read.
                            if (int.TryParse(typesplits[1].Trim(), out vertexesUnits))
                            {
                                vertexesUnits *= 3;
                            }

                            for (int i = 2; i < vertexesUnits; i += 3)
                            {
                                var vertex = new CPFVertex();

                                double value;
                                CCommonFunctions.TryStrToDouble(typesplits[i].Trim(), out value);
                                vertex.X = value;
                                CCommonFunctions.TryStrToDouble(typesplits[i + 1].Trim(), out value);
                                vertex.Y = value;
                                CCommonFunctions.TryStrToDouble(typesplits[i + 2].Trim(), out value);
                                vertex.Z = value;

                                occShape.Vertexes.Add(vertex);
                            }
                        }
                        else if (subSplitsKey == "diameter")
                        {
                            double valD;
                            // The diameter value must contain no further '='. A value that fails
                            // to parse leaves Diameter unchanged.
                            if (subsplits.Length == 2 && CCommonFunctions.TryStrToDouble(subsplits[1].Trim(), out valD))
                            {
                                occShape.Diameter = valD;
                            }
                        }                        
                        
                    }

                    if (!result.ContainsKey(occShape.Index))
                    {
                        result.Add(occShape.Index, occShape);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [floors] section, one floor per line of the form "index: name z". Tokens are
        /// split on single spaces: the first gives the index with its colon trimmed, the last gives
        /// Z, and everything between is rejoined as the name with outer quotes removed. Example: 2:
        /// "Level 2" 3.5 gives index 2, name Level 2 and Z 3.5. Lines with fewer than three tokens
        /// are skipped, and a non-integer index becomes 0.
        /// </summary>
        public List<CPFFloor> parse_common_floors(string file)
        {
            var result = new List<CPFFloor>();

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                bool floorsMark = false;

                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!floorsMark)
                    {
                        if (line.Contains("[floors]"))
                        {
                            floorsMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    CPFFloor floor = new CPFFloor();

                    var splits = line.Split(' ');
                    if (splits.Length < 3)
                    {
                        continue;
                    }

                    int floorIndex = 0;
                    int.TryParse(splits[0].Trim(':'), out floorIndex);
                    floor.Index = floorIndex;

                    string floorName = string.Empty;
                    // Rejoining with single spaces restores names that the split broke apart. A
                    // double space inside a name produces an empty token and is restored as two
                    // spaces.
                    for (int i = 1; i < splits.Length - 1; i++)
                    {
                        floorName += " " + splits[i];
                    }

                    // Only the outer quotes are removed; quotes inside the name stay.
                    if (floorName.Contains('"'))
                    {
                        floor.Name = CStringGlobalStorage.GetString(floorName.Trim().Trim('"').Trim());
                    }
                    else
                    {
                        floor.Name = CStringGlobalStorage.GetString(floorName.Trim());
                    }

                    double value;
                    // Z comes from the last token, so any extra token after the height would be
                    // read as Z, and the height would become part of the name.
                    CCommonFunctions.TryStrToDouble(splits[splits.Length - 1], out value);
                    floor.Z = value;

                    result.Add(floor);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [curves] section, also accepted under the [distributions] marker, into curves
        /// keyed by index. Each entry body is JSON, read token by token. The string after "val" is
        /// kept whole as StringValue; when it has at least two space-separated parts, it is split
        /// into a number and a unit. The string after "type" becomes CurveType. Value stays NaN
        /// when no usable val string is found.
        /// </summary>
        public Dictionary<int, CPFCurve> parse_common_curves(string file)
        {
            var result = new Dictionary<int, CPFCurve>();

            bool curvesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!curvesMark)
                    {
                        if (line.Contains("[curves]") || line.Contains("[distributions]"))
                        {
                            curvesMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int firstSegment = line.IndexOf(':');
                    if (firstSegment <= 0)
                    {
                        continue;
                    }

                    string firstPart = line.Substring(0, firstSegment).Trim();
                    int curveInd = 0;
                    if (!int.TryParse(firstPart, out curveInd))
                    {
                        continue;
                    }

                    string secondPart = line.Substring(firstSegment + 1).Trim();
                    if (string.IsNullOrWhiteSpace(secondPart))
                    {
                        continue;
                    }

                    CPFCurve curve = new CPFCurve() { Value = Double.NaN };
                    curve.Index = curveInd;

                    JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(secondPart));
                    // onKey remembers the last property name and is cleared after each string, so
                    // only a string directly following its property is taken.
                    string onKey = "";

                    while (reader.Read())
                    {
                        if (reader.Value != null)
                        {
                            if (reader.TokenType == JsonToken.PropertyName)
                            {
                                onKey = reader.Value.ToString();
                            }
                            else if (reader.TokenType == JsonToken.String)
                            {
                                if (onKey == "val")
                                {
                                    curve.StringValue = reader.Value.ToString();

                                    // Example: "1.2 m/s" gives Value 1.2 and MeasureUnit "m/s". A
                                    // bare "1.2" has one part and leaves Value as NaN.
                                    var splits = curve.StringValue.Split(' ');

                                    if (splits.Length >= 2)
                                    {
                                        double value;
                                        CCommonFunctions.TryStrToDouble(splits[0], out value);
                                        curve.Value = value;

                                        curve.MeasureUnit = splits[1];
                                    }
                                }
                                else if (onKey == "type")
                                {
                                    curve.CurveType = reader.Value.ToString();
                                }

                                onKey = "";
                            }
                        }
                    }

                    // A repeated index keeps the first curve.
                    if (!result.ContainsKey(curve.Index))
                    {
                        result.Add(curve.Index, curve);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [behaviors] section into behaviors keyed by index, taking name and script from
        /// each JSON body. The script is scanned as ';'-separated commands. A "wait" command whose
        /// last word is an integer sets WaitTimeIndex. When some command mentions
        /// report_refuge_reached, every "goto room" command adds its comma-separated room numbers
        /// to SafetyZones.
        /// </summary>
        public Dictionary<int, CPFBehavior> parse_common_behavior(string file)
        {
            var result = new Dictionary<int, CPFBehavior>();

            bool behaviorsMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!behaviorsMark)
                    {
                        if (line.Contains("[behaviors]"))
                        {
                            behaviorsMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int firstSegment = line.IndexOf(':');
                    if (firstSegment <= 0)
                    {
                        continue;
                    }

                    string firstPart = line.Substring(0, firstSegment).Trim();
                    int behInd = 0;
                    if (!int.TryParse(firstPart, out behInd))
                    {
                        continue;
                    }

                    string secondPart = line.Substring(firstSegment + 1).Trim();
                    if (string.IsNullOrWhiteSpace(secondPart))
                    {
                        continue;
                    }

                    CPFBehavior beh = new CPFBehavior();
                    beh.Index = behInd;

                    JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(secondPart));
                    string onKey = "";

                    while (reader.Read())
                    {
                        if (reader.Value != null)
                        {
                            if (reader.TokenType == JsonToken.PropertyName)
                            {
                                onKey = reader.Value.ToString();
                            }
                            else if (reader.TokenType == JsonToken.String)
                            {
                                if(onKey == "name")
                                {
                                    beh.Name = CStringGlobalStorage.GetString(reader.Value.ToString());
                                }
                                else if (onKey == "script")
                                {
                                    // Double quotes in the script are escaped with a backslash
                                    // before the script is stored and split.
                                    beh.Script = reader.Value.ToString().Replace("\"", "\\\"");

                                    var sc_arr = beh.Script.Split(';');

                                    foreach (var sval in sc_arr)
                                    {
                                        // Commands are not trimmed, so a command written after ";
                                        // " starts with a space and does not match "wait ".
                                        if (sval.StartsWith("wait "))
                                        {
                                            var wval = sval.Split(' ');

                                            int val;
                                            if (int.TryParse(wval[wval.Length - 1].Trim(), out val))
                                            {
                                                // Sets the wait value only while WaitTimeIndex is
                                                // still negative, so the first matching wait wins.
                                                if (beh.WaitTimeIndex < 0)
                                                {
                                                    beh.WaitTimeIndex = val;
                                                }
                                            }
                                        }
                                        else if (sval.Contains("goto room"))
                                        {
                                            if (Array.FindIndex(sc_arr, s => s.Contains("report_refuge_reached")) != -1)
                                            {
                                                // Adding 9, the length of "goto room", skips the
                                                // command word. Example: "goto room 4,7" leaves "
                                                // 4,7", which gives rooms 4 and 7; int.TryParse
                                                // accepts the leading space.
                                                var sub = sval.Substring(sval.IndexOf("goto room") + 9);
                                                var rooms_str = sub.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                                                foreach (var str in rooms_str)
                                                {
                                                    int room;
                                                    if (int.TryParse(str, out room))
                                                    {
                                                        beh.SafetyZones.Add(room);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                onKey = "";
                            }
                        }
                    }

                    if (!result.ContainsKey(beh.Index))
                    {
                        result.Add(beh.Index, beh);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [profiles] section of the older model format into profiles keyed by index.
        /// From each JSON body it takes the name, a color from four consecutive string tokens, and
        /// the integer indexes of the speed curve, diameter curve and shape. A repeated index keeps
        /// the first profile.
        /// </summary>
        public Dictionary<int, CPFProfile> parse_common_profiles(string file)
        {
            var result = new Dictionary<int, CPFProfile>();

            bool profilesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!profilesMark)
                    {
                        if (line.Contains("[profiles]"))
                        {
                            profilesMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int firstSegment = line.IndexOf(':');
                    if (firstSegment <= 0)
                    {
                        continue;
                    }

                    string firstPart = line.Substring(0, firstSegment).Trim();
                    int profInd = 0;
                    if (!int.TryParse(firstPart, out profInd))
                    {
                        continue;
                    }

                    string secondPart = line.Substring(firstSegment + 1).Trim();
                    if (string.IsNullOrWhiteSpace(secondPart))
                    {
                        continue;
                    }

                    CPFProfile prof = new CPFProfile();
                    prof.Index = profInd;
                    // Default color, kept when the body has no color key.
                    prof.Color = -10066177;

                    JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(secondPart));
                    string onKey = "";

                    while (reader.Read())
                    {
                        if (reader.Value != null)
                        {
                            if (reader.TokenType == JsonToken.PropertyName)
                            {
                                onKey = reader.Value.ToString();
                            }
                            else if (reader.TokenType == JsonToken.String)
                            {
                                if (onKey == "OccProfile.NAME")
                                {
                                    prof.Name = CStringGlobalStorage.GetString(reader.Value.ToString());
                                }
                                else if (onKey == "OccProfile.COLOR")
                                {
                                    byte[] col = new byte[4];
                                    int argb = 0;
                                    // The color is four consecutive string tokens. The first three
                                    // are red, green and blue and go into bytes 1 to 3; the fourth
                                    // is alpha and goes into byte 0. reader.Read inside the loop
                                    // advances to the next token. Each fraction is scaled by 255
                                    // and truncated.
                                    for (int i = 0; i < 3; i++)
                                    {
                                        float floatCol = float.Parse(reader.Value.ToString());
                                        col[i + 1] = (byte)(floatCol * 255);
                                        reader.Read();
                                    }
                                    col[0] = (byte)(float.Parse(reader.Value.ToString()) * 255);
                                    // Packs the bytes into one int as alpha, red, green, blue from
                                    // the high byte down. Example: 1, 0.5, 0, 1 gives bytes 255,
                                    // 255, 127, 0 and the value 0xFFFF7F00, which is negative as
                                    // an int.
                                    for (int i = 0; i < col.Length; i++)
                                    {
                                        argb |= col[i] << ((3 - i) * 8);
                                    }
                                    prof.Color = argb;
                                }

                                onKey = "";
                            }
                            else if (reader.TokenType == JsonToken.Integer)
                            {
                                int ind = 0;
                                // An integer token sets one of three indexes, chosen by the
                                // property name before it.
                                int.TryParse(reader.Value.ToString(), out ind);
                                if (onKey == "OccProfile.MAXVEL")
                                {
                                    prof.MaxVelCurveIndex = ind;
                                }
                                else if (onKey == "OccProfile.DIAMETER")
                                {
                                    prof.DiameterCurveIndex = ind;
                                }
                                else if (onKey == "OccProfile.VEHICLE_BODY")
                                {
                                    prof.OccShapeIndex = ind;
                                }

                                onKey = "";
                            }
                        }
                    }

                    if (!result.ContainsKey(prof.Index))
                    {
                        result.Add(prof.Index, prof);
                    }
                }
            }

            return result;
        }

        //pf 2019.3.1210

        public Dictionary<int, CPFProfile> parse_common_profiles_2019_3_1210_or_Newer(string file)
        {
            // Reads [profiles] in the newer model layout. The color arrives as float tokens
            // instead of strings, the shape index is under OccProfile.SHAPE, and no diameter curve
            // is read. The rest matches parse_common_profiles, including the default color and the
            // first-wins rule for repeated indexes.
            var result = new Dictionary<int, CPFProfile>();

            bool profilesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!profilesMark)
                    {
                        if (line.Contains("[profiles]"))
                        {
                            profilesMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int firstSegment = line.IndexOf(':');
                    if (firstSegment <= 0)
                    {
                        continue;
                    }

                    string firstPart = line.Substring(0, firstSegment).Trim();
                    int profInd = 0;
                    if (!int.TryParse(firstPart, out profInd))
                    {
                        continue;
                    }

                    string secondPart = line.Substring(firstSegment + 1).Trim();
                    if (string.IsNullOrWhiteSpace(secondPart))
                    {
                        continue;
                    }

                    CPFProfile prof = new CPFProfile();
                    prof.Index = profInd;
                    prof.Color = -10066177;

                    JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(secondPart));
                    string onKey = "";

                    while (reader.Read())
                    {
                        if (reader.Value != null)
                        {
                            if (reader.TokenType == JsonToken.PropertyName)
                            {
                                onKey = reader.Value.ToString();
                            }
                            else if (reader.TokenType == JsonToken.String)
                            {
                                if (onKey == "OccProfile.NAME")
                                {
                                    prof.Name = CStringGlobalStorage.GetString(reader.Value.ToString());
                                }
                                onKey = "";
                            }
                            else if (reader.TokenType == JsonToken.Integer)
                            {
                                int ind = 0;
                                int.TryParse(reader.Value.ToString(), out ind);
                                if (onKey == "OccProfile.MAXVEL")
                                {
                                    prof.MaxVelCurveIndex = ind;
                                }
                                else if (onKey == "OccProfile.SHAPE")
                                {
                                    prof.OccShapeIndex = ind;
                                }
                                onKey = "";
                            }
                            else if (reader.TokenType == JsonToken.Float)
                            {
                                // Same four-token color packing as the older layout. Here the loop
                                // starts on a float token and moves to the next three with
                                // reader.Read.
                                if (onKey == "OccProfile.COLOR")
                                {
                                    byte[] col = new byte[4];
                                    int argb = 0;
                                    for (int i = 0; i < 3; i++)
                                    {
                                        float floatCol = float.Parse(reader.Value.ToString());
                                        col[i + 1] = (byte)(floatCol * 255);
                                        reader.Read();
                                    }
                                    col[0] = (byte)(float.Parse(reader.Value.ToString()) * 255);
                                    for (int i = 0; i < col.Length; i++)
                                    {
                                        argb |= col[i] << ((3 - i) * 8);
                                    }
                                    prof.Color = argb;
                                }
                                onKey = "";
                            }
                        }
                    }

                    if (!result.ContainsKey(prof.Index))
                    {
                        result.Add(prof.Index, prof);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads occupants from an [occupants] section whose bodies are JSON, one occupant per
        /// valid line. Index starts as the entry number minus one and is replaced by an integer
        /// "id" property when present. Name, profile index and behavior index come from the body,
        /// and Delay is set to NaN and not read. Unlike the dictionary parsers, repeated entries
        /// are all kept.
        /// </summary>
        public List<CPFOccupant> parse_common_occupants_json(string file)
        {
            var result = new List<CPFOccupant>();

            bool occupantsMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!occupantsMark)
                    {
                        if (line.Contains("[occupants]"))
                        {
                            occupantsMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int firstSegment = line.IndexOf(':');
                    if (firstSegment <= 0)
                    {
                        continue;
                    }

                    string firstPart = line.Substring(0, firstSegment).Trim();
                    int ind = 0;
                    if (!int.TryParse(firstPart, out ind))
                    {
                        continue;
                    }

                    string secondPart = line.Substring(firstSegment + 1).Trim();
                    if (string.IsNullOrWhiteSpace(secondPart))
                    {
                        continue;
                    }

                    CPFOccupant occ = new CPFOccupant() { Delay = Double.NaN };
                    // Example: entry "12: {...}" without an id property gives Index 11.
                    occ.Index = ind - 1;

                    JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(secondPart));
                    string onKey = "";

                    while (reader.Read())
                    {
                        if (reader.Value != null)
                        {
                            if (reader.TokenType == JsonToken.PropertyName)
                            {
                                onKey = reader.Value.ToString();
                            }
                            else if (reader.TokenType == JsonToken.String)
                            {
                                if (onKey == "name")
                                {
                                    occ.Name = CStringGlobalStorage.GetString(reader.Value.ToString());
                                }
                                onKey = "";
                            }
                            else if (reader.TokenType == JsonToken.Integer)
                            {
                                int i = 0;
                                int.TryParse(reader.Value.ToString(), out i);
                                if (onKey == "profile")
                                {
                                    occ.ProfileIndex = i;
                                }
                                else if (onKey == "behavior")
                                {
                                    occ.BehaviorIndex = i;
                                }
                                else if (onKey == "id")
                                {
                                    occ.Index = i;
                                }

                                onKey = "";
                            }
                        }
                    }

                    // Added even when no property matched, so every valid entry line produces an
                    // occupant.
                    result.Add(occ);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [nodes] section, one node per line, split on spaces with quoted text kept
        /// together. The fixed order is: index with its colon trimmed, name, display index and
        /// animation id, the last two each taken from the part before the first comma. An optional
        /// 64-bit hierarchy value and an optional description may follow. Int32.Parse throws on a
        /// malformed index.
        /// </summary>
        public List<CPFNode> parse_common_nodes(string file)
        {
            List<CPFNode> result = new List<CPFNode>();

            bool nodesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!nodesMark)
                    {
                        if (line.Contains("[nodes]"))
                        {
                            nodesMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int index = 0;

                    var split = this.splitCSV(line, ' ');
                    var node = new CPFNode();

                    string root = split[index++].Trim(':');
                    node.Index = Int32.Parse(root);

                    node.Name = split[index++];

                    int d_ind;
                    // RemoveEmptyEntries followed by [0] takes the leading number of a token such
                    // as "3,". The property stays unset when that number does not parse.
                    if (Int32.TryParse(split[index++].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0], out d_ind))
                    {
                        node.DisplayIndex = d_ind;
                    }

                    int ani_ind;
                    if (Int32.TryParse(split[index++].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0], out ani_ind))
                    {
                        node.AnimationID = ani_ind;
                    }

                    if (split.Length > index)
                    {
                        Int64 hier;
                        // The hierarchy token is read only when present and kept as a 64-bit
                        // value.
                        if (Int64.TryParse(split[index++].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0], out hier))
                        {
                            node.Hierarchy = hier;
                        }
                    }

                    if (split.Length > index)
                    {
                        var pf_names = new List<string>();
                        PFNameHelper.GetNames(split[index], pf_names);
                        // A description with exactly two name parts is rejoined as
                        // "first->second". Otherwise the raw token is kept.
                        if (pf_names.Count == 2)
                        {
                            node.Description = pf_names[0] + "->" + pf_names[1];
                        }
                        else
                        {
                            node.Description = split[index];
                        }
                        index++;
                    }

                    // A node without a description falls back to its name, so consumers can use
                    // Description as a label.
                    if (String.IsNullOrEmpty(node.Description))
                    {
                        node.Description = node.Name;
                    }

                    result.Add(node);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [verts] section: each line gives an integer index and the x, y and z
        /// coordinates in that order, split on spaces.
        /// </summary>
        public List<CPFVertex> parse_common_vertexes(string file)
        {
            List<CPFVertex> result = new List<CPFVertex>();

            bool vertexesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!vertexesMark)
                    {
                        if (line.Contains("[verts]"))
                        {
                            vertexesMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int index = 0;

                    var split = this.splitCSV(line, ' ');
                    var vertex = new CPFVertex();

                    string root = split[index++].Trim(':');
                    vertex.Index = Int32.Parse(root);

                    double val;
                    // A coordinate that fails to parse is stored with whatever value
                    // TryStrToDouble left.
                    CCommonFunctions.TryStrToDouble(split[index++], out val);
                    vertex.X = val;

                    CCommonFunctions.TryStrToDouble(split[index++], out val);
                    vertex.Y = val;

                    CCommonFunctions.TryStrToDouble(split[index++], out val);
                    vertex.Z = val;

                    result.Add(vertex);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [edges] section and keeps only edges of type door or exit_door, compared
        /// without regard to case, each with its node index and two vertex indexes. Other edge
        /// types are read up to their type and dropped. Int32.Parse throws on malformed numbers in
        /// kept edges.
        /// </summary>
        public List<CPFEdge> parse_common_edges(string file)
        {
            List<CPFEdge> result = new List<CPFEdge>();

            bool edgesMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!edgesMark)
                    {
                        if (line.Contains("[edges]"))
                        {
                            edgesMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int index = 0;

                    var split = this.splitCSV(line, ' ');
                    var edge = new CPFEdge();

                    string root = split[index++].Trim(':');
                    edge.Index = Int32.Parse(root);

                    string edgeType = split[index++];
                    edge.EdgeType = edgeType;

                    if (string.IsNullOrWhiteSpace(edgeType))
                    {
                        continue;
                    }

                    // Example: "7: door 12 3 4" gives an edge with index 7, node 12 and vertices 3
                    // and 4.
                    if (edgeType.Equals("door", StringComparison.InvariantCultureIgnoreCase) ||
                        edgeType.Equals("exit_door", StringComparison.InvariantCultureIgnoreCase))
                    {
                        edge.NodeIndex = Int32.Parse(split[index++]);
                        edge.Vertex1Index = Int32.Parse(split[index++]);
                        edge.Vertex2Index = Int32.Parse(split[index++]);

                        result.Add(edge);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [doors] section: index, node index, width and two linked node indexes. A
        /// linked node that is not an integer becomes -1, and the door is still kept.
        /// </summary>
        public List<CPFDoorNode> parse_common_doornodes(string file)
        {
            List<CPFDoorNode> result = new List<CPFDoorNode>();

            bool doorsMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!doorsMark)
                    {
                        if (line.Contains("[doors]"))
                        {
                            doorsMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int index = 0;

                    var split = this.splitCSV(line, ' ');
                    var dn = new CPFDoorNode();

                    string root = split[index++].Trim(':');
                    dn.Index = Int32.Parse(root);

                    string nodeIndex = split[index++];
                    dn.NodeIndex = Int32.Parse(nodeIndex);

                    double db_res = 0;
                    CCommonFunctions.TryStrToDouble(split[index++], out db_res);
                    dn.Width = db_res;

                    int lin1;
                    if (!Int32.TryParse(split[index++], out lin1))
                    {
                        // -1 is stored when the token does not parse as an integer.
                        lin1 = -1;
                    }
                    dn.LinkedNode1 = lin1;

                    int lin2;
                    if (!Int32.TryParse(split[index++], out lin2))
                    {
                        lin2 = -1;
                    }
                    dn.LinkedNode2 = lin2;

                    result.Add(dn);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads density regions from the [json] section, where each line is JSON read token by
        /// token. Each "density-regions" property name starts a new region, which later min, max
        /// and name strings fill. min and max are strings like "(x,y,z)": the outer characters are
        /// dropped and the three comma-separated parts are parsed. Example: "(1,2,0)" gives MinX 1,
        /// MinY 2 and MinZ 0.
        /// </summary>
        public List<CPFRegion> parse_common_regions(string file)
        {
            List<CPFRegion> result = new List<CPFRegion>();

            bool regionsMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {

                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!regionsMark)
                    {
                        if (line.Contains("[json]"))
                        {
                            regionsMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    string shit = line;

                    if (!String.IsNullOrWhiteSpace(shit))
                    {
                        JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(shit));
                        string onKey = "";

                        CPFRegion reg = null;

                        while (reader.Read())
                        {
                            if (reader.Value != null)
                            {
                                if (reader.TokenType == JsonToken.PropertyName)
                                {
                                    onKey = reader.Value.ToString();

                                    // The region is added to the result as soon as its key is
                                    // seen, so later property tokens modify it in place.
                                    if (onKey == "density-regions")
                                    {
                                        reg = new CPFRegion();
                                        result.Add(reg);
                                    }
                                }
                                else if (reader.TokenType == JsonToken.String)
                                {
                                    if (onKey == "min")
                                    {
                                        string sval = reader.Value.ToString();
                                        // Drops the first and last characters, the brackets,
                                        // before splitting. A string that does not yield exactly
                                        // three parts leaves the bounds unchanged.
                                        sval = sval.Substring(1, sval.Length - 2);
                                        var sarr = sval.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                        if (sarr.Length == 3)
                                        {
                                            double resval;
                                            if (telrara.Common.CCommonFunctions.TryStrToDouble(sarr[0], out resval))
                                            {
                                                reg.MinX = resval;
                                            }
                                            if (telrara.Common.CCommonFunctions.TryStrToDouble(sarr[1], out resval))
                                            {
                                                reg.MinY = resval;
                                            }
                                            if (telrara.Common.CCommonFunctions.TryStrToDouble(sarr[2], out resval))
                                            {
                                                reg.MinZ = resval;
                                            }
                                        }
                                    }
                                    else if (onKey == "max")
                                    {
                                        string sval = reader.Value.ToString();
                                        sval = sval.Substring(1, sval.Length - 2);
                                        var sarr = sval.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                        if (sarr.Length == 3)
                                        {
                                            double resval;
                                            if (telrara.Common.CCommonFunctions.TryStrToDouble(sarr[0], out resval))
                                            {
                                                reg.MaxX = resval;
                                            }
                                            if (telrara.Common.CCommonFunctions.TryStrToDouble(sarr[1], out resval))
                                            {
                                                reg.MaxY = resval;
                                            }
                                            if (telrara.Common.CCommonFunctions.TryStrToDouble(sarr[2], out resval))
                                            {
                                                reg.MaxZ = resval;
                                            }
                                        }
                                    }
                                    else if (onKey == "name")
                                    {
                                        reg.Name = reader.Value.ToString();
                                    }

                                    onKey = "";
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [occupants] section of the older model format. Each line is "index name
        /// key=value ...", split on spaces and commas. After the index and name, it scans all
        /// tokens for delay=, radius= and maxVel=, stopping once all three have been seen; a
        /// missing key leaves 0. Example: 5: "Occ 5" delay=2 radius=0.25 maxVel=1.2 gives index 5,
        /// delay 2, radius 0.25 and velocity 1.2.
        /// </summary>
        public List<CPFOccupant> parse_common_occupants(string file)
        {
            var separators = new char[] { ' ', ',' };

            List<CPFOccupant> result = new List<CPFOccupant>();

            bool occupantsMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                // The first line is skipped before the marker search, so a marker on the very
                // first line is not seen.
                sr.ReadLine();

                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!occupantsMark)
                    {
                        if (line.Contains("[occupants]"))
                        {
                            occupantsMark = true;
                        }

                        continue;
                    }


                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int index = 0;
                    var split = this.splitCSV(line, separators);
                    var occ = new CPFOccupant();

                    string ind = split[index++].Trim(':');
                    // Int32.Parse throws on a malformed index, which ends the whole parse.
                    occ.Index = Int32.Parse(ind);

                    occ.Name = CStringGlobalStorage.GetString(split[index++]);

                    double occ_delay = 0;
                    double occ_radius = 0;
                    double occ_maxVel = 0;

                    bool delayOk = false;
                    bool radiiusOk = false;
                    bool maxVelOk = false;

                    foreach (var item in split)
                    {
                        // Keys are found by substring, and the scan covers every token, including
                        // the index and the name.
                        if (item.Contains("delay="))
                        {
                            var temp = item.Split(new char[] { '=' });
                            if (temp.Length >= 2)
                            {
                                CCommonFunctions.TryStrToDouble(temp[1], out occ_delay);
                            }
                            delayOk = true;

                            if (radiiusOk && maxVelOk)
                            {
                                break;
                            }
                        }
                        else if (item.Contains("radius="))
                        {
                            var temp = item.Split(new char[] { '=' });
                            if (temp.Length >= 2)
                            {
                                CCommonFunctions.TryStrToDouble(temp[1], out occ_radius);
                            }
                            radiiusOk = true;

                            if (delayOk && maxVelOk)
                            {
                                break;
                            }
                        }
                        else if (item.Contains("maxVel="))
                        {
                            var temp = item.Split(new char[] { '=' });
                            if (temp.Length >= 2)
                            {
                                CCommonFunctions.TryStrToDouble(temp[1], out occ_maxVel);
                            }
                            maxVelOk = true;

                            if (delayOk && radiiusOk)
                            {
                                break;
                            }
                        }
                    }
                    occ.Delay = occ_delay;
                    occ.Radius = occ_radius;
                    occ.Velocity = occ_maxVel;

                    result.Add(occ);
                }
            }

            return result;
        }

        /// <summary>
        /// Opens the file and returns the integer from its [version] section, or 0 when the section
        /// is missing.
        /// </summary>
        public int getVersion(string file)
        {
            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                return getVersion(sr);
            }
        }
        /// <summary>
        /// Disposing the reader also closes the caller's stream.
        /// </summary>
        public int getVersion(System.IO.Stream stream)
        {
            using (StreamReader sr = new StreamReader(stream, this._encoding))
            {
                return getVersion(sr);
            }
        }
        /// <summary>
        /// After the [version] marker, returns the first line that parses as a positive integer.
        /// The scan stops at the next bracketed line or at the end of the file, and otherwise
        /// returns whatever the last TryParse left, which is 0 after a line that did not parse.
        /// </summary>
        private int getVersion(StreamReader sr)
        {
            int result = 0;

            bool marker = false;

            string line;

            while ((line = sr.ReadLine()) != null)
            {
                line = line.Trim();

                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                if (!marker)
                {
                    if (line.Contains("[version]"))
                    {
                        marker = true;
                    }

                    continue;
                }

                if ((line.StartsWith("[") && line.EndsWith("]")) || (int.TryParse(line, out result) && result > 0))
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the first line after the first one that contains the version label and has exactly
        /// three dot-separated parts, and returns them behind a fixed program label. Each part
        /// keeps its original width through zero padding: "7.04.012" gives 7, 4 and 12 with widths
        /// 1, 2 and 3, rebuilt as "7.04.012". If any part is not an integer, the version becomes
        /// "0.0.0". Returns an empty string when no such line exists.
        /// </summary>
        public String getPFProgramVersion(String file)
        {
            int[] val = new int[3];
            int[] count = new int[3];

            String result = String.Empty;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                String line = sr.ReadLine();
                while ((line = sr.ReadLine()) != null)
                {                    
                    if (line.Contains("Версия: "))
                    {
                        String[] tmp = line.Replace("Версия: ", String.Empty).Split('.');
                        if(tmp.Length == 3)
                        {
                            int res;
                            for(int i = 0; i < tmp.Length; i++)
                            {
                                if(int.TryParse(tmp[i], out res))
                                {
                                    val[i] = res;
                                    count[i] = tmp[i].Length;
                                }
                                else
                                {
                                    // This loop reuses i, and the break then leaves the part loop;
                                    // every part becomes 0 with width 1.
                                    for (i = 0; i < val.Length; i++)
                                    {
                                        val[i] = 0;
                                        count[i] = 1;
                                    }
                                    break;
                                }
                            }
                            // The "D" format pads to the given width, so width 2 turns 4 into
                            // "04".
                            Func<int, int, String> padLeft = (int value, int pad) => value.ToString("D" + pad.ToString());

                            String str = String.Empty;
                            for (int i = 0; i < val.Length; i++)
                            {
                                str += padLeft(val[i],count[i]);
                                if (i < (val.Length - 1))
                                {
                                    str += ".";
                                }
                            }
                            result = "Pathfinder " + str;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds summary results from a tab-separated report made of titled blocks. A heading line
        /// sets the flag for its block, a blank line clears all flags, and rows are parsed only
        /// while a flag is set. Door and room rows give first-in, last-out and total-use values.
        /// Behavior and profile time rows give a count and minimum and maximum times. Distance rows
        /// add minimum and maximum distances to the earlier behavior or profile result with the
        /// same name.
        /// </summary>
        public List<CSummaryResult> parse_summary_file(string file, Action<String, Int32, Int32> callbackAction)
        {
            bool room_mark = false;
            bool door_mark = false;
            bool prof_tt_mark = false;
            bool beh_tt_mark = false;
            bool prof_dist_mark = false;
            bool beh_dist_mark = false;

            List<CSummaryResult> result = new List<CSummaryResult>();

            int POS_DATAEND = 0;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line = sr.ReadLine();

                splitCSV(line);

                // Progress estimate as in parse_rooms. The split above is not used.
                long posDataStart = line.Length * 2;
                long fstLineDataBytesCount = sr.ReadLine().Length;

                POS_DATAEND = (int)((new System.IO.FileInfo(file).Length - posDataStart) / fstLineDataBytesCount);
            }

            using (StreamReader sr = new StreamReader(file, _encoding))
            {
                int count = 0;

                string pre_line;
                while ((pre_line = sr.ReadLine()) != null)
                {
                    count++;

                    var line = pre_line.Trim();

                    // Runs for every line, including headings and blank lines, with the 1-based
                    // line number.
                    if (callbackAction != null)
                    {
                        callbackAction(file, count, POS_DATAEND);
                    }

                    // A block ends at a blank line, so a heading applies only to the rows before
                    // the next empty line.
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        room_mark = false;
                        door_mark = false;
                        prof_tt_mark = false;
                        beh_tt_mark = false;
                        prof_dist_mark = false;
                        beh_dist_mark = false;
                        continue;
                    }

                    if (line.Contains("Пропускная способность дверей"))
                    {
                        door_mark = true;
                        continue;
                    }

                    if (line.Contains("Использование помещений:"))
                    {
                        room_mark = true;
                        continue;
                    }

                    if (line.Contains("Время завершения для поведения"))
                    {
                        beh_tt_mark = true;
                        continue;
                    }

                    if (line.Contains("Время завершения для профиля"))
                    {
                        prof_tt_mark = true;
                        continue;
                    }

                    if (line.Contains("Расстояние движения для поведения"))
                    {
                        beh_dist_mark = true;
                        continue;
                    }

                    if (line.Contains("Расстояние движения для профиля"))
                    {
                        prof_dist_mark = true;
                        continue;
                    }

                    if (!room_mark && !door_mark && !prof_tt_mark && !beh_tt_mark && !prof_dist_mark && !beh_dist_mark)
                    {
                        continue;
                    }

                    // Empty cells are removed, so column numbers count only non-empty cells.
                    string[] split = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);

                    var len = split.Length;
                    
                    var elementName = split[0];

                    while (elementName.IndexOf(_left_space_delim) != -1)
                    {
                        elementName = elementName.Replace(_left_space_delim, "->");
                    }
                    while (elementName.IndexOf(_right_space_delim) != -1)
                    {
                        elementName = elementName.Replace(_right_space_delim, "->");
                    }

                    elementName = elementName.Trim();

                    // Indexed by column number, so the TrueForAll lambdas can write parsed cells
                    // in place.
                    var values = new double[len];
                    CSummaryResult res = null;

                    if (door_mark && len >= 5)
                    {
                        // A row counts only when columns 1, 2 and 4 all parse; column 3 is not
                        // read. Example: "D1\t0.5\t120.3\tx\t45" gives FirstIn 0.5, LastOut 120.3
                        // and TotalUse 45. An optional sixth column sets FlowAvg.
                        if ((new List<int>() { 1, 2, 4 }).TrueForAll(ind => CCommonFunctions.TryStrToDouble(split[ind], out values[ind])))
                        {
                            res = new CPFDoorSummaryResult()
                            {
                                TotalUse = (int)values[4],
                                LastOut = values[2],
                                FirstIn = values[1]
                            };
                            Double valD;
                            if(len >= 6 && CCommonFunctions.TryStrToDouble(split[5], out valD))
                            {
                                ((CPFDoorSummaryResult)res).FlowAvg = valD;
                            }
                        }
                    }
                    else if (room_mark && len >= 5)
                    {
                        if ((new List<int>() { 1, 2, 4 }).TrueForAll(ind => CCommonFunctions.TryStrToDouble(split[ind], out values[ind])))
                        {
                            res = new CPFRoomSummaryResult()
                            {
                                TotalUse = (int)values[4],
                                LastOut = values[2],
                                FirstIn = values[1]
                            };
                        }
                    }
                    else if (beh_tt_mark && len >= 5)
                    {
                        if ((new List<int>() { 1, 2, 4 }).TrueForAll(ind => CCommonFunctions.TryStrToDouble(split[ind], out values[ind])))
                        {
                            // In the time blocks, column 1 is the count, column 2 the minimum and
                            // column 4 the maximum.
                            res = new CPFBehaviorSummaryResult()
                            {
                                PeopleCount = (int)values[1],
                                MinTime = values[2],
                                MaxTime = values[4]
                            };
                        }
                    }
                    else if (prof_tt_mark && len >= 5)
                    {
                        if ((new List<int>() { 1, 2, 4 }).TrueForAll(ind => CCommonFunctions.TryStrToDouble(split[ind], out values[ind])))
                        {
                            res = new CPFProfileSummaryResult()
                            {
                                PeopleCount = (int)values[1],
                                MinTime = values[2],
                                MaxTime = values[4]
                            };
                        }
                    }
                    else if (beh_dist_mark && len >= 5)
                    {
                        if ((new List<int>() { 2, 4 }).TrueForAll(ind => CCommonFunctions.TryStrToDouble(split[ind], out values[ind])))
                        {
                            // Distance rows only update an existing result, so the time block for
                            // the same names must come earlier in the file. Rows without a match
                            // are skipped.
                            var obj = result.FirstOrDefault(x => (x is CPFBehaviorSummaryResult) && x.Name == elementName) as CPFBehaviorSummaryResult;
                            if (obj == null)
                            {
                                continue;
                            }

                            obj.MinDistance = values[2];
                            obj.MaxDistance = values[4];
                        }
                        // Distance rows never create results, so they bypass the add below.
                        continue;
                    }
                    else if (prof_dist_mark && len >= 5)
                    {
                        if ((new List<int>() { 2, 4 }).TrueForAll(ind => CCommonFunctions.TryStrToDouble(split[ind], out values[ind])))
                        {
                            var obj = result.FirstOrDefault(x => (x is CPFProfileSummaryResult) && x.Name == elementName) as CPFProfileSummaryResult;
                            if (obj == null)
                            {
                                continue;
                            }

                            obj.MinDistance = values[2];
                            obj.MaxDistance = values[4];

                        }
                        continue;
                    }

                    // The normalized name is set only on results that are added.
                    if (res != null)
                    {
                        res.Name = elementName;
                        result.Add(res);
                    }
                }

            }

            return result;
        }


        /// <summary>
        /// Reads the per-occupant parameter table, matching each column to a property by exact
        /// header text. Numeric columns take whatever TryStrToDouble leaves, and text columns are
        /// stored through CStringGlobalStorage.GetString. Rows without a name are dropped. Progress
        /// is the running sum of line lengths in characters against the file length in bytes.
        /// </summary>
        public List<CPFOccupantParams> parse_occupant_params_file(String file, Action<String, int, int> callbackAction)
        {
            List<CPFOccupantParams> result = new List<CPFOccupantParams>();

            // The totals are int, so the file length is cast down for the callback.
            int totalBytes = 0;
            int bytesCount = 0;
            FileInfo info = new FileInfo(file);
            totalBytes = (int)info.Length;

            var reader = new StreamReader(file, this._encoding);

            try
            {
                string line = reader.ReadLine();
                bytesCount += line.Length;

                var header = splitCSV(line);

                while ((line = reader.ReadLine()) != null)
                {
                    bytesCount += line.Length;

                    if (callbackAction != null)
                    {
                        callbackAction(file, bytesCount, totalBytes);
                    }

                    var vals = splitCSV(line);

                    CPFOccupantParams occ = new CPFOccupantParams();

                    // Example: header id, name, x (m) and row 3, A, 1.5 give Index 3, Name A and X
                    // 1.5.
                    for (int i = 0; i < header.Count; i++)
                    {
                        var val = vals[i];

                        double dblval = Double.NaN;
                        CCommonFunctions.TryStrToDouble(val, out dblval);

                        switch (header[i])
                        {
                            case "id":
                                // The id goes through the double parse and is truncated to int.
                                occ.Index = (int)dblval;
                                break;

                            case "name":
                                occ.Name = CStringGlobalStorage.GetString(val);
                                break;

                            case "profile":
                                occ.Profile = CStringGlobalStorage.GetString(val);
                                break;

                            case "behavior":
                                occ.Behavior = CStringGlobalStorage.GetString(val);
                                break;

                            case "maxVel (m/s)":
                                occ.MaxVelMS = (dblval);
                                break;

                            case "shape":
                                occ.Shape = CStringGlobalStorage.GetString(val);
                                break;

                            case "occupantRadius (m)":
                                occ.OccupantRadius = (dblval);
                                break;

                            case "geometryRadius (m)":
                                occ.GeometryRadius = (dblval);
                                break;

                            case "height (m)":
                                occ.Height = (dblval);
                                break;

                            case "room":
                                occ.Room = CStringGlobalStorage.GetString(val);
                                break;

                            case "x (m)":
                                occ.X = (dblval);
                                break;

                            case "y (m)":
                                occ.Y = (dblval);
                                break;

                            case "z (m)":
                                occ.Z = (dblval);
                                break;
                        }
                    }

                    if (!String.IsNullOrEmpty(occ.Name))
                    {
                        result.Add(occ);
                    }
                }
            }
            finally
            {
                // Disposes the reader even when a row throws, as a using block would.
                if (reader != null)
                {
                    reader.Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the [stairs] section: each line gives an index, an integer id and the tread rise
        /// and run, split on spaces. Int32.Parse throws on a malformed index or id.
        /// </summary>
        public List<CPFStair> parse_common_stairs(string file)
        {
            List<CPFStair> result = new List<CPFStair>();

            bool stairsMark = false;

            using (StreamReader sr = new StreamReader(file, this._encoding))
            {
                string line;

                while ((line = sr.ReadLine()) != null)
                {
                    line = line.Trim();

                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }

                    if (!stairsMark)
                    {
                        if (line.Contains("[stairs]"))
                        {
                            stairsMark = true;
                        }

                        continue;
                    }

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        break;
                    }

                    int index = 0;

                    var split = this.splitCSV(line, ' ');
                    var stair = new CPFStair();

                    string root = split[index++].Trim(':');
                    stair.Index = Int32.Parse(root);

                    stair.ID = Int32.Parse(split[index++]);

                    double val;
                    CCommonFunctions.TryStrToDouble(split[index++], out val);
                    stair.TreadRise = val;

                    CCommonFunctions.TryStrToDouble(split[index++], out val);
                    stair.TreadRun = val;

                    result.Add(stair);
                }
            }

            return result;
        }
    }
}

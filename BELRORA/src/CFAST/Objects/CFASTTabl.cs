/*
 * Holds a time-indexed table and writes it as CFAST TABL groups. SetCellValue fills Data row by
 * row against the column order in Header. GetGroup first emits one TABL line with ID and the
 * quoted LABELS. It then emits one TABL line per Data row, in dictionary order, each on a new
 * line. The row key itself is not written, only the row's values. FromFDS reads nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELRORA.CFAST.Objects
{
    public class CFASTTabl : CFASTObject
    {
        public string[] Header { get; set; }
        public Dictionary<double, List<double>> Data { get; set; }
        
        public override void FromFDS(Dictionary<string, string> parameters)
        {
        }

        public override string GetGroup()
        {
            string message = string.Empty;
            List<string> parameters = new List<string>();

            parameters.Add(PVQ("ID", ID));
            parameters.Add(PVQ("LABELS", Header));
            message += MakeGroup("TABL", parameters);
            parameters.Clear();
            foreach (var itr in Data)
            {
                parameters.Add(PVQ("ID", ID));
                // Columns 0 to 3 of each row get two decimals, and later columns get three.
                parameters.Add(PV("DATA", itr.Value.ToArray(), 4, 3));
                message += Environment.NewLine;
                message += MakeGroup("TABL", parameters);
                parameters.Clear();
            }

            return message;
        }

        /// <summary>
        /// Sets one cell, creating Data and the row on first use. A new row is zero-filled to
        /// Header.Length. For example, with Header [T, Q], SetCellValue(10, "Q", 5) makes row 10 =
        /// [0, 5]. Keys not in Header are ignored.
        /// </summary>
        public void SetCellValue(double time, string key, double value) {
            int index = Array.IndexOf(Header, key);
            if (index == -1)
                return;

            if (Data == null)
                Data = new Dictionary<double, List<double>>();

            if (Data.ContainsKey(time) == false)
                Data.Add(time, new List<double>(new double[Header.Length]));
            Data[time][index] = value;
        }
    }
}

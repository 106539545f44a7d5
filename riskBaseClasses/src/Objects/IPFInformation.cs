/*
 * Two value types that turn evacuation results into text and back. TDoorDistance keeps a pair of
 * door ids with a distance, a sigma and a count, written as five fields joined by '|'.
 * TEvacuationPaths keeps a path of 3D points plus a color, written as the color's ARGB integer
 * followed by one '|'-separated x;y;z group per point. Each type can be built from values or from
 * its text form, in which case the constructor calls Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace rsk.Objects 
{
    public class TDoorDistance
    {
        /// <summary>
        /// All five values live in one tuple that Parse replaces as a whole, so the getters never
        /// see a mix of old and new fields.
        /// </summary>
        private Tuple<string, string, double, double, int> _data = null;
        public TDoorDistance(string door1ID, string door2ID, double distance, double sigma, int count)
        {
            this._data = new Tuple<string, string, double, double, int>(door1ID, door2ID, distance, sigma, count);
        }
        public TDoorDistance(string parseStr)
        {
            this.Parse(parseStr);
        }
        public string Door1ID { get { return this._data.Item1; } }
        public string Door2ID { get { return this._data.Item2; } }
        public double Distance { get { return this._data.Item3; } }
        public double Sigma { get { return this._data.Item4; } }
        public int Count { get { return this._data.Item5; } }
        public override string ToString()
        {
            // For example, doors A and B with distance 3.5, sigma 0.2 and count 4 give
            // "A|B|3.5|0.2|4", with the numbers in the current culture's format.
            return this.Door1ID + '|' + this.Door2ID + '|' + this.Distance.ToString() + '|' + this.Sigma.ToString() + '|' + this.Count.ToString();
        }
        public void Parse(string str)
        {
            // Empty fields are dropped by the split, so text with an empty id has fewer than five
            // fields and throws ArgumentException like any other field count. A count that is not
            // an integer makes int.Parse throw.
            string[] items = str.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 5)
            {
                double distance;
                telrara.Common.CCommonFunctions.TryStrToDouble(items[2], out distance);
                double sigma;
                telrara.Common.CCommonFunctions.TryStrToDouble(items[3], out sigma);
                int count = int.Parse(items[4]);
                this._data = new Tuple<string, string, double, double, int>(items[0], items[1], distance, sigma, count);
            }
            else
            {
                throw new ArgumentException();
            }
        }
    }
    public class TEvacuationPaths
    {
        /// <summary>
        /// Initialised here so the text constructor has a list for Parse to clear and fill. The
        /// list constructor instead keeps the caller's list itself, so later changes through either
        /// reference are shared.
        /// </summary>
        private List<System.Windows.Media.Media3D.Point3D> _data = new List<System.Windows.Media.Media3D.Point3D>();
        public TEvacuationPaths(List<System.Windows.Media.Media3D.Point3D> data)
        {
            this._data = data;
        }
        public TEvacuationPaths(string parseStr)
        {
            this.Parse(parseStr);
        }
        public override string ToString()
        {
            string strWrite = this.Color.ToArgb().ToString();
            foreach (System.Windows.Media.Media3D.Point3D item in this._data)
            {
                strWrite += "|" + telrara.Common.CCommonFunctions.ToDoubleString(item.X) + ';' + telrara.Common.CCommonFunctions.ToDoubleString(item.Y) + ';' + telrara.Common.CCommonFunctions.ToDoubleString(item.Z);
            }
            return strWrite;
        }
        public void Parse(string str)
        {
            this._data.Clear();
            string[] items = str.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            // items[0] must be the ARGB integer, since int.Parse throws if it is not.
            this.Color = System.Drawing.Color.FromArgb(int.Parse(items[0]));
            for (int i = 1; i < items.Count(); i++)
            {
                string item = items[i];
                string tmp = item;
                // Commas become separators only when the item also contains a '.', so "1.5,2,3" is
                // read like "1.5;2;3". An item without any '.' keeps its commas and is split on
                // ';' alone.
                if (item.Count(d => d.Equals('.')) > 0)
                {
                    tmp = item.Replace(',', ';');
                }
                try
                {
                    string[] vals = tmp.Split(';');
                    // A point is added only when it has exactly three parts and all of them parse.
                    // Other items, and any exception raised while reading one, are skipped without
                    // stopping the loop.
                    if (vals.Length == 3)
                    {
                        double x = 0.0;
                        double y = 0.0;
                        double z = 0.0;
                        if (telrara.Common.CCommonFunctions.TryStrToDouble(vals[0], out x) && telrara.Common.CCommonFunctions.TryStrToDouble(vals[1], out y) && telrara.Common.CCommonFunctions.TryStrToDouble(vals[2], out z))
                        {
                            System.Windows.Media.Media3D.Point3D point = new System.Windows.Media.Media3D.Point3D(x, y, z);
                            this._data.Add(point);
                        }
                    }
                }
                catch
                {
                }
            }
        }
        public static List<TEvacuationPaths> ConvertPoint3D(List<List<System.Windows.Media.Media3D.Point3D>> evacuation_paths)
        {
            List<TEvacuationPaths> tEvacuation_paths = new List<TEvacuationPaths>();
            // Each inner list is wrapped, not copied, and every new path keeps the default color.
            foreach (List<System.Windows.Media.Media3D.Point3D> path in evacuation_paths)
            {
                TEvacuationPaths a = new TEvacuationPaths(path);
                tEvacuation_paths.Add(a);
            }
            return tEvacuation_paths;
        }
        public System.Drawing.Color Color { get; set; }
        public List<System.Windows.Media.Media3D.Point3D> Data { get { return this._data; } }
    }
}

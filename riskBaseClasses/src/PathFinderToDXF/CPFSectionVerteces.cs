using System;
using System.Collections.Generic;

namespace PathFinderToDXF
{
    /// <summary>
    /// Вершина
    /// </summary>
    public class CPFVertex
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static double Length(CPFVertex v1, CPFVertex v2)
        {
            double dx = v2.X - v1.X, dy = v2.Y - v1.Y, dz = v2.Z - v1.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public CPFVertex Clone()
        {
            return new CPFVertex() { X = X, Y = Y, Z = Z };
        }

        public bool IsEqual(CPFVertex other)
        {
            // Each axis is compared with a tolerance of 1 mm, taking coordinates as metres.
            return (Math.Abs(this.X - other.X) < 0.001) && (Math.Abs(this.Y - other.Y) < 0.001) && (Math.Abs(this.Z - other.Z) < 0.001);
        }

        public override string ToString()
        {
            return string.Format("X={0},Y={1},Z={2}", X, Y, Z);
        }
    }

    /// <summary>
    /// Секция вершин [verts] - содержит координаты всех вершин рёбер на всех этажах и комнат.
    /// Форматы:
    /// Вершина: &lt;Индекс вершины&gt;: &lt;X&gt; &lt;Y&gt; &lt;Z&gt;, где
    /// <br></br>Индекс вершины: 0…65535
    /// <br></br>X, Y – координаты точки в метрах с точностью до сантиметра по X вправо, по Y - вверх
    /// <br></br>Z – привязка рёбер к этажам. Все точки с разными Z – это этажи и маршрут между ними невозможен
    /// </summary>
    public class CPFSectionVerteces : CPFSectionBase
    {
        /// <summary>
        /// Кординаты точек
        /// </summary>
        public CPFVertex this[int index]
        {
            get
            {
                // The vertex index from a file line is not used for storage. Vertices are stored
                // in file order, so index N is the N-th valid line, and gaps or reordering in the
                // file shift the indexes.
                return _verteces[index];
            }
        }


        /// <summary>
        /// Кординаты точек
        /// </summary>
        private List<CPFVertex> _verteces = new List<CPFVertex>();

        public CPFSectionVerteces() : base()
        {
            SectionName = "[verts]";
        }

        /// <summary>
        /// Обработчик чтения данных
        /// </summary>
        /// <param name="line">Очередная строка файла</param>
        /// <returns>true если строка относится к секции</returns>
        protected override bool doParse(string line)
        {
            _section_finded = false;
            int split_index_center;
            int int_result;
            split_index_center = line.IndexOf(':');
            if ((split_index_center != -1) && (int.TryParse(line.Substring(0, split_index_center), out int_result)))
            {
                string[] splited = line.Substring(split_index_center + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                double x, y, z;
                if ((splited.Length == 3) && telrara.Common.CCommonFunctions.TryStrToDouble(splited[0], out x) && telrara.Common.CCommonFunctions.TryStrToDouble(splited[1], out y) && telrara.Common.CCommonFunctions.TryStrToDouble(splited[2], out z))
                {
                    // Z is rounded to 2 decimals, so small noise in the floor height does not
                    // split one floor into several levels.
                    z = Math.Round(z, 2);
                    _verteces.Add(new CPFVertex() { X = x, Y = y, Z = z });
                    _section_finded = true;
                }
            }
            return _section_finded;
        }
    }
}

using System;
using System.Collections.Generic;

namespace PathFinderToDXF
{
    /// <summary>
    /// A section of the Pathfinder geometry file, from its "[name]" line to the next "[...]" line.
    /// The file is fed line by line; lines inside the section go to doParse.
    /// </summary>
    public abstract class CPFSectionBase
    {
        /// <summary>
        /// Заголовок секции, например "[verts]"
        /// </summary>
        public string SectionName { get; protected set; }

        /// <summary>
        /// true, если последняя прочитанная строка относится к секции
        /// </summary>
        protected bool _section_finded;

        private bool _is_inside;

        public void ParseLine(string line)
        {
            string text = line.Trim();
            if (text.StartsWith("["))
            {
                _is_inside = text == SectionName;
                return;
            }
            if (_is_inside && text.Length > 0)
                doParse(text);
        }

        protected abstract bool doParse(string line);
    }

    /// <summary>
    /// Этаж: имя (пригодное для имени слоя DXF) и высота
    /// </summary>
    public class CPFFloor
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public double Z { get; set; }
    }

    /// <summary>
    /// Секция [floors]: &lt;Индекс&gt;: "&lt;Имя этажа&gt;" &lt;Z&gt;
    /// </summary>
    public class CPFSectionFloors : CPFSectionBase
    {
        public List<CPFFloor> Floors { get; } = new List<CPFFloor>();

        public CPFSectionFloors()
        {
            SectionName = "[floors]";
        }

        protected override bool doParse(string line)
        {
            _section_finded = false;
            int colon = line.IndexOf(':');
            int first = line.IndexOf('"');
            int last = line.LastIndexOf('"');
            int index;
            double z;
            if (colon != -1 && first > colon && last > first && int.TryParse(line.Substring(0, colon), out index)
                && telrara.Common.CCommonFunctions.TryStrToDouble(line.Substring(last + 1).Trim(), out z))
            {
                Floors.Add(new CPFFloor() { Index = index, Name = AutoCad.Utils.MakeAcceptableName(line.Substring(first + 1, last - first - 1)), Z = Math.Round(z, 2) });
                _section_finded = true;
            }
            return _section_finded;
        }
    }

    /// <summary>
    /// Ребро: тип ("wall", "door", "exit_door", ...), идентификатор объекта и две вершины
    /// </summary>
    public class CPFEdge
    {
        public string Type { get; set; }
        public int ObjectID { get; set; }
        public int[] VertecesIndexes { get; set; }
    }

    /// <summary>
    /// Секция [edges]: &lt;Индекс&gt;: &lt;Тип&gt; &lt;Идентификатор объекта&gt; &lt;Вершина 1&gt; &lt;Вершина 2&gt;.
    /// Также - набор рёбер одного этажа.
    /// </summary>
    public class CPFSectionEdges : CPFSectionBase
    {
        public List<CPFEdge> Edges { get; } = new List<CPFEdge>();

        public CPFSectionEdges()
        {
            SectionName = "[edges]";
        }

        protected override bool doParse(string line)
        {
            _section_finded = false;
            int colon = line.IndexOf(':');
            int index, id, v1, v2;
            if (colon != -1 && int.TryParse(line.Substring(0, colon), out index))
            {
                string[] splited = line.Substring(colon + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (splited.Length >= 4 && int.TryParse(splited[1], out id) && int.TryParse(splited[2], out v1) && int.TryParse(splited[3], out v2))
                {
                    Edges.Add(new CPFEdge() { Type = splited[0], ObjectID = id, VertecesIndexes = new int[] { v1, v2 } });
                    _section_finded = true;
                }
            }
            return _section_finded;
        }

        /// <summary>
        /// Индексы всех вершин рёбер, каждый один раз
        /// </summary>
        public List<int> GetAllEdgeIndexes()
        {
            List<int> result = new List<int>();
            HashSet<int> seen = new HashSet<int>();
            foreach (CPFEdge edge in Edges)
            {
                foreach (int index in edge.VertecesIndexes)
                {
                    if (seen.Add(index))
                        result.Add(index);
                }
            }
            return result;
        }

        /// <summary>
        /// Есть ли ребро между двумя вершинами (в любом направлении)
        /// </summary>
        public bool IsEdgeExist(int vertex1, int vertex2)
        {
            return Edges.Exists(e => (e.VertecesIndexes[0] == vertex1 && e.VertecesIndexes[1] == vertex2) || (e.VertecesIndexes[0] == vertex2 && e.VertecesIndexes[1] == vertex1));
        }
    }

    /// <summary>
    /// Треугольник навигационной сетки объекта (комнаты, лестницы, пандуса)
    /// </summary>
    public class CPFNavMesh
    {
        public int ObjectID { get; set; }
        public string Type { get; set; }
        public int Vertex1 { get; set; }
        public int Vertex2 { get; set; }
        public int Vertex3 { get; set; }
    }
}

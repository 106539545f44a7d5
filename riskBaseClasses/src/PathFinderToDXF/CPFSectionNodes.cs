using System;
using System.Collections.Generic;

namespace PathFinderToDXF
{
    /// <summary>
    /// Cекция [nodes] - содержит условные обозначения комнат.
    /// Форматы:
    /// Условное обозначение: &lt;Идентификатор точки&gt;:&quot;&lt;Условное обозначение&gt;&quot;
    /// </summary>
    public class CPFSectionNodes : CPFSectionBase
    {
        /// <summary>
        /// Необходимо ли отображать идентификатор комнаты вместо ее имени (true - Идентификатор, false - Имя)
        /// </summary>
        public bool IsIdInsteadName { get; set; }

        /// <summary>
        /// Условные обозначения комнат
        /// Ключ - Идентификатор комнаты
        /// Значение - Условное обозначение комнаты
        /// </summary>
        private Dictionary<int, string> _nodes = new Dictionary<int, string>();

        public CPFSectionNodes() : base()
        {
            SectionName = "[nodes]";
        }

        /// <summary>
        /// Обработчик чтения данных
        /// </summary>
        /// <param name="line">Очередная строка файла</param>
        /// <returns>true если строка относится к секции</returns>
        protected override bool doParse(string line)
        {
            _section_finded = false;
            int index_deiv = line.IndexOf(':');
            if (index_deiv != -1)
            {
                // The key must be an integer. The label is the text between the first and second
                // double quotes on the line.
                int key = -1;
                if (int.TryParse(line.Substring(0, index_deiv), out key))
                {
                    index_deiv = line.IndexOf('"');
                    // A line with no closing quote gives a negative length, and Substring throws.
                    string value = line.Substring(index_deiv + 1, line.IndexOf('"', index_deiv + 1) - index_deiv - 1);
                    // The first label for a key wins, and later duplicates are ignored. The line
                    // is still reported as belonging to this section.
                    if (!_nodes.ContainsKey(key))
                    {
                        _nodes.Add(key, value);
                    }
                    _section_finded = true;
                }
            }
            return _section_finded;
        }

        /// <summary>
        /// Возвращает условное обозначение для определенной комнаты (в зависимости от режима)
        /// </summary>
        /// <param name="id">Идентификатор комнаты</param>
        /// <returns>Условное обозначение комнаты</returns>
        public string GetNameByID(int id)
        {
            // An unknown id gives an empty string. In ID mode the number shown is id+1, so id 0 is
            // shown as "1".
            string res = string.Empty;
            if (_nodes.ContainsKey(id))
            {
                if (IsIdInsteadName)
                {
                    res = (id + 1).ToString();
                } else
                {
                    res = _nodes[id];
                }
            }
            return res;
        }

        /// <summary>
        /// Возвращает идентификатор комнаты по заданному условному обозначению
        /// </summary>
        /// <param name="name">Условное обозначение комнаты</param>
        /// <returns>Идентификатор комнаты</returns>
        public int GetIDByName(string name)
        {
            int res = -1;
            // When several rooms share a label, the first one enumerated is returned. A label that
            // is not found gives -1.
            foreach (KeyValuePair<int, string> id_name in _nodes)
            {
                if (id_name.Value == name)
                {
                    res = id_name.Key;
                    break;
                }
            }
            return res;
        }
        
    }
}

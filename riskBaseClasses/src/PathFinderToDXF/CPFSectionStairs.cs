using System;
using System.Collections.Generic;
using System.Linq;

namespace PathFinderToDXF
{
    /// <summary>
    /// Секция [stairs] - содержит лестницы. Форматы:
    /// Лестница: <Идентификатор лестницы>:S <Идентификатор целевой точки>
    /// где
    /// <br></br><Идентификатор лестницы >: 0…65535
    /// <br></br><Идентификатор целевой точки >: 0…65535
    /// </summary>
    public class CPFSectionStairs : CPFSectionBase
    {
        /// <summary>
        /// Является ли указанный идентификатор идентификтором лестницы
        /// </summary>
        /// <param name="id">Идентификтор</param>
        /// <returns>true - лестница, false - другое</returns>
        public bool IsStair(int id)
        {
            return _stairs_id.Contains(id);
        }

        /// <summary>
        /// Идентификторы лестниц
        /// </summary>
        private List<int> _stairs_id = new List<int>();

        public CPFSectionStairs() : base()
        {
            SectionName = "[stairs]";
        }

        /// <summary>
        /// Обработчик чтения данных
        /// </summary>
        /// <param name="line">Очередная строка файла</param>
        /// <returns>true если строка относится к секции</returns>
        protected override bool doParse(string line)
        {
            _section_finded = false;
            int split_index_center, int_result;
            split_index_center = line.IndexOf(':');
            // The stair identifier before the colon is checked but not stored. The first token
            // after the colon is the one recorded.
            if ((split_index_center != -1) && (int.TryParse(line.Substring(0, split_index_center), out int_result)))
            {
                string[] splited = line.Substring(split_index_center + 1).Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (splited.Length >= 1)
                {
                    int cpf_id;
                    if (int.TryParse(splited[0], out cpf_id))
                    {
                        // Duplicate identifiers are kept, and IsStair does a linear search over
                        // this list.
                        _stairs_id.Add(cpf_id);
                        _section_finded = true;
                    }
                }
            }
            return _section_finded;
        }
    }
}

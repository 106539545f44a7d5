/*
 * A string property holding a file path, plus settings kept alongside it: a filter string, whether
 * several files may be chosen, the chosen file names, and whether the content is shown (true by
 * default).
 */
using System;
using System.Drawing.Design;

namespace telrara.Objects
{
    public class CFilePathProperty : CProperty<string>
    {
        private string _filter = String.Empty;

        public bool IsContentVisible { get; set; } = true;

        public CFilePathProperty() : base()
        {
        }

        public CFilePathProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        public string Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = value;
            }
        }

        public bool Multiselect { get; set; }

        public string[] FileNames { get; set; }
    }
}

/*
 * A property whose value is another IObject. It is written as text by its id and read back by
 * looking that id up in the owning object's model.
 */
using System;
using System.Drawing.Design;
using telrara.Model;

namespace telrara.Objects
{
    public class CLinkProperty : CProperty<IObject>
    {
        public bool IsUseCachedValues
        {
            get
            {
                return _isUseCachedValues;
            }
            set {
                _isUseCachedValues = value;
            }
        }
        public bool isRemoveOwnerWithLinkedObject
        {
            get
            {
                return _isRemoveOwnerWithLinkedObject;
            }
            set
            {
                _isRemoveOwnerWithLinkedObject = value;
            }
        }

        public string LastParsedValueObjectID
        {
            get
            {
                return _lastParsedValueObjectID;
            }
            set
            {
                _lastParsedValueObjectID = value;
            }
        }


        private bool _isUseCachedValues = false;
        private bool _isRemoveOwnerWithLinkedObject = false;
        private string _lastParsedValueObjectID = String.Empty;

        public CLinkProperty() : base()
        {
        }

        public CLinkProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// The raw text is kept in LastParsedValueObjectID before the lookup, so it survives even
        /// when no object is found. Without a linked object or model the link is set to null.
        /// IsUseCachedValues picks getObjectByIdCached over getObjectById.
        /// </summary>
        public override bool parse(string str)
        {
            _lastParsedValueObjectID = str;
            IObject link = null;
            if (_linkedObject != null)
            {
                IModel model = _linkedObject.Model;
                if (model != null)
                {
                    if (_isUseCachedValues)
                        link = model.getObjectByIdCached(str);
                    else
                        link = model.getObjectById(str);
                }
            }
            return setValue(link);
        }

        /// <summary>
        /// Returning the id makes this text the input parse expects, which Clone relies on. An
        /// unset link gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return _value == null
                ? String.Empty
                : _value.getId();
        }
    }
}

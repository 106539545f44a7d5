/*
 * Link property whose list of choices comes from a function the owner supplies, not from a stored
 * list. Until setGetItemsFunctions is called, getObjectsList returns null. GetSpecificKey only
 * holds a caller-supplied function mapping an object to its key/value entry.
 */
using System;
using System.Collections.Generic;

namespace telrara.Objects
{
    public class CComboBoxLinkProperty : CLinkProperty
    {
        public CComboBoxLinkProperty()
        {

        }


        public CComboBoxLinkProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        /// <summary>
        /// Calls the supplied function on every request, so the list can change between calls.
        /// </summary>
        public List<KeyValuePair<string, object>> getObjectsList()
        {
            if (_getItemsFunction != null)
            {
                return _getItemsFunction();
            }

            return null;
        }

        public void setGetItemsFunctions(Func<List<KeyValuePair<string, object>>> getItemsFunction)
        {
            _getItemsFunction = getItemsFunction;
        }

        private Func<List<KeyValuePair<string, object>>> _getItemsFunction = null;

        public Func<IObject, KeyValuePair<string, object>> GetSpecificKey
        {
            get;
            set;
        }
    }
}

/*
 * Two internal helpers. CReadOnlyPropertyValue wraps a function and calls it on every ToString, so
 * the text always shows the value at that moment. CGetNewPropertiesHelper records an object's
 * properties when it is created and later reports the ones that were added since; Add and Remove
 * adjust that record by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Objects;

namespace rsk.Objects
{
    internal class CReadOnlyPropertyValue<T>
    {
        private Func<T> _f;

        public CReadOnlyPropertyValue(Func<T> f)
        {
            _f = f;
        }

        public override string ToString()
        {
            // A null result from the function makes ToString throw.
            return _f().ToString();
        }
    }
    internal class CGetNewPropertiesHelper
    {
        private IObject _obj;
        List<IProperty> old_properties = new List<IProperty>();

        public CGetNewPropertiesHelper(IObject obj)
        {
            _obj = obj;
            old_properties.AddRange(obj.getProperties());
        }

        public void Add(IProperty property)
        {
            // Taking a property out of the recorded set makes GetNewProperties report it as new,
            // even if it was there from the start.
            old_properties.Remove(property);
        }

        public void Remove(IProperty property)
        {
            old_properties.Add(property);
        }
        /// <summary>
        /// Returns current properties that are not in the recorded set, compared with
        /// List.Contains.
        /// </summary>
        public List<IProperty> GetNewProperties()
        {
            List<IProperty> res = new List<IProperty>();
            var temp = new List<IProperty>(_obj.getProperties());
            foreach (var item in temp)
            {
                if (!old_properties.Contains(item))
                    res.Add(item);
            }
            return res;
        }
    }
}

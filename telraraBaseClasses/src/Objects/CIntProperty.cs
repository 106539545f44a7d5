/*
 * An int property with MinValue and MaxValue range checking inherited from CLimitedProperty, and
 * nothing else.
 */
using System.Drawing.Design;

namespace telrara.Objects
{
    public class CIntProperty : CLimitedProperty<int>
    {
        public CIntProperty()
        {

        }

        public CIntProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }
    }
}

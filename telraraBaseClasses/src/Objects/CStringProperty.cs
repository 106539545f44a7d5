/*
 * Property holding a plain string; it adds only constructors to the generic base.
 */
namespace telrara.Objects
{
    public class CStringProperty : CProperty<string>
    {
        public CStringProperty() { }

        public CStringProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }
    }
}

/*
 * Boolean property that reads text with bool.TryParse, so "True" or "false" in any letter case are
 * accepted, and it stays shown when several objects are edited as a group.
 */
namespace telrara.Objects
{
    public class CBoolProperty : CProperty<bool>
    {
        public CBoolProperty()
        {
        }


        public CBoolProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName)
        {
        }

        public override bool parse(string str)
        {
            bool val;
            bool b = bool.TryParse(str, out val);

            // Text that is not a boolean leaves the stored value untouched and reports failure.
            if (b == false) return false;

            return setValue(val);
        }

        public override bool IsVisibleForGroupObject
        {
            get
            {
                return true;
            }
        }
    }
}

/*
 * Container for reports that cannot be deleted and is shown under the localized name "Reports". It
 * has no castToParent override, and its Order defaults to 3 and can be reassigned.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskReportManager : CObject, IReportManager
    {
        #region IObject
        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Reports");
        }

        public int Order { get; set; } = 3;

        #endregion
    }
}

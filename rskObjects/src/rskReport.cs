/*
 * Report node under a report manager that cannot be deleted and numbers its name. It exposes one
 * editable string property, ReportPath, shown as "Path" in category "01_Path".
 */
using telrara.Buses;
using telrara.Objects;
using System;


namespace rsk.Objects
{
    public class rskReport : CObject, IReport
    {
        #region Свойства
        protected string _reportPath = String.Empty;
        public string ReportPath
        {
            get { return _reportPath; }
            set
            {
                setPropertyValue("ReportPath", value);
                _reportPath = value;
            }
        }
        #endregion

        #region IObject
        public override void initialize()
        {
            base.initialize();
            IsNameIndexEnabled = true;
            setCanBeDeleted(false);
            // The third argument names the backing field _reportPath as a string, so it has to
            // match the field declared above.
            var Property = new CStringProperty("ReportPath", this, "_reportPath");
            Property.DisplayName = "Path";
            Property.Category = "01_Path";
            addProperty(Property);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Report");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IReportManager>();
        }
        #endregion
    }
}

/*
 * Chart data source object that can be created, takes its default name from the localized
 * "DataSource" string and finds its owner through the IChart reached from a given object.
 */
using telrara.Buses;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Objects
{
    public class rskPointChartDataSource : CChartDataSourceObject
    {
        #region Methods
        #region IO
        #endregion IO

        #region Logic
        #region IObject
        /// <summary>
        /// Инциализация
        /// </summary>
        public override void initialize()
        {
            base.initialize();
        }
        public override bool isCreatable()
        {
            return true;
        }
        public override string getDefaultName()
        {
            return LocalizerBus.getL("DataSource");
        }
         public override IObject castToParent(IObject obj)
        {
            // A null object has no owning chart, so null is returned.
            if (obj == null) return null;
            return obj.getObject<IChart>();
        }
        #endregion IObject
        #endregion Logic
        
        #endregion Methods
    }
}

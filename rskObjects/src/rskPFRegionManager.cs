using telrara.Objects;
using telrara.Buses;
using telrara.Data;


namespace rsk.Objects
{
    /// <summary>
    /// Представляет список Regions
    /// </summary>

    public class rskPFRegionManager : CObject, IPFRegionManager
    {

        #region CTOR

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public rskPFRegionManager()
        {
        }
        #endregion


        #region API

        /// <summary>
        /// Инициализация объекта
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // The region container cannot be deleted, but regions are parented straight to the
            // objects manager rather than to it.
            setCanBeDeleted(false);
        }

        /// <summary>
        /// Можно ли создать этот объект пользователем
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Вернуть имя по умолчанию
        /// </summary>
        /// <returns></returns>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("PFRegions");
        }

        /// <summary>
        /// Привести к родительскому элементу
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            // The container hangs under the nearest objects manager reached from the given object;
            // a null object gives a null parent.
            return obj == null ? null : obj.getObject<IPFObjectsManager>();
        }
        #endregion



    }
}

using telrara.Objects;
using telrara.Buses;
using telrara.Data;


namespace rsk.Objects
{
    /// <summary>
    /// Представляет список Ramps
    /// </summary>

    public class rskPFRampManager : CObject, IPFRampManager
    {

        #region CTOR

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public rskPFRampManager()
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

            // The stair container cannot be deleted, but stairs are parented straight to the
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
            return LocalizerBus.getL("PFRamps");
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

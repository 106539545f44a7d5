using telrara.Buses;
using telrara.Data;
using telrara.Objects;

namespace rsk.Objects
{

    /// <summary>
    /// Представляет список Behaviors
    /// </summary>

    public class rskPFBehaviorManager : CObject, IPFBehaviorManager
    {
        #region CTOR

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public rskPFBehaviorManager()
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

            // The behaviour container cannot be deleted; the behaviours it holds depend on it as
            // their parent.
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
            return LocalizerBus.getL("PFBehaviors");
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
            return obj == null ? null : obj.getObject <IPFObjectsManager >();
        }
        #endregion



    }
}

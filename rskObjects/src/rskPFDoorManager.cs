using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// Менеджер дверей (проходов) на расчетном поле
    /// </summary>
    public class rskPFDoorManager : CObject, IPFDoorManager
    {
        #region Constants

        #endregion Constants

        #region Members

        #endregion Members

        #region Constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        public rskPFDoorManager()
            : base()
        {
        }
        #endregion Constructors

        #region Methods
        #region IObject
        /// <summary>
        /// Инциализация
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            // The manager is part of the fixed structure of the calculation field, so it cannot be
            // deleted.
            setCanBeDeleted(false);
        }
        /// <summary>
        /// Инициирует возможность создания данного объекта
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }
        /// <summary>
        /// в будущем можно будет менять
        /// </summary>
        /// <returns></returns>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("PFDoors");
        }
        /// <summary>
        /// Получить объект - владельца
        /// </summary>
        /// <param name="obj">объект</param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            // The owner is the enclosing calculation-field objects manager; a null object gives a
            // null owner.
            if (obj == null) return null;
            return obj.getObject<IPFObjectsManager>();
        }
        #endregion IObject
        #endregion Methods
    }
}

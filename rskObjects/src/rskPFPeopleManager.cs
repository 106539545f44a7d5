using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// Менеджер людей на расчетном поле
    /// </summary>
    public class rskPFPeopleManager : CObject, IPFPeopleManager
    {
        #region Constants
        #endregion Constants

        #region Members
        #endregion Members
        #region Constructors
        /// <summary>
        /// Конструктор
        /// </summary>
        public rskPFPeopleManager()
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
            return LocalizerBus.getL("PFPeoples");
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

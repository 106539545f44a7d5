using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// people
    /// </summary>
    public class rskPeople : CObject, IPeople
    {
        #region Constants

        #endregion Constants

        #region Members

        #endregion Members

        #region Constructors

        #endregion Constructors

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
            // Adds no properties of its own beyond those of the base object.
            base.initialize();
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
            return LocalizerBus.getL("People");
        }
        /// <summary>
        /// Получить объект - владельца
        /// </summary>
        /// <param name="obj">объект</param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            // The owner is the people manager; a null object gives a null owner.
            if (obj == null) return null;
            return obj.getObject<IPeopleManager>();
        }
        #endregion IObject
        #endregion Logic
        #endregion Methods
    }
}

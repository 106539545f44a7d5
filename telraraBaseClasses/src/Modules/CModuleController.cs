using telrara.Model;

namespace telrara.Modules
{
    /// <summary>
    /// Модуль, для создания собственной логики приложения.
    /// </summary>
    public abstract class CModuleController
    {
        /// <summary>
        /// Модель сцены.
        /// </summary>
        protected IModel _model;

        /// <summary>
        /// Модель сцены.
        /// </summary>
        public IModel Model
        {
            get { return _model; }
            set { _model = value; }
        }
    }
}

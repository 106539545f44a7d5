namespace telrara.Modules
{
    /// <summary>
    /// Base for modules discovered by scanning; isCreatable reports whether an instance may be
    /// built.
    /// </summary>
    public abstract class CTelraraModule : ITelraraModule
    {
        /// <summary>
        /// Функция выполнения операций при инициализации модуля.
        /// </summary>
        public abstract void initialize();

        /// <summary>
        /// Функция определяет, можно ли создать экземпляр класса.
        /// </summary>
        public abstract bool isCreatable();
    }
}

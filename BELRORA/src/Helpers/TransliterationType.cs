namespace BELRORA.Helpers
{
    /// <summary>
    /// Gost is value 0, so it is this type's default.
    /// </summary>
    public enum TransliterationType
    {
        /// <summary>
        /// ГОСТ 7.79-2000
        /// </summary>
        Gost,
        /// <summary>
        /// ISO 843
        /// </summary>
        ISO
    }
}

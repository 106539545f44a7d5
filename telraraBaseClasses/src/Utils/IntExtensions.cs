namespace telrara.Utils
{
    public static class IntExtensions
    {
        /// <summary>
        /// Exponentiation by squaring, so about log2(n) multiplications: 3^5 = 3 * (9^2) = 243.
        /// Overflow wraps silently, and a negative n never reaches the base cases.
        /// </summary>
        public static int Power(this int x, int n)
        {
            if (n == 0)
                return 1;
            if (n == 1)
                return x;

            if (n % 2 == 1) // n is odd
                return x * Power(x * x, n / 2);
            return Power(x * x, n / 2);
        }

        /// <summary>
        /// The colour of a packed ARGB value (alpha, red, green, blue from the high byte down),
        /// made opaque.
        /// </summary>
        public static System.Drawing.Color FromRGB(this int argb)
        {
            return System.Drawing.Color.FromArgb(255, System.Drawing.Color.FromArgb(argb));
        }
    }
}

namespace BELRORA
{
    /// <summary>
    /// Прямоугольник контура на сетке ячеек: Bottom - наименьший Y, Top - наибольший.
    /// </summary>
    public class CFIMRect
    {
        public int Left;
        public int Right;
        public int Top;
        public int Bottom;
    }
}

using System.Collections.Generic;

namespace PathFinderToDXF
{
    /// <summary>
    /// Графический примитив плана; Layer - слой, в котором он рисуется и записывается в DXF
    /// </summary>
    public interface IPFGeometryObject
    {
        string Layer { get; set; }
    }

    /// <summary>
    /// Ломаная по точкам
    /// </summary>
    public class CPFGeometryObject : IPFGeometryObject
    {
        public CPFGeometryObject(List<CPFVertex> points)
        {
            Points = points;
        }

        public List<CPFVertex> Points { get; private set; }
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;
        public string Layer { get; set; }
    }

    /// <summary>
    /// Надпись; Align = 1 - по центру точки Center
    /// </summary>
    public class CPFGeometryTextObject : IPFGeometryObject
    {
        public int Align { get; set; }
        public CPFVertex Origin { get; set; }
        public CPFVertex Center { get; set; }
        public string Name { get; set; }
        public double Size { get; set; }
        public System.Drawing.Color Color { get; set; }
        public string Layer { get; set; }
    }

    /// <summary>
    /// Размер между двумя точками с подписью длины
    /// </summary>
    public class CPFGeometryDimensionObject : IPFGeometryObject
    {
        public CPFVertex Point1 { get; set; }
        public CPFVertex Point2 { get; set; }
        public string Name { get; set; }
        public string Layer { get; set; }
    }
}

namespace AutoCad
{
    public static class Utils
    {
        /// <summary>
        /// Заменяет символы, недопустимые в имени слоя DXF и в имени файла, на '_'
        /// </summary>
        public static string MakeAcceptableName(string name)
        {
            if (name == null) return string.Empty;
            char[] result = name.ToCharArray();
            for (int i = 0; i < result.Length; i++)
            {
                if ("<>/\\\":;?*|=,`".IndexOf(result[i]) >= 0 || char.IsControl(result[i]))
                    result[i] = '_';
            }
            return new string(result);
        }
    }

    public static class AutoCADEnvironment
    {
        /// <summary>
        /// Перевод строки внутри многострочного текста AutoCAD (MTEXT)
        /// </summary>
        public const string AutoCadNewLine = "\\P";
    }
}

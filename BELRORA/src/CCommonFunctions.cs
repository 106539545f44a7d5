using System;
using System.Collections.Generic;
using System.Drawing;
using telrara.Helpers;

namespace BELRORA
{
    /// <summary>
    /// Общие функции модуля: журнал расчёта, работа с главным потоком, разбор чисел и геометрия
    /// контуров на сетке ячеек (вершины контура - углы ячеек).
    /// </summary>
    public static class CCommonFunctions
    {
        public static CLogController Log()
        {
            return CLogController.GetInstance();
        }

        public static void DoEvents()
        {
            ThreadHelper.DoEvents();
        }

        public static bool IsMainThread()
        {
            return ThreadHelper.IsMainThread();
        }

        public static void RunInMainThreadWait(Action action)
        {
            ThreadHelper.RunInMainThreadWait(action);
        }

        public static bool TryStrToDouble(string str, out double value)
        {
            return telrara.Common.CCommonFunctions.TryStrToDouble(str, out value);
        }

        /// <summary>
        /// Горизонтален ли прямоугольник XB (x1, x2, y1, y2, z1, z2).
        /// </summary>
        public static bool isXBHorizontal(double[] XB)
        {
            return XB[4] == XB[5];
        }

        public static void FillBitmapRect(Bitmap bmp, Rectangle rect, Color color)
        {
            using (Graphics graphics = Graphics.FromImage(bmp))
            using (SolidBrush brush = new SolidBrush(color))
            {
                graphics.FillRectangle(brush, rect);
            }
        }

        /// <summary>
        /// Закрашивает ячейки внутри контура; ячейка (x, y) - пиксель (x - xOffset, y - yOffset).
        /// </summary>
        public static void DrawContour(TContour cont, Bitmap bmp, int xOffset, int yOffset, Color color)
        {
            CFIMRect r = GetContourRect(cont);
            for (int y = r.Bottom; y < r.Top; y++)
            {
                for (int x = r.Left; x < r.Right; x++)
                {
                    int px = x - xOffset, py = y - yOffset;
                    if (px >= 0 && py >= 0 && px < bmp.Width && py < bmp.Height && isPointInPolygon(cont.vertices, x + 0.5, y + 0.5))
                        bmp.SetPixel(px, py, color);
                }
            }
        }

        public static CFIMRect GetContourRect(TContour cont)
        {
            CFIMRect r = new CFIMRect() { Left = int.MaxValue, Right = int.MinValue, Bottom = int.MaxValue, Top = int.MinValue };
            foreach (Point p in cont.vertices)
            {
                r.Left = Math.Min(r.Left, p.X);
                r.Right = Math.Max(r.Right, p.X);
                r.Bottom = Math.Min(r.Bottom, p.Y);
                r.Top = Math.Max(r.Top, p.Y);
            }
            return r;
        }

        /// <summary>
        /// Площадь контура в ячейках.
        /// </summary>
        public static double GetContourSquare(TContour cont)
        {
            long area2 = 0;
            for (int i = 0; i < cont.vertices.Count; i++)
            {
                Point a = cont.vertices[i];
                Point b = cont.vertices[(i + 1) % cont.vertices.Count];
                area2 += (long)a.X * b.Y - (long)b.X * a.Y;
            }
            return Math.Abs(area2) / 2.0;
        }

        /// <summary>
        /// Копирует контур без вершин, лежащих на одной прямой с соседними.
        /// </summary>
        public static void GetSimpleContour(TContour src, TContour dst)
        {
            dst.vertices.Clear();
            int n = src.vertices.Count;
            for (int i = 0; i < n; i++)
            {
                Point prev = src.vertices[(i + n - 1) % n], p = src.vertices[i], next = src.vertices[(i + 1) % n];
                if ((long)(p.X - prev.X) * (next.Y - p.Y) - (long)(p.Y - prev.Y) * (next.X - p.X) != 0)
                    dst.vertices.Add(p);
            }
        }

        private static bool isPointInPolygon(List<Point> vertices, double x, double y)
        {
            bool inside = false;
            for (int i = 0, j = vertices.Count - 1; i < vertices.Count; j = i++)
            {
                Point a = vertices[i], b = vertices[j];
                if ((a.Y > y) != (b.Y > y) && x < (b.X - a.X) * (y - a.Y) / (b.Y - a.Y) + a.X)
                    inside = !inside;
            }
            return inside;
        }

        private static bool isPointOnContour(List<Point> vertices, double x, double y)
        {
            for (int i = 0; i < vertices.Count; i++)
            {
                Point a = vertices[i], b = vertices[(i + 1) % vertices.Count];
                bool onLine = Math.Abs((b.X - a.X) * (y - a.Y) - (b.Y - a.Y) * (x - a.X)) < 1e-9;
                if (onLine && x >= Math.Min(a.X, b.X) && x <= Math.Max(a.X, b.X) && y >= Math.Min(a.Y, b.Y) && y <= Math.Max(a.Y, b.Y))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Лежит ли точка внутри контура; на контуре - если onEdge.
        /// </summary>
        public static bool isVertexInside(TContour cont, double x, double y, bool onEdge)
        {
            if (isPointOnContour(cont.vertices, x, y))
                return onEdge;
            return isPointInPolygon(cont.vertices, x, y);
        }

        /// <summary>
        /// Лежит ли контур inner внутри контура outer (границы допускаются).
        /// </summary>
        public static bool isContourInside(TContour outer, TContour inner)
        {
            return inner.vertices.TrueForAll(p => isVertexInside(outer, p.X, p.Y, true));
        }

        /// <summary>
        /// Лежит ли прямоугольник inner внутри прямоугольника outer.
        /// </summary>
        public static bool isRectInside(CFIMRect outer, CFIMRect inner)
        {
            return inner.Left >= outer.Left && inner.Right <= outer.Right && inner.Bottom >= outer.Bottom && inner.Top <= outer.Top;
        }

        /// <summary>
        /// Лежит ли вершина на одном из контуров стен слоя; found - то же значение.
        /// </summary>
        public static bool isVertexInWall(Point vertex, List<TContour> walls, ref bool found)
        {
            found = walls.Exists(wall => isPointOnContour(wall.vertices, vertex.X, vertex.Y));
            return found;
        }

        /// <summary>
        /// Сетка, в чьих глобальных индексах ячеек (glXB) лежит вершина, или null.
        /// </summary>
        public static TFDSMesh GetMeshOfVertex(Point vertex, List<TFDSMesh> meshes)
        {
            return meshes.Find(m => m != null && vertex.X >= m.glXB[0] && vertex.X <= m.glXB[1] && vertex.Y >= m.glXB[2] && vertex.Y <= m.glXB[3]);
        }

        /// <summary>
        /// Все ли элементы sub есть в list.
        /// </summary>
        public static bool isListInAnother<T>(List<T> sub, List<T> list)
        {
            return sub.TrueForAll(list.Contains);
        }

        /// <summary>
        /// Площадь части круга радиуса r с центром (cx, cy), лежащей в прямоугольнике [a1, a2] x [b1, b2].
        /// </summary>
        public static double GetSquare(double a1, double a2, double b1, double b2, double cx, double cy, double r)
        {
            double x1 = Math.Max(a1, cx - r), x2 = Math.Min(a2, cx + r);
            if (r <= 0 || x2 <= x1) return 0;
            const int steps = 2000;
            double dx = (x2 - x1) / steps, square = 0;
            for (int i = 0; i < steps; i++)
            {
                double x = x1 + (i + 0.5) * dx;
                double h = Math.Sqrt(Math.Max(0, r * r - (x - cx) * (x - cx)));
                square += Math.Max(0, Math.Min(b2, cy + h) - Math.Max(b1, cy - h)) * dx;
            }
            return square;
        }
    }
}

using System.Collections.Generic;
using System.Drawing;

namespace BELRORA
{
    /// <summary>
    /// Замкнутый контур на сетке ячеек одного слоя: вершины по порядку обхода.
    /// </summary>
    public class TContour
    {
        public List<Point> vertices = new List<Point>();

        /// <summary>
        /// Контур уже отнесён к помещению.
        /// </summary>
        public bool usedtoroom;

        public TContour()
        {
        }

        /// <summary>
        /// Прямоугольник по индексам ячеек XB (x1, x2, y1, y2, z1, z2), обход против часовой стрелки.
        /// </summary>
        public TContour(int[] XB)
        {
            vertices.Add(new Point(XB[0], XB[2]));
            vertices.Add(new Point(XB[1], XB[2]));
            vertices.Add(new Point(XB[1], XB[3]));
            vertices.Add(new Point(XB[0], XB[3]));
        }

        public void AddFirst(Point p)
        {
            vertices.Insert(0, p);
        }

        /// <summary>
        /// Обход против часовой стрелки: положительная ориентированная площадь.
        /// </summary>
        public bool isCCW()
        {
            long area2 = 0;
            for (int i = 0; i < vertices.Count; i++)
            {
                Point a = vertices[i];
                Point b = vertices[(i + 1) % vertices.Count];
                area2 += (long)a.X * b.Y - (long)b.X * a.Y;
            }
            return area2 > 0;
        }
    }
}

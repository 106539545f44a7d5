/*
 * Declares an FDS mesh block with I, J, K values and bounds on each axis, from which sizes,
 * centers and per-axis element spacing are read.
 */
using System;
using telrara.Objects;

namespace rsk.Objects
{
    public interface IFDSMesh : IFDSObject, IObject, ICloneable // код:MESH (объект:OBST (препятствие), ID (Имя), XB (границы), RGB (цвет), SURF_ID (поверхность)
    {
        
        double I { get; set; }
        double J { get; set; }
        double K { get; set; }

        double XMin { get; set; }
        double XMax { get; set; }

        double YMin { get; set; }
        double YMax { get; set; }

        double ZMin { get; set; }
        double ZMax { get; set; }

        double getMaxSize();
        /// <summary>
        /// The ref parameters let a caller pass one running bounding box through several meshes in
        /// turn.
        /// </summary>
        void updateBorder(ref double x_min, ref double y_min, ref double z_min, ref double x_max, ref double y_max, ref double z_max);

        double getCenterX(double scale);
        double getCenterY(double scale);
        double getCenterZ(double scale);

        // расстояние между отсчетами 
        double getXElementSize();
        double getYElementSize();
        double getZElementSize();

        int MeshIndex { get; set; }
    }
}

/*
 * Merges several IFDSMesh grids into one bounding grid and maps cell indices from one grid onto
 * another. CTruncedMesh copies a mesh's bounds and I, J, K cell counts, and rounds every stored
 * value to six decimal places. CGlobalMesh.Make returns the lone mesh as it is, or builds a new
 * mesh. That mesh covers the bounding box of all meshes, uses one cell size per axis that divides
 * every mesh's cell size, and has its bounds snapped to that size. CMeshTransform computes an
 * integer scale and offset once, in its constructor, and Transform then applies them to each
 * source cell.
 */
namespace rsk.Executors
{
    using System;
    using System.Collections.Generic;

    using telrara.Objects;

    using rsk.Objects;

    /// <summary>
    /// Every setter passes its value through TruncValue, so a stored value such as 0.1234567 is
    /// read back as 0.123457.
    /// </summary>
    internal class CTruncedMesh
    {
        private double _xmin, _xmax;

        private double _ymin, _ymax;

        private double _zmin, _zmax;

        private double _i, _j, _k;

        public double XMin
        {
            get
            {
                return this._xmin;
            }
            set
            {
                this._xmin = TruncValue(value);
            }
        }

        public double XMax
        {
            get
            {
                return this._xmax;
            }
            set
            {
                this._xmax = TruncValue(value);
            }
        }

        public double YMin
        {
            get
            {
                return this._ymin;
            }
            set
            {
                this._ymin = TruncValue(value);
            }
        }

        public double YMax
        {
            get
            {
                return this._ymax;
            }
            set
            {
                this._ymax = TruncValue(value);
            }
        }

        public double ZMin
        {
            get
            {
                return this._zmin;
            }
            set
            {
                this._zmin = TruncValue(value);
            }
        }

        public double ZMax
        {
            get
            {
                return this._zmax;
            }
            set
            {
                this._zmax = TruncValue(value);
            }
        }

        public double I
        {
            get
            {
                return this._i;
            }
            set
            {
                this._i = TruncValue(value);
            }
        }

        public double J
        {
            get
            {
                return this._j;
            }
            set
            {
                this._j = TruncValue(value);
            }
        }

        public double K
        {
            get
            {
                return this._k;
            }
            set
            {
                this._k = TruncValue(value);
            }
        }

        /// <summary>
        /// Only the IFDSMesh constructor sets these; a mesh built with the parameterless
        /// constructor, including one from JoinMeshes, keeps 0 and null.
        /// </summary>
        public int MeshIndex { get; internal set; }

        public object Name { get; internal set; }

        public CTruncedMesh()
        {
        }

        public CTruncedMesh(IFDSMesh mesh)
        {
            this.XMin = mesh.XMin;
            this.XMax = mesh.XMax;
            this.YMin = mesh.YMin;
            this.YMax = mesh.YMax;
            this.ZMin = mesh.ZMin;
            this.ZMax = mesh.ZMax;
            this.I = mesh.I;
            this.J = mesh.J;
            this.K = mesh.K;
            this.MeshIndex = (int)mesh.MeshIndex;
            this.Name = mesh.getName();
        }

        public double CellSizeI()
        {
            return this.TruncValue((this.XMax - this.XMin) / this.I);
        }

        public double CellSizeJ()
        {
            return this.TruncValue((this.YMax - this.YMin) / this.J);
        }

        public double CellSizeK()
        {
            return this.TruncValue((this.ZMax - this.ZMin) / this.K);
        }


        /// <summary>
        /// we using six symbols in visual representation
        /// </summary>
        /// <param name="src">numeric value</param>
        /// <returns>truncated value</returns>
        private double TruncValue(double src)
        {
            // The explicit double-to-decimal conversion throws OverflowException for NaN, infinity
            // or values beyond decimal's range. Math.Round with digits rounds midpoints to even.
            return Math.Round((double)(Decimal)src, 6);
        }


    }



    /// <summary>
    /// Maps a source cell to the block of destination cells it covers, per axis. Example: a source
    /// cell of 0.2 and a destination cell of 0.1 give scale 2; source XMin 1.0 against destination
    /// XMin 0.0 gives offset 10.
    /// </summary>
    internal class CMeshTransform
    {
        private CTruncedMesh _src, _dst;

        private int _offset_x, _offset_y;

        private int _scale_x = 1, _scale_y = 1;

        public CMeshTransform(CTruncedMesh src, CTruncedMesh dst)
        {
            _src = src;
            _dst = dst;
            // The int casts truncate, so a size ratio of 1.5 yields scale 1, and an offset of 9.9
            // cells yields 9.
            _scale_x = (int)(_src.CellSizeI() / _dst.CellSizeI());
            _scale_y = (int)(_src.CellSizeJ() / _dst.CellSizeJ());
            _offset_x = (int)((_src.XMin - _dst.XMin) / (_dst.CellSizeI()));
            _offset_y = (int)((_src.YMin - _dst.YMin) / (_dst.CellSizeJ()));
            // A source finer than the destination gives scale 0, which would make Transform add
            // nothing; clamping to 1 maps each source cell to one destination cell.
            if (_scale_x <= 0) { _scale_x = 1; };
            if (_scale_y <= 0) { _scale_y = 1; };

        }

        /// <summary>
        /// Appends scale_x times scale_y index pairs to xx and yy, with y in the outer loop. Using
        /// scale 2, x offset 10 and y scale 1, offset 0, cell (3, 0) adds 16 and 17 to xx and 0, 0
        /// to yy. z and zz are left untouched.
        /// </summary>
        public bool Transform(int x, int y, int z, List<int> xx, List<int> yy, List<int> zz)
        {
            for (int i = 0; i < _scale_y; ++i)
            {
                for (int j = 0; j < _scale_x; ++j)
                {
                    xx.Add(x * _scale_x + _offset_x + j);
                    yy.Add(y * _scale_y + _offset_y + i);
                }
            }
            return true;
        }
    }

    internal class CGlobalMesh
    {
        /// <summary>
        /// These are assigned only in JoinMeshes, so the SnapTo methods use zero steps until Make
        /// has joined two or more meshes.
        /// </summary>
        private double _dx, _dy, _dz;

        private List<CTruncedMesh> _meshes = new List<CTruncedMesh>();

        public CGlobalMesh(List<IFDSMesh> meshes)
        {
            foreach (var mesh in meshes)
            {
                _meshes.Add(new CTruncedMesh(mesh));
            }
        }

        /// <summary>
        /// The list is kept by reference, so later changes the caller makes to it show up in Make.
        /// A null list makes Make return null.
        /// </summary>
        public CGlobalMesh(List<CTruncedMesh> meshes)
        {
            _meshes = meshes;
        }

        /// <summary>
        /// The single-mesh case returns the same instance, unsnapped. Two or more meshes produce a
        /// new CTruncedMesh.
        /// </summary>
        internal CTruncedMesh Make()
        {
            CTruncedMesh result = null;
            if (_meshes != null && _meshes.Count > 0)
            {
                if (_meshes.Count == 1)
                {
                    result = _meshes[0];
                }
                else
                {
                    result = JoinMeshes();
                }
            }

            return result;
        }

        private CTruncedMesh JoinMeshes()
        {
            // The first mesh seeds both the bounding box and the cell-size lists, so the loop
            // below starts at index 1.
            CTruncedMesh mesh = _meshes[0], retVal = new CTruncedMesh();
            List<double> arr_dx = new List<double>(), arr_dy = new List<double>(), arr_dz = new List<double>();
            arr_dx.Add(mesh.CellSizeI());
            arr_dy.Add(mesh.CellSizeJ());
            arr_dz.Add(mesh.CellSizeK());
            retVal.XMin = mesh.XMin;
            retVal.XMax = mesh.XMax;
            retVal.YMin = mesh.YMin;
            retVal.YMax = mesh.YMax;
            retVal.ZMin = mesh.ZMin;
            retVal.ZMax = mesh.ZMax;
            // join all meshes together
            for (int i = 1; i < _meshes.Count; ++i)
            {
                mesh = _meshes[i];
                if (retVal.XMin > mesh.XMin) retVal.XMin = mesh.XMin;
                if (retVal.XMax < mesh.XMax) retVal.XMax = mesh.XMax;
                if (retVal.YMin > mesh.YMin) retVal.YMin = mesh.YMin;
                if (retVal.YMax < mesh.YMax) retVal.YMax = mesh.YMax;
                if (retVal.ZMin > mesh.ZMin) retVal.ZMin = mesh.ZMin;
                if (retVal.ZMax < mesh.ZMax) retVal.ZMax = mesh.ZMax;
                arr_dx.Add(mesh.CellSizeI());
                arr_dy.Add(mesh.CellSizeJ());
                arr_dz.Add(mesh.CellSizeK());
            }
            // find common cell sizes
            _dx = FindSize(arr_dx);
            _dy = FindSize(arr_dy);
            _dz = FindSize(arr_dz);
            // snap mesh sizes to cells
            retVal.XMin = SnapToX(retVal.XMin);
            retVal.XMax = SnapToX(retVal.XMax);
            retVal.YMin = SnapToY(retVal.YMin);
            retVal.YMax = SnapToY(retVal.YMax);
            retVal.ZMin = SnapToZ(retVal.ZMin);
            retVal.ZMax = SnapToZ(retVal.ZMax);
            // set cells count
            retVal.I = (retVal.XMax - retVal.XMin) / _dx;
            retVal.J = (retVal.YMax - retVal.YMin) / _dy;
            retVal.K = (retVal.ZMax - retVal.ZMin) / _dz;
            return retVal;
        }

        /// <summary>
        /// Returns the largest value of the form smallest/n that divides every size in vals to
        /// within 1e-6.
        /// </summary>
        private double FindSize(List<double> vals)
        {
            // The first pass only finds the minimum. vals needs at least one item, which
            // JoinMeshes always supplies.
            double retVal = vals[0];
            foreach (var i in vals)
            {
                if (retVal > i) retVal = i;
            }
            // adjust global cell size
            int divider = 0;
            bool found = false;
            double smallest = retVal;
            // Each pass divides the smallest size by the next divider, so after n passes the
            // size is the minimum over n. For example, sizes 0.5 and 0.75 start at 0.5.
            // Then 0.75 / 0.5 = 1.5, so that pass fails. On the next pass 0.25 divides both.
            while (!found)
            {
                ++divider;
                retVal = smallest / divider;
                found = true;
                foreach (var i in vals)
                {
                    // Only a quotient farther than 1e-6 from a whole number rejects a size.
                    // The loop then continues to a smaller size.
                    double rem = i / retVal % 1;
                    if (Math.Min(rem, 1 - rem) > Math.Pow(10, -6))
                    {
                        found = false;
                        break;
                    }
                }
            }
            return retVal;
        }

        public double SnapToX(double val)
        {
            return SnapValue(val, _dx);
        }

        public double SnapToY(double val)
        {
            return SnapValue(val, _dy);
        }

        public double SnapToZ(double val)
        {
            return SnapValue(val, _dz);
        }

        /// <summary>
        /// Rounds to the nearest whole number of steps and then scales back: val 1.23 with step 0.5
        /// gives 2.46, which rounds to 2 and yields 1.0.
        /// </summary>
        private double SnapValue(double val, double step)
        {
            return Math.Round(val / step) * step;
        }
    }

}

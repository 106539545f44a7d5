/*
 * Time series of rectangular grids. Each frame is a row-major list of Width x Height cells, stored
 * under its time in _elements; index ranges, borders and element sizes place the grid in space.
 * addFrame builds zero-filled frames through the overridable createElement, which is how
 * subclasses supply their own cell type. getValues maps a point to a cell and reads that cell from
 * every frame, and getFirstFrame gives derived grids their single frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parser.VELBELIA
{
    public class CSlice
    {
        protected string _quantity = String.Empty;
        protected string _shortName = string.Empty;
        protected string _units = string.Empty;
        protected int _width;
        protected int _height;
        protected int _i1;
        protected int _i2;
        protected int _j1;
        protected int _j2;
        protected int _k1;
        protected int _k2;
        protected int _meshIndex = 1;
        protected int _sliceIndex = 1;
        protected string _sliceFileName = string.Empty;
        /// <summary>
        /// Element sizes start at 1, so coordinates map to cells one unit wide until setElementSize
        /// runs.
        /// </summary>
        protected double _xElementSize = 1;
        protected double _yElementSize = 1;
        protected double _zElementSize = 1;
        protected double _xMin;
        protected double _xMax;
        protected double _yMin;
        protected double _yMax;
        protected double _zMin;
        protected double _zMax;
        protected double _zPosition;
        protected float _calculationTime;

        /// <summary>
        /// Frames keyed by time; cell (column, row) sits at index column + row * Width.
        /// </summary>
        Dictionary<float, List<CMeshElement>> _elements = new Dictionary<float, List<CMeshElement>>();

        public void setSize(int width, int height)
        {
            _width = width;
            _height = height;
        }
        public void setBorder(double xmin, double xmax, double ymin, double ymax, double zmin, double zmax)
        {
            _xMin = xmin;
            _xMax = xmax;
            _yMin = ymin;
            _yMax = ymax;
            _zMin = zmin;
            _zMax = zmax;
        }
        protected virtual CMeshElement createElement()
        {
            return new CMeshElement();
        }

        /// <summary>
        /// Copies cell values into new lists, so edits to the result don't reach the cells.
        /// </summary>
        public Dictionary<float, List<float>> getElementsValues()
        {
            var dict = new Dictionary<float, List<float>>();
            foreach (var pair in _elements)
            {
                var list = new List<float>();
                foreach (var m in pair.Value)
                {
                    list.Add(m.Value);
                }
                dict.Add(pair.Key, list);
            }
            return dict;
        }
        /// <summary>
        /// Returns the live dictionary; changes through it change this slice.
        /// </summary>
        public Dictionary<float, List<CMeshElement>> getElements()
        {
            return _elements;
        }
        /// <summary>
        /// A repeated time replaces the earlier frame instead of throwing.
        /// </summary>
        public void addValues(float time, List<CMeshElement> meshElements)
        {
            if (_elements.ContainsKey(time))
            {
                _elements[time] = meshElements;
            }
            else
            {
                _elements.Add(time, meshElements);
            }
        }
        public void addFrame(float time)
        {
            // Example: width 3 and height 2 give six cells, each with Value 0 rather than the NaN
            // a new cell starts with.
            int elementsCount = _width * _height;
            List<CMeshElement> meshElements = new List<CMeshElement>(elementsCount);
            for (int i = 0; i < elementsCount; i++)
            {
                var elem = createElement();
                elem.Value = 0;
                meshElements.Add(elem);
            }
            addValues(time, meshElements);
        }
        /// <summary>
        /// Returns the first frame the dictionary enumerates, or null when there are none.
        /// </summary>
        public List<CMeshElement> getFirstFrame()
        {
            if (_elements.Count == 0) return null;
            return _elements.First().Value;
        }
        public string getAxisName()
        {
            if (_k2 - _k1 == 0)
                return "PBZ";

            else if (_i2 - _i1 == 0)
                return "PBX";

            return "PBY";
        }
        public void setElementSize(double xElementSize, double yElementSize, double zElementSize)
        {
            _xElementSize = xElementSize;
            _yElementSize = yElementSize;
            _zElementSize = zElementSize;
        }

        /// <summary>
        /// Adds each frame's value at the cell containing (x, y, z) to values, keyed by frame time;
        /// points outside the grid add nothing. values.Add throws if the dictionary already holds
        /// one of the frame times.
        /// </summary>
        public void getValues(double x, double y, double z, Dictionary<float, float> values)
        {
            int i = 0;
            if (Math.Abs(_xElementSize) > Double.Epsilon)
            {
                i = (int)((x - XMin) / _xElementSize);
            }
            int j = 0;
            if (Math.Abs(_yElementSize) > Double.Epsilon)
            {
                j = (int)((y - YMin) / _yElementSize);
            }
            int k = 0;
            if (Math.Abs(_zElementSize) > Double.Epsilon)
            {
                k = (int)((z - ZMin) / _zElementSize);
            }
            if (i < 0 || i >= _width) return;
            if (j < 0 || j >= _height) return;
            // k is bounded by _height because it may stand in for the row.
            if (k < 0 || k >= _height) return;
            
            // A nonzero k replaces j as the row, for vertical slices.
            int index = i + (k != 0 ? k : j) * _width;
            // Example: width 10 with i=3, j=0, k=2 reads cell 23 of every frame.
            foreach (var pair in _elements)
            {
                var time = pair.Key;
                var value = pair.Value[index].Value;
                values.Add(time, value);
            }
        }

        public string Quantity { get => _quantity; set => _quantity = value; }
        public string ShortName { get => _shortName; set => _shortName = value; }
        public string Units { get => _units; set => _units = value; }
        public int I1 { get => _i1; set => _i1 = value; }
        public int I2 { get => _i2; set => _i2 = value; }
        public int J1 { get => _j1; set => _j1 = value; }
        public int J2 { get => _j2; set => _j2 = value; }
        public int K1 { get => _k1; set => _k1 = value; }
        public int K2 { get => _k2; set => _k2 = value; }
        public int Width { get => _width; set => _width = value; }
        public int Height { get => _height; set => _height = value; }
        public double XMin { get => _xMin; set => _xMin = value; }
        public double XMax { get => _xMax; set => _xMax = value; }
        public double YMin { get => _yMin; set => _yMin = value; }
        public double YMax { get => _yMax; set => _yMax = value; }
        public double ZMin { get => _zMin; set => _zMin = value; }
        public double ZMax { get => _zMax; set => _zMax = value; }
        public int MeshIndex { get => _meshIndex; set => _meshIndex = value; }
        public int SliceIndex { get => _sliceIndex; set => _sliceIndex = value; }
        public string SliceFileName { get => _sliceFileName; set => _sliceFileName = value; }
        public double XElementSize { get => _xElementSize; set => _xElementSize = value; }
        public double YElementSize { get => _yElementSize; set => _yElementSize = value; }
        public double ZElementSize { get => _zElementSize; set => _zElementSize = value; }
        public double ZPosition { get => _zPosition; set => _zPosition = value; }
        /// <summary>
        /// Starts at 0, not NaN.
        /// </summary>
        public float CalculationTime { get => _calculationTime; set => _calculationTime = value; }
    }
}

/*
 * Stores per-time float series for one door, such as width, boundary, flow components, Q,
 * remaining and exited counts. A value at position i of any series belongs to Time[i], so each
 * series must be appended in the same order as Time. getData reads all series at one time, and
 * PrepareMemory can pre-size the lists before a bulk load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Parser.PF.Interfaces;
using telrara;

namespace Parser.PF.Objects
{
    public class CPFDoor: CPFObject
    {
        #region Variables

        public int ID { get; set; } = -1;
        public string Floor { get; set; } = string.Empty;
        public bool IsVirtual { get; set; }

        private List<float> _width = new List<float>();
        private List<float> _total_boundary = new List<float>();
        private List<float> _pmXY = new List<float>();
        private List<float> _pX = new List<float>();
        private List<float> _mX = new List<float>();
        private List<float> _pY = new List<float>();
        private List<float> _mY = new List<float>();
        private List<float> _Q = new List<float>();
        private List<float> _remaining = new List<float>();
        private List<float> _exited = new List<float>();
        private List<float> _Passd = new List<float>();

        #endregion

        #region Конструкторы

        /// <summary>
        /// Both constructors create an empty Time list, so getData and PrepareMemory work before
        /// any data is loaded.
        /// </summary>
        public CPFDoor()
        {
            Time = new List<float>();
        }
        public CPFDoor(string name)
        {
            Time = new List<float>();
            Name = CStringGlobalStorage.GetString(name);
        }

        #endregion

        /// <summary>
        /// Sets every output to NaN, then copies each series' value at the matched time's position.
        /// An unknown time leaves all outputs NaN, and a series too short for the position leaves
        /// only that output NaN. Example: with Time = [0, 0.5, 1] and time 0.5, p is 1 and width
        /// comes from _width[1]; if _Q holds one value, Q stays NaN.
        /// </summary>
        public void getData(double time, ref double width, ref double total_boundary, ref double pmXY, ref double pX, ref double mX, ref double pY, ref double mY, ref double Q, ref double remaining, ref double exited)
        {
            // The match is exact and finds the first equal entry, so the time must equal a stored
            // value once narrowed to float.
            int p = Time.IndexOf((float)time);

            width = total_boundary = pmXY = pX = mX = pY = mY = Q = remaining = exited = double.NaN;

            if (p >= 0)
            {
                if (_width.Count > p)
                    width = _width[p];
                if (_total_boundary.Count > p)
                    total_boundary = _total_boundary[p];
                if (_pmXY.Count > p)
                    pmXY = _pmXY[p];
                if (_pX.Count > p)
                    pX = _pX[p];
                if (_mX.Count > p)
                    mX = _mX[p];
                if (_pY.Count > p)
                    pY = _pY[p];
                if (_mY.Count > p)
                    mY = _mY[p];
                if (_Q.Count > p)
                    Q = _Q[p];
                if (_remaining.Count > p)
                    remaining = _remaining[p];
                if (_exited.Count > p)
                    exited = _exited[p];
            }
        }

        /// <summary>
        /// Each add method appends only to its own list; nothing keeps the lists the same length.
        /// </summary>
        public void addWidth(float width)
        {
            _width.Add(width);
        }
        public void addTotalBoundary(float width)
        {
            _total_boundary.Add(width);
        }
        public void addPMXY(float pmxy)
        {
            _pmXY.Add(pmxy);
        }
        public void addPX(float width)
        {
            _pX.Add(width);
        }
        public void addMX(float width)
        {
            _mX.Add(width);
        }
        public void addPY(float width)
        {
            _pY.Add(width);
        }
        public void addMY(float width)
        {
            _mY.Add(width);
        }
        public void addQ(float width)
        {
            _Q.Add(width);
        }
        public void addRemaining(float remaining)
        {
            _remaining.Add(remaining);
        }
        public void addExited(float exited)
        {
            _exited.Add(exited);
        }
        /// <summary>
        /// Sets the capacity of Time and the series lists in the chain to count, or to Time.Count
        /// when count is negative (the default is -1). List&lt;T&gt;.Capacity throws
        /// ArgumentOutOfRangeException when set below a list's current Count.
        /// </summary>
        public void PrepareMemory(int count = -1)
        {
            int cnt = count >= 0 ? count : Time.Count;

            Time.Capacity = _width.Capacity = _total_boundary.Capacity = _pmXY.Capacity = _pX.Capacity = _mX.Capacity = _pY.Capacity = _mY.Capacity = _Q.Capacity = _Passd.Capacity = cnt;

        }

        public string Name { get; set; }
        public List<float> Time { get; set; }
    }
}

/*
 * Builds a single-frame risk grid with another slice's size and index range, then accumulates
 * per-cell statistics in its CRiskMeshElement cells. These are the earliest threshold-crossing
 * time from a time-series slice, plus evacuation times and people counts from reported positions.
 * A setXAsValue method then copies one statistic into each cell's Value so the min/max and
 * peak-point scans can read it. Every method works on getFirstFrame, so a frame must exist first:
 * the default constructor creates none, and resize or the copying constructor has to run before
 * any update.
 */
using System;
using System.Linq;

namespace Parser.VELBELIA
{
    public class CRiskSlice : CSlice
    {
        private double _evacuationPossibility = double.NaN;

        /// <summary>
        /// Sets the display names only; the copying constructor does not chain here, so slices
        /// built from another slice keep empty names.
        /// </summary>
        public CRiskSlice()
        {
            _quantity = "FireRisk";
            _shortName = "FireRisk";
            _units = "";
        }

        /// <summary>
        /// Copies only the size and I/J/K ranges, while borders, element sizes and ZPosition keep
        /// their defaults and must be set separately. A null slice leaves the object with no frame.
        /// </summary>
        public CRiskSlice(CSlice slice)
        {
            if (slice == null) return;
            this.setSize(slice.Width, slice.Height);
            this.I1 = slice.I1; this.I2 = slice.I2;
            this.J1 = slice.J1; this.J2 = slice.J2;
            this.K1 = slice.K1; this.K2 = slice.K2;
            this.addFrame(0);
        }

        /// <summary>
        /// Repeats the constructor's copy; addFrame(0) replaces the time-0 frame with fresh zeroed
        /// cells, discarding the statistics gathered so far.
        /// </summary>
        public void resize(CSlice slice)
        {
            if (slice == null) return;
            this.setSize(slice.Width, slice.Height);
            this.I1 = slice.I1; this.I2 = slice.I2;
            this.J1 = slice.J1; this.J2 = slice.J2;
            this.K1 = slice.K1; this.K2 = slice.K2;
            this.addFrame(0);
        }

        public double EvacuationPossibility { get => _evacuationPossibility; set => _evacuationPossibility = value; }

        /// <summary>
        /// Widens the caller's running range over non-NaN cells, so calls across several slices
        /// give a global range; a NaN argument means no value yet. Example: min=NaN, max=NaN and
        /// cells [2, NaN, 5] give min 2 and max 5.
        /// </summary>
        public void updateMinMaxValues(ref double minValue, ref double maxValue)
        {
            var meshElements = getFirstFrame();
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i];
                if (Double.IsNaN(meshElement.Value)) continue;
                if (Double.IsNaN(minValue) || minValue > meshElement.Value)
                {
                    minValue = meshElement.Value;
                }
                if (Double.IsNaN(maxValue) || maxValue < meshElement.Value)
                {
                    maxValue = meshElement.Value;
                }

            }
        }
        /// <summary>
        /// Returns NaN when the frame has no cells or all of them are NaN.
        /// </summary>
        public double getMaxValue()
        {
            var meshElements = getFirstFrame();
            double retval = double.NaN;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i];
                if (Double.IsNaN(meshElement.Value)) continue;
                if (Double.IsNaN(retval) || retval < meshElement.Value)
                {
                    retval = meshElement.Value;
                }
            }
            return retval;
        }
        public double getMinValue()
        {
            var meshElements = getFirstFrame();
            double retval = double.NaN;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i];
                if (Double.IsNaN(meshElement.Value)) continue;
                if (Double.IsNaN(retval) || retval > meshElement.Value)
                {
                    retval = meshElement.Value;
                }
            }
            return retval;
        }

        /// <summary>
        /// Moves point to any cell whose Value strictly exceeds point.Value. Passing one point
        /// through several slices leaves it at the overall peak, and ties keep the earlier cell.
        /// </summary>
        public void updateMaxRiskPoint(CSlicePoint point)
        {
            var meshElements = getFirstFrame();
            double value = point.Value;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i];
                if (Double.IsNaN(meshElement.Value)) continue;
                if (Double.IsNaN(value) || value < meshElement.Value)
                {
                    value = meshElement.Value;
                    // Row-major index to column and row, then to coordinates: with width 4, i=6
                    // gives x=2 and y=1, and with XMin 0 and element size 0.5, X=1.0. Z is the
                    // slice's fixed ZPosition.
                    int x = i % (_width);
                    int y = i / (_width);
                    point.X = XMin + x * _xElementSize;
                    point.Y = YMin + y * _yElementSize;
                    point.Z = _zPosition;
                    point.Value = value;
                }
            }
        }
        /// <summary>
        /// Same search as updateMaxRiskPoint, but on EvacuationPossibility and keeping the
        /// smallest; the cast relies on the cells that createElement supplies to addFrame.
        /// </summary>
        public void updateMinPossibilityPoint(CSlicePoint point)
        {
            var meshElements = getFirstFrame();
            double value = point.Value;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = (meshElements[i] as CRiskMeshElement);
                double valye = meshElement.EvacuationPossibility;
                if (Double.IsNaN(valye)) continue;
                if (Double.IsNaN(value) || value > valye)
                {
                    value = valye;
                    int x = i % (_width);
                    int y = i / (_width);
                    point.X = XMin + x * _xElementSize;
                    point.Y = YMin + y * _yElementSize;
                    point.Z = _zPosition;
                    point.Value = value;
                }
            }
        }

        /// <summary>
        /// Makes addFrame fill frames with CRiskMeshElement so the casts in the update and setter
        /// methods return cells.
        /// </summary>
        protected override CMeshElement createElement()
        {
            return new CRiskMeshElement();
        }

        /// <summary>
        /// Keeps, per cell, the earliest frame time at which the slice's value falls below
        /// minCriticalValue or rises above maxCriticalValue; a NaN threshold is not checked. Cells
        /// are matched by list position, so the slice's layout must match this grid. Example:
        /// maxCriticalValue 60 with readings 50, 70, 80 at times 10, 20, 30 gives BlockTime 20.
        /// </summary>
        public void updateBlockTime(CSlice slice, double maxCriticalValue, double minCriticalValue = double.NaN)
        {
            if (slice == null) return;
            var values = slice.getElements();
            // Max throws on a slice with no frames. CalculationTime only grows here, and it later
            // serves as the block time of cells that never cross.
            var maxTime = values.Keys.Max();
            if (Single.IsNaN(CalculationTime) || CalculationTime < maxTime)
            {
                CalculationTime = maxTime;
            }
            var meshelements = getFirstFrame();
            foreach(var pair in values)
            {
                var time = pair.Key;
                var elements = pair.Value;
                for(int i = 0; i < elements.Count; i++)
                {
                    var valueElem = elements[i].Value;
                    float blockTime = float.NaN;
                    if(!Double.IsNaN(minCriticalValue) && valueElem < minCriticalValue)
                    {
                        blockTime = time;
                    }
                    else if(!Double.IsNaN(maxCriticalValue) && valueElem > maxCriticalValue)
                    {
                        blockTime = time;
                    }
                    else
                    {
                        continue;
                    }
                    if (i < meshelements.Count)
                    {
                        var riskElem = meshelements[i] as CRiskMeshElement;
                        // Frames are visited in dictionary order, not necessarily by time, so the
                        // earliest time is kept by comparison.
                        if(Double.IsNaN(riskElem.BlockTime) || riskElem.BlockTime > blockTime)
                        {
                            riskElem.BlockTime = blockTime;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Updates the cell under a reported position. Returns false once a moving person's
        /// currentTime reaches 80% of the cell's block time; positions off the grid or outside the
        /// height band return true and change nothing.
        /// </summary>
        public bool updateEvacuationTime(double startEvacuationTime, double currentTime, double x, double y, double z, int peopleID, bool isPeopleLive, bool isPeopleMoving)
        {
            bool retval = true;
            int i = 0;
            if (Math.Abs(_xElementSize) > Double.Epsilon)
            {
                // The cast truncates toward zero, so a point less than one cell below XMin still
                // maps to column 0; a zero element size maps every point to column 0.
                i = (int)((x - XMin) / _xElementSize);
            }
            int j = 0;
            if (Math.Abs(_yElementSize) > Double.Epsilon)
            {
                j = (int)((y - YMin) / _yElementSize);
            }

            if (i < 0 || i >= _width) return retval;
            if (j < 0 || j >= _height) return retval;
            // Only positions 1.5 to 1.8 below ZMin + K2 * zElementSize count. With that height at
            // 2.0, z=0.3 (gap 1.7) passes and z=0 (gap 2.0) is ignored.
            var deviceHeight = ZMin + _k2 * _zElementSize;
            if (deviceHeight - z > 1.8 || deviceHeight - z < 1.5) return retval;
            {
                var meshElements = getFirstFrame();
                int index = i + j * _width;
                if (meshElements != null && meshElements.Count > index)
                {
                    var meshElement = meshElements[index] as CRiskMeshElement;
                    if (Double.IsNaN(meshElement.EvacuationTime) || meshElement.EvacuationTime < currentTime)
                    {
                        meshElement.EvacuationTime = currentTime;
                    }
                    if (!Double.IsNaN(startEvacuationTime))
                    {
                        // StartEvacuationTime and FirstPeopleTime are set together, from the
                        // report with the earliest currentTime.
                        if (Double.IsNaN(meshElement.StartEvacuationTime) || meshElement.FirstPeopleTime > currentTime)
                        {
                            meshElement.FirstPeopleTime = currentTime;
                            meshElement.StartEvacuationTime = startEvacuationTime;
                        }
                    }

                    if(isPeopleMoving)
                    {
                        double blockTime = meshElement.BlockTime;
                        if (Double.IsNaN(blockTime))
                        {
                            // An uncrossed cell uses the whole calculation time; with blockTime
                            // 100 the critical time is 80, so a report at 85 returns false.
                            blockTime = CalculationTime;
                        }
                        double criticalTime = blockTime * 0.8;
                        if (currentTime >= criticalTime)
                        {
                            retval = false;
                        }

                        if (isPeopleLive)
                        {
                            // Only the last ID is remembered, so consecutive reports from one
                            // person count once, but a person returning after someone else counts
                            // again.
                            if (peopleID != meshElement.LastPeopleID)
                            {
                                meshElement.LastPeopleID = peopleID;
                                ++meshElement.TotalPeopleCount;
                            }
                            if (!retval)
                            {
                                ++meshElement.NonEvacuatedPeopleCount;
                            }
                        }
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Counts each reported position per cell, using the same mapping and height band as
        /// updateEvacuationTime; people not alive also add to the non-evacuated count.
        /// </summary>
        public void updatePeopleDestination(double x, double y, double z,  bool isPeopleLive)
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
            if (i < 0 || i >= _width) return;
            if (j < 0 || j >= _height) return;
            var deviceHeight = ZMin + _k2 * _zElementSize;
            if (deviceHeight - z > 1.8 || deviceHeight - z < 1.5) return;

            {
                var meshElements = getFirstFrame();
                int index = i + j * _width;
                if (meshElements != null && meshElements.Count > index)
                {
                    var meshElement = meshElements[index] as CRiskMeshElement;
                    ++meshElement.InitialPeopleCount;
                    if(!isPeopleLive)
                    {
                        ++meshElement.NonEvacuatedInitialPeopleCount;
                    }
                }
            }
        }

        /// <summary>
        /// Copies EvacuationPossibility into Value, narrowed to float.
        /// </summary>
        public void setPossibilityAsValue()
        {
            var meshElements = getFirstFrame();
            if (meshElements == null) return;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i] as CRiskMeshElement;
                meshElement.Value = (float)meshElement.EvacuationPossibility;
            }
        } 
        /// <summary>
        /// Copies NonEvacuatedInitialPeopleCount, not NonEvacuatedPeopleCount.
        /// </summary>
        public void setNonEvacuatedPeopleAsValue()
        {
            var meshElements = getFirstFrame();
            if (meshElements == null) return;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i] as CRiskMeshElement;
                meshElement.Value = meshElement.NonEvacuatedInitialPeopleCount;
            }
        }
        public void setInitialPeopleAsValue()
        {
            var meshElements = getFirstFrame();
            if (meshElements == null) return;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i] as CRiskMeshElement;
                meshElement.Value = meshElement.InitialPeopleCount;
            }
        }
        /// <summary>
        /// Cells never blocked get NaN, which the min/max scans skip.
        /// </summary>
        public void setBlockTimeAsValue()
        {
            var meshElements = getFirstFrame();
            if (meshElements == null) return;
            for (int i = 0; i < meshElements.Count; i++)
            {
                var meshElement = meshElements[i] as CRiskMeshElement;
                meshElement.Value = (float)meshElement.BlockTime;
            }
        }
    }
}

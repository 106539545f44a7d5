/*
 * Grid cell types for slices. CMeshElement carries one float Value, NaN until set, though
 * CSlice.addFrame sets it to 0. CRiskMeshElement adds per-cell evacuation statistics that
 * CRiskSlice accumulates and later copies into Value for scanning. NaN in a time field means
 * nothing has been recorded yet, and the counters start at zero.
 */
namespace Parser.VELBELIA
{
    public class CMeshElement
    {
        protected float _value = float.NaN;
        
        public CMeshElement()
        {
            
        }

        public float Value { get => _value; set => _value = value; }
    }

    public class CRiskMeshElement : CMeshElement
    {
        private double _startEvacuationTime = double.NaN;
        private double _firstPeopleTime = double.NaN;
        private double _evacuationTime = double.NaN;
        /// <summary>
        /// Earliest frame time at which the cell crossed a critical threshold; NaN while it never
        /// has.
        /// </summary>
        private double _blockTime = double.NaN;
        private double _evacuationPossibility = double.NaN;
        private int _totalPeopleCount = 0;
        private int _nonEvacuatedPeopleCount = 0;
        /// <summary>
        /// Starts at -1 so that the first person ID reported for the cell differs from it and is
        /// counted.
        /// </summary>
        private int _lastPeopleID = -1;
        private int _initialPeopleCount = 0;
        private int _nonEvacuatedInitialPeopleCount = 0;

        public double FirstPeopleTime { get => _firstPeopleTime; set => _firstPeopleTime = value; }
        public double EvacuationTime { get => _evacuationTime; set => _evacuationTime = value; }
        public double StartEvacuationTime { get => _startEvacuationTime; set => _startEvacuationTime = value; }
        public double BlockTime { get => _blockTime; set => _blockTime = value; }
        public double EvacuationPossibility { get => _evacuationPossibility; set => _evacuationPossibility = value; }
        public int TotalPeopleCount { get => _totalPeopleCount; set => _totalPeopleCount = value; }
        public int NonEvacuatedPeopleCount { get => _nonEvacuatedPeopleCount; set => _nonEvacuatedPeopleCount = value; }
        public int LastPeopleID { get => _lastPeopleID; set => _lastPeopleID = value; }
        public int InitialPeopleCount { get => _initialPeopleCount; set => _initialPeopleCount = value; }
        public int NonEvacuatedInitialPeopleCount { get => _nonEvacuatedInitialPeopleCount; set => _nonEvacuatedInitialPeopleCount = value; }
    }
}

/*
 * Holds a snapshot of one calculation point as strings, read once in the constructor.
 * CPointDataGridView binds its columns by these property names, so renaming a property breaks that
 * binding.
 */
using rsk.Objects;
using telrara.Objects;

namespace rsk.Views
{
    public class PointDataRow
    {
        private string _name = string.Empty;
        private string _Tne = "---";
        private string _Te = "---";
        private string _Tbl = "---";
        private string _Tbl08 = "---";
        private string _Tsk = "---";
        private string _Pe = "---";
        private string _Ni = "---";
        private string _Nineev = "---";

        /// <summary>
        /// The point must not be null. The constructor assigns every field, so the "---"
        /// initializers are always replaced by the point's own strings.
        /// </summary>
        public PointDataRow(ICalculationPoint point)
        {
            _name = point.getName();

            _Tne = point.getStartEvacuationString();
            _Te = point.getEvacuationTimeString();
            _Tbl = point.getTblString();
            _Tbl08 = point.get08TblString();
            _Tsk = point.getWaitTimeString();
            _Pe = point.getEvacuationPossibiltyString();

            // The counts are formatted with default ToString, using the current culture.
            _Ni = point.TotalPeopleCount.ToString();
            _Nineev = point.NonEvacuatedPeopleCount.ToString();
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Tne
        {
            get { return _Tne; }
            set { _Tne = value; }
        }
        public string Te
        {
            get { return _Te; }
            set { _Te = value; }
        }

        public string Tbl
        {
            get { return _Tbl; }
            set { _Tbl = value; }
        }

        public string Tbl08
        {
            get { return _Tbl08; }
            set { _Tbl08 = value; }
        }

        public string Tsk
        {
            get { return _Tsk; }
            set { _Tsk = value; }
        }
        
        public string Pe
        {
            get {return _Pe;}
            set {_Pe = value;}
        }

        /// <summary>
        /// Setters only change this row; they never write back to the point.
        /// </summary>
        public string Ni
        {
            get { return _Ni; }
            set { _Ni = value; }
        }

        public string Nineev
        {
            get { return _Nineev; }
            set { _Nineev = value; }
        }
    }
}

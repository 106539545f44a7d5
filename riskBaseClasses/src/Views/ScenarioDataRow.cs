/*
 * Captures one scenario's values for a grid row. The coefficients are kept as doubles, while Pe,
 * Psp and Q are text with "---" placeholders and Q_double keeps the numeric risk. The scenario
 * constructor fills every field. The composite-variant constructor fills only Name, Q and
 * Q_double, leaving the doubles at 0 and Pe and Psp as "---". IsGray can be set only within the
 * assembly.
 */
using telrara.Objects;
using rsk.Objects;

namespace rsk.Views
{
    internal class ScenarioDataRow
    {
        private double _Qp;
        private double _Kap;
        private double _Ppr;
        private double _Kobn;
        private double _Ksoue;
        private double _Kpdz;
        private double _Kpz;
        private double _Kfps;
        private double _Kf;
        private double _Kev;


        private string _name = string.Empty;
        private string _Pe = "---";
        private string _Psp = "---";
        private string _Q = "---";

        private double _Q_double = double.NaN;

        public ScenarioDataRow(IScenario scenario)
        {
            _name = scenario.getName();

            _Qp = scenario.Qp.Value;

            _Ppr = scenario.Ppr;

            _Kap = scenario.getKap();

            _Pe = scenario.getEvacuationPossibilityString();
            _Kobn = scenario.getKobn();
            _Ksoue = scenario.getKsoue();
            _Kpdz = scenario.getKpdz();
            // Kpz = 1 − (1 − Kobn·Ksoue)(1 − Kobn·Kpdz). For Kobn 0.9 and Ksoue = Kpdz = 0.8, this
            // is 1 − 0.28×0.28 = 0.9216. It is computed once, so later changes to Kobn, Ksoue or
            // Kpdz through their setters do not update Kpz.
            _Kpz = 1 - (1 - _Kobn * _Ksoue) * (1 - _Kobn * _Kpdz);
            _Kfps = scenario.getKfps();
            _Kf = scenario.getKf();
            _Kev = scenario.getKev();

            // A NaN Psp shows as "---"; any other value uses default double formatting.
            if (double.IsNaN(scenario.Psp))
            {
                _Psp = "---";
            }
            else
            {
                _Psp = scenario.Psp.ToString();
            }

            _Q = scenario.getIndividualRiskString();

            // The numeric risk is kept beside its text form for code that needs the number rather
            // than the display string.
            _Q_double = scenario.IndividualRisk;
        }

        /// <summary>
        /// Only the name and risk are known for a variant, so its row shows placeholders or zeros
        /// in every other column.
        /// </summary>
        public ScenarioDataRow(IFireDoorsCompositeScenario variant)
        {
            _name = variant.getName();

            _Q = variant.getIndividualRiskString();

            _Q_double = variant.Q;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public double Qp
        {
            get { return _Qp; }
            set { _Qp = value; }
        }

        public double Ppr
        {
            get { return _Ppr; }
            set { _Ppr = value; }
        }

        public double Kap
        {
            get { return _Kap; }
            set { _Kap = value; }
        }

        public string Pe
        {
            get { return _Pe; }
            set { _Pe = value; }
        }

        public double Kobn
        {
            get { return _Kobn; }
            set { _Kobn = value; }
        }

        public double Ksoue
        {
            get { return _Ksoue; }
            set { _Ksoue = value; }
        }

        public double Kpdz
        {
            get { return _Kpdz; }
            set { _Kpdz = value; }
        }

        public double Kpz
        {
            get { return _Kpz; }
            set { _Kpz = value; }
        }

        public double Kfps
        {
            get { return _Kfps; }
            set { _Kfps = value; }
        }

        public double Kf
        {
            get { return _Kf; }
            set { _Kf = value; }
        }

        public double Kev
        {
            get { return _Kev; }
            set { _Kev = value; }
        }

        public string Psp
        {
            get { return _Psp; }
            set { _Psp = value; }
        }

        public string Q
        {
            get { return _Q; }
            set { _Q = value; }
        }

        public double Q_double
        {
            get { return _Q_double; }
            set { _Q_double = value; }
        }

        public bool IsGray { get; internal set;}
    }
}

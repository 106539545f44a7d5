/*
 * Pairs a scenario with one of its rooms for a grid row, keeping both references and copying their
 * display strings at construction. The name comes from the scenario. Qj comes from the scenario
 * unless a room is given, in which case the room's Qj string replaces it. All other texts come
 * from the room and stay null without one.
 */
using telrara.Common;
using telrara.Objects;
using telrara.Utils;
using rsk.Objects;

namespace rsk.Views
{
    internal class ScenarioRoomDataRow
    {
        /// <summary>
        /// Replacing Scenario or Room later does not refresh the copied strings.
        /// </summary>
        private IScenario _scenario;
        private IScenarioRoom _room;

        private string _Qj;
        private string _Lnj;
        private string _Peij;
        private string _Dnj;
        private string _Enj;
        private string _Snj;

        private string _Pn;

        private string _name = string.Empty;

        public ScenarioRoomDataRow(IScenario scenario, IScenarioRoom room)
        {
            _scenario = scenario;
            _room = room;

            if (scenario != null)
            {
                _name = scenario.getName();

                // This value survives only when room is null, because the room branch below
                // overwrites _Qj.
                _Qj = scenario.Qj.ToString();
            }

            // Each room getter fills one column's text, so a null room leaves those columns blank.
            if (room != null)
            {
                _Qj = room.getQjString();

                _Lnj = room.getLnjString();
                _Enj = room.getEvacuationPossibilityPathString();
                _Snj = room.getEvacuationPossibilityDoorsString();
                _Peij = room.getEvacuationPossibilityString();
                _Dnj = room.getDevicesWorkPosiibilityString();

                _Pn = room.getPnString();
            }
        }

        public IScenario Scenario
        {
            get { return _scenario; }
            set { _scenario = value; }
        }

        public IScenarioRoom Room
        {
            get { return _room; }
            set { _room = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Qj
        {
            get { return _Qj; }
            set { _Qj = value; }
        }

        public string Lnj
        {
            get { return _Lnj; }
            set { _Lnj = value; }
        }

        public string Peij
        {
            get { return _Peij; }
            set { _Peij = value; }
        }

        public string Dnj
        {
            get { return _Dnj; }
            set { _Dnj = value; }
        }

        public string Enj
        {
            get { return _Enj; }
            set { _Enj = value; }
        }

        public string Snj
        {
            get { return _Snj; }
            set { _Snj = value; }
        }

        public string Pn
        {
            get { return _Pn; }
            set { _Pn = value; }
        }
    }
}

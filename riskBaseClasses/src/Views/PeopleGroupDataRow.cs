/*
 * Wraps a people group as a grid row holding its name and its Rm as text, with "---" when Rm is
 * NaN. A null group leaves the name empty and Rm null but is still stored in PeopleGroup. The qnms
 * dictionary starts empty and nothing in this file fills it.
 */
using telrara.Common;
using telrara.Objects;
using telrara.Utils;
using rsk.Objects;
using System.Collections.Generic;

namespace rsk.Views
{
    internal class PeopleGroupDataRow
    {
        private string _Rm;

        public IPeopleGroup PeopleGroup { get; set; }

        public Dictionary<string, RoomPeopleDistributionModelView> qnms { get; set; } =
          new Dictionary<string, RoomPeopleDistributionModelView>();

        private string _name = string.Empty;

        public PeopleGroupDataRow(IPeopleGroup peopleGroup)
        {
            if (peopleGroup != null)
            {
                _name = peopleGroup.getName();

                double Rm = peopleGroup.Rm;

                if (double.IsNaN(Rm))
                {
                    _Rm = "---";
                }
                else
                {
                    // Non-NaN Rm values are formatted by the ProbabilityDoubleToStringGeneral
                    // extension.
                    _Rm = Rm.ProbabilityDoubleToStringGeneral();
                }
            }

            PeopleGroup = peopleGroup;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Rm
        {
            get { return _Rm; }
            set { _Rm = value; }
        }
    }
}

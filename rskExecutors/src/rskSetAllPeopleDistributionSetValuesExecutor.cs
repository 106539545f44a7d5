/*
 * Copies four numbers from the query (the HoursInDay, DaysInYear and HoursInYear values and qnm)
 * onto every room people distribution in the model. It then refreshes the property view when the
 * object under the model cursor is one of those distributions.
 */
using telrara.Info;
using System;
using telrara.Executors;
using rsk.Objects;
using telrara.Objects;
using telrara.Buses;

namespace rsk.Executors
{
    public class rskSetAllPeopleDistributionSetValuesExecutor : CExecutor
    {

        public override void initialize()
        {
            base.initialize();
            // Registering this code is what routes the set-all people distribution query to this
            // executor's execute method.
            this.addOperationCode(OperationCodes.SetAllPeopleDistributionSetValuesQuery);

        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            var pplDistributions = this._model.getObjectsCast<IRoomPeopleDistribution>();

            var qNm = query.getParameter<double>("qnm");
            var hoursInDay = query.getParameter<double>("HoursInDay");
            var daysInYear = query.getParameter<double>("DaysInYear");
            var hoursInYear = query.getParameter<double>("HoursInYear");

            foreach (var distribution in pplDistributions)
            {
                distribution.setPropertyValue("HoursInDay", hoursInDay);
                distribution.setPropertyValue("DaysInYear", daysInYear);
                distribution.setPropertyValue("HoursInYear", hoursInYear);
                // qnm is written last, after the three time values, and only its change event is
                // raised. A handler on it therefore reads hours and days that are already updated.
                distribution.setPropertyValue("qnm", qNm);

                distribution.getProperty("qnm").onValueChanged();
            }

            // The as cast gives null when the cursor holds some other kind of object, so no
            // refresh message is sent in that case.
            var distr = this._model.Cursor.Object as IRoomPeopleDistribution;

            if (distr != null)
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_PROPERTY_VIEW, distr);
        }
    }
}

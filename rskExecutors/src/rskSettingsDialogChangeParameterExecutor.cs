/*
 * Handles two settings-dialog queries, dispatching on the query's operation code. One writes a
 * chart name into the ChartName property of every door in the model. The other passes a threshold
 * temperature to the first evacuation start time detection object.
 */
using telrara.Executors;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Executors
{
    public class rskSettingsDialogChangeParameterExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            // Both codes are registered, so one executor instance serves both dialog actions.
            addOperationCode(OperationCodes.SettingsDialogApplyToAllDoorChartTypeQuery);
            addOperationCode(OperationCodes.SettingsDialogChangeThresholdValueQuery);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            // Codes other than the two registered ones match no case and are ignored.
            switch (query.OperationCode)
            {
                case OperationCodes.SettingsDialogApplyToAllDoorChartTypeQuery:
                    ApplyToAllDoorChartType(query);
                    break;
                case OperationCodes.SettingsDialogChangeThresholdValueQuery:
                    ApplyThresholdValue(query);
                    break;
            }
        }

        private void ApplyToAllDoorChartType(IQuery query)
        {
            // A missing parameter falls back to an empty string, which the following check
            // rejects, so the doors keep their current chart.
            var chartName = query.getParameter("ChartName", string.Empty);

            if (string.IsNullOrEmpty(chartName))
                return;

            foreach (var door in this._model.getObjectsCast<IPFDoor>())
            {
                // Doors whose ChartName property is absent or not a string-list property are
                // skipped rather than failing.
                var chartProperty = door.getProperty("ChartName") as CStringListProperty;

                if (chartProperty != null)
                    chartProperty.setValue(chartName);
            }
        }

        private void ApplyThresholdValue(IQuery query)
        {
            // NaN marks a missing value, and IsNaN must be used because NaN never equals itself.
            // An explicitly passed NaN is rejected the same way.
            var value = query.getParameter<double>("Value", double.NaN);

            if (double.IsNaN(value))
                return;

            // Only the first such object is updated, and nothing happens if the model has none.
            var evacStart = this._model.getFirstObject<IEvacuationStartTimeDetect>() as IEvacuationStartTimeDetect;

            if (evacStart != null)
                evacStart.SetThresholdDefaultTemperatureValue(value);
        }
    }
}

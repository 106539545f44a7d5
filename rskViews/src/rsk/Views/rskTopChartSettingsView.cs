namespace rsk.Views
{
	/// <summary>
	/// Panel named stpTopChartDataSources: a check box per data source of the selected chart.
	/// </summary>
	public class rskTopChartSettingsView : CTopChartSettingsView
	{
		public override void initialize()
		{
			base.initialize();
			addComponentName("stpTopChartDataSources");
		}

		public override bool isCreatable()
		{
			return true;
		}
	}
}

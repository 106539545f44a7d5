namespace rsk.Views
{
	/// <summary>
	/// Panel named stpChartSettings: a check box per data source of the selected chart, one under the other.
	/// </summary>
	public class rskChartSettingsView : CChartSettingsView
	{
		public override void initialize()
		{
			base.initialize();
			addComponentName("stpChartSettings");
		}

		public override bool isCreatable()
		{
			return true;
		}
	}
}

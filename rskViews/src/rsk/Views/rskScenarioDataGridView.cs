/*
 * Scenario data grid named grdScenarios, shown for calculation and scenario-manager objects and
 * always reported as creatable.
 */
namespace rsk.Views
{
	public class rskScenarioDataGridView : CScenarioDataGridView
	{
		//--------------------------------------------------------------------------
		//Инициализация-------------------------------------------------------------
		//--------------------------------------------------------------------------
		public override void initialize()
		{
			base.initialize();
			//Имя компонента
			addComponentName("grdScenarios");
			// These two classes are registered as the ones for which the grid is set visible.
			addSetVisibleClassName("rskCalculation");
			addSetVisibleClassName("rskScenarioManager");
		}

		//---------------------------------------------------------------------------
		public override bool isCreatable()
		{
			return true;
		}

	}
}

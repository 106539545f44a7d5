/*
 * Point data grid, shown for scenario and point-manager objects, that hides itself for scenarios
 * using a risk field and skips rebuilding its table while it is not visible.
 */
using telrara.Objects;
namespace rsk.Views
{
	public class rskPointDataGridView : CPointDataGridView
	{
		//--------------------------------------------------------------------------
		//Инициализация-------------------------------------------------------------
		//--------------------------------------------------------------------------
		public override void initialize()
		{
			base.initialize();
			//Имя компонента
			addComponentName("grdPoints");
			addSetVisibleClassName("rskScenario");
			addSetVisibleClassName("rskPointManager");
		}

		//---------------------------------------------------------------------------
		public override bool isCreatable()
		{
			return true;
		}

		protected override bool additionalVisibleCheck(IObject obj)
		{
			// Objects that are not IScenario get the base check. A scenario is visible only when
			// IsUseRiskField is false.
			if (!(obj is rsk.Objects.IScenario))
				return base.additionalVisibleCheck(obj);

			rsk.Objects.IScenario scenario = obj as rsk.Objects.IScenario;
			if (scenario == null) return false;
			return !scenario.IsUseRiskField;
		}

		protected override void fullUpdateTable()
		{
			// The table is rebuilt only when the grid exists and its Visibility is Visible. A
			// hidden or collapsed grid is left as it is.
			if (_dataGrid != null)
			{
				if (_dataGrid.Visibility == System.Windows.Visibility.Visible)
				{
					base.fullUpdateTable();
				}
			}
		}
	}
}

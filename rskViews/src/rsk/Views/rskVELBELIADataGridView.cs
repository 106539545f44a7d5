namespace rsk.Views
{
	/// <summary>
	/// Grid named grdVELBELIA. It is registered as visible for rskCalculationPoint objects.
	/// </summary>
	public class rskVELBELIADataGridView : COFPDataGridView
	{
		//--------------------------------------------------------------------------
		//Инициализация-------------------------------------------------------------
		//--------------------------------------------------------------------------
		public override void initialize()
		{
			base.initialize();
			//Имя компонента
			addComponentName("grdVELBELIA");
			addSetVisibleClassName("rskCalculationPoint");
		}

		//---------------------------------------------------------------------------
		public override bool isCreatable()
		{
			return true;
		}

	}
}

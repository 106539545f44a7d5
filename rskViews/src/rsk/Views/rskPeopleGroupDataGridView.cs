namespace rsk.Views
{
	/// <summary>
	/// Grid named grdPeopleGroup: the selected people group in every room. Shown for a people group.
	/// </summary>
	public class rskPeopleGroupDataGridView : CPeopleGroupDataGridView
	{
		public override void initialize()
		{
			base.initialize();
			addComponentName("grdPeopleGroup");
			addSetVisibleClassName("rskPeopleGroup");
		}

		public override bool isCreatable()
		{
			return true;
		}
	}
}

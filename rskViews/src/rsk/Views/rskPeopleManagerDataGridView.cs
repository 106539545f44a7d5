namespace rsk.Views
{
	/// <summary>
	/// Grid named grdPeopleGroupManager: every people group with its qnm per room. Shown for the people group manager.
	/// </summary>
	public class rskPeopleManagerDataGridView : CPeopleManagerDataGridView
	{
		public override void initialize()
		{
			base.initialize();
			addComponentName("grdPeopleGroupManager");
			addSetVisibleClassName("rskPeopleGroupManager");
		}

		public override bool isCreatable()
		{
			return true;
		}
	}
}

namespace rsk.Views
{
	/// <summary>
	/// Grid named grdRoom: the selected room in every scenario. Shown for a room.
	/// </summary>
	public class rskRoomDataGridView : CRoomDataGridView
	{
		public override void initialize()
		{
			base.initialize();
			addComponentName("grdRoom");
			addSetVisibleClassName("rskRoom");
		}

		public override bool isCreatable()
		{
			return true;
		}
	}
}

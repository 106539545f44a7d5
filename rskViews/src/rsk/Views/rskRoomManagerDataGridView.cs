namespace rsk.Views
{
	/// <summary>
	/// Grid named grdRoomManager: every room of the calculation. Shown for the room manager.
	/// </summary>
	public class rskRoomManagerDataGridView : CRoomManagerDataGridView
	{
		public override void initialize()
		{
			base.initialize();
			addComponentName("grdRoomManager");
			addSetVisibleClassName("rskRoomManager");
		}

		public override bool isCreatable()
		{
			return true;
		}
	}
}

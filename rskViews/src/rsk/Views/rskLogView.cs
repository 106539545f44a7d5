namespace rsk.Views
{
	/// <summary>
	/// The import log window, opened by the log messages; it needs no control of the main window.
	/// </summary>
	public class rskLogView : CLogView
	{
		public override bool isCreatable()
		{
			return true;
		}
	}
}

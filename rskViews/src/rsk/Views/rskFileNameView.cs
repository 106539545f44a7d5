/*
 * File-name view that keeps the base initialization unchanged and reports itself as creatable.
 */
using telrara.Views;

namespace rsk.Views
{
	public class rskFileNameView : CFileNameView
	{
		//--------------------------------------------------------------------------
		//Инициализация-------------------------------------------------------------
		//--------------------------------------------------------------------------
		public override void initialize()
		{
			base.initialize();
		}
	
		//---------------------------------------------------------------------------
		public override bool isCreatable()
		{
			// Returns true unconditionally.
			return true;
		}
	
	}
}

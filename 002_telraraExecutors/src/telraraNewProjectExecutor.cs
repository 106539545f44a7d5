using System;
using System.Windows;
using System.IO.Compression;

using telrara.Objects; 
using telrara.Project;
using telrara.Helpers; 

using telrara.Buses;
using telrara.Utils;
using telrara.Data;


namespace telrara.Executors
{
	/// <summary>
	/// Handles operation code 2: resets the project state and closes documents to start an empty
	/// project.
	/// </summary>
	public class telraraNewProjectExecutor : CExecutor
    {
		public override void initialize()
		{
			base.initialize();
			addOperationCode(2);          										
		}
		public override bool isCreatable()
		{
			return true;
		}
				
		public override void execute(IQuery query)
		{
			if(query == null)
			{
				return; 
			} 
			
			// An empty file name makes a later save go through the Save As dialog.
			ParameterBus.setParameter("ProjectFileName", string.Empty);
            ParameterBus.setParameter("ProjectName", LocalizerBus.getL("NewProject"));

            CQuery isDocsClosed = new CQuery(3);
            MessageBus.sendMessage(1, isDocsClosed);

            CQuery closeAllDoc = new CQuery(10);
            MessageBus.sendMessage(1, closeAllDoc);

            CQuery closeOtherDoc = new CQuery(4);
            MessageBus.sendMessage(1, closeOtherDoc);

            // Cleared after the documents are closed so the fresh project does not count as
            // modified.
            ParameterBus.setParameter("IsModelChanged", false);
						
			// Drops the cursor's reference to an object from the previous project.
			_model.Cursor.Object = null;

            MessageBus.sendMessage(2, null);                       
						
            MessageBus.sendQuery(27);
		}		
		
    }
}

/*
 * Handles NEW_PROJECT queries by resetting the application to an empty project. It clears
 * "ProjectFileName", so a later SAVE_PROJECT falls back to the save-as dialog, and sets a
 * localized default project name. It then sends CLEAR_MODEL, REMOVE_ALL_RECORDS and
 * CREATE_DEFAULT_OBJECTS in that order and marks the model as unchanged. Finally it drops the
 * cursor object, refreshes all views and sends a last query that points the cursor at the default
 * object.
 */
using System;
using System.Windows;
using System.IO.Compression;

using telrara.Objects; 
using telrara.Project;
using telrara.Helpers; 

using telrara.Buses;
using telrara.Utils;
using telrara.Data;
using telrara.Info;


namespace telrara.Executors
{
	public class telraraNewProjectExecutor : CExecutor
    {
		public override void initialize()
		{
			base.initialize();
			addOperationCode((int)QueryCode.NEW_PROJECT);          										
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
			
			ParameterBus.setParameter("ProjectFileName", string.Empty);
            ParameterBus.setParameter("ProjectName", LocalizerBus.getL("NewProject"));

            CQuery isDocsClosed = new CQuery((int)QueryCode.CLEAR_MODEL);
            MessageBus.sendMessage((int)MessageCode.QUERY, isDocsClosed);

            CQuery closeAllDoc = new CQuery((int)QueryCode.REMOVE_ALL_RECORDS);
            MessageBus.sendMessage((int)MessageCode.QUERY, closeAllDoc);

            CQuery closeOtherDoc = new CQuery((int)QueryCode.CREATE_DEFAULT_OBJECTS);
            MessageBus.sendMessage((int)MessageCode.QUERY, closeOtherDoc);

            ParameterBus.setParameter("IsModelChanged", false);
						
			_model.Cursor.Object = null;

            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);                       
						
            MessageBus.sendQuery((int)QueryCode.SET_CURSOR_TO_DEFAULT_OBJECT);
		}		
		
    }
}

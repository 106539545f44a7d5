/*
 * Handles CREATE_OBJECT queries: builds an object from the query's "ClassName" with a factory made
 * in initialize, sets the optional "Parent" and "Name" parameters on it, and always writes the
 * result back to the query as "Object".
 */
using System;

using telrara.Objects;

using telrara.Buses;
using telrara.Info;

namespace telrara.Executors
{
    public class telraraCreateObjectExecutor : CExecutor  
    {           		
		private CObjectFactory          _objectFactory = null;		
				
		public override void initialize()
		{
			base.initialize();
			addOperationCode((int)QueryCode.CREATE_OBJECT);          			
			_objectFactory = new CObjectFactory();
			_objectFactory.initialize();
		}
		public override bool isCreatable()
		{
			return true;
		}
					
		public override void execute(IQuery query)
		{
			if(query == null)
				return; 
			
			string class_name = query.getParameter<string>("ClassName", string.Empty);
						
			IObject obj = _objectFactory.createObject(class_name);
			
			if(obj != null)
			{					
				// Parent and name are set while IsChangeNotificationEnabled is false, and it is
				// switched back on afterwards.
				obj.IsChangeNotificationEnabled = false;

				if(query.isParameterExists("Parent"))
				{
					IObject parent = query.getParameter<IObject>("Parent");
					obj.setParent(parent);							
				}
				if(query.isParameterExists("Name"))
				{
					string name = query.getParameter<string>("Name");
					obj.setName(name);				
				}

				obj.IsChangeNotificationEnabled = true;
			}			
			// This runs even when createObject returned null, so the caller then reads null from
			// "Object".
			query.setParameter("Object", obj);			
		}
		
		private void loadTypes()
		{			
		}
		
    }


}

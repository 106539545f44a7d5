/*
 * Handles project file operations: save, save-as, save into a caller's stream, open, and asking
 * whether unsaved changes should be saved. A project file is a zip package with /objects.xml (the
 * serialized model objects), /data.csv (records fetched through GET_ALL_DATA), /manifest.txt (key
 * = value version lines) and one part per resource file that object properties point to. Saving to
 * a file and opening both start by resolving a file name, either from ParameterBus
 * "ProjectFileName" or from a file dialog. The heavy work then runs in a thread-pool task between
 * SET_LONG_OPERATION_START and SET_LONG_OPERATION_END, and progress goes out through
 * updateProgress. State is shared through ParameterBus ("ProjectFileName", "ProjectName",
 * "IsModelChanged") and through the ConfigBus recent-file keys, which start at LastFileName1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;

using Microsoft.Win32;

using telrara.Objects;
using telrara.Project;
using telrara.Helpers;

using telrara.Buses;
using telrara.Utils;
using telrara.Data;
using telrara.Info;

namespace telrara.Executors
{
	public class telraraProjectRoutinsExecutor : CExecutor
    {
        						
		public override void initialize()
		{
			base.initialize();
			addOperationCode((int)QueryCode.SAVE_PROJECT);						
			addOperationCode((int)QueryCode.SAVE_PROJECT_TO_STREAM);
			addOperationCode((int)QueryCode.SAVE_AS_PROJECT);
			addOperationCode((int)QueryCode.OPEN_PROJECT);
			addOperationCode((int)QueryCode.CHECK_MODEL_CHANGES_SAVED);            
		}

		public override bool isCreatable()
		{
			return true;
		}
		
		public override void execute(IQuery query)
		{
			if(query == null)
				return; 
  
            // Only the five codes registered in initialize have a case; a query with any other
            // code is left untouched.
            switch (query.OperationCode)
            {
                case (int)QueryCode.SAVE_PROJECT:
                    {
                        saveProject(query);
                    }
                    break;
                case (int)QueryCode.SAVE_PROJECT_TO_STREAM:
                    {
                        // The target stream comes from the "Stream" parameter; if it is null,
                        // saveProjectToStream returns without writing anything.
                        System.IO.Stream str = query.getParameter<System.IO.Stream>("Stream");
                        saveProjectToStream(str);
                    }
                    break;
                case (int)QueryCode.SAVE_AS_PROJECT:
                    {
                        saveAsProject(query);
                    }
                    break;               
                case (int)QueryCode.OPEN_PROJECT:
                    {
                        openProject(query);
                    }
                    break;
                case (int)QueryCode.CHECK_MODEL_CHANGES_SAVED:
                    {
                        checkModelChangesSaved(query);
                    }
                    break;                
            }			
		}
        

        /// <summary>
        /// Saves to the stored project file. If no file name is stored yet, for example right after
        /// NEW_PROJECT cleared it, it switches to the save-as dialog and passes the same query
        /// along.
        /// </summary>
        private void saveProject(IQuery query)
        {
            string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

            if(string.IsNullOrWhiteSpace(fileName))
            {                
				saveAsProject(query);
				return;
			}
            try
            {
                // This only starts the background save. Failures inside the task never reach this
                // catch, because saveProjectAction catches and shows its own errors.
                saveProject(fileName);   
            }
            catch(Exception e)
            {
                string message = LocalizerBus.getL("SaveProjectError") + ": " + e.Message;
                MessageBox.Show(message);
            }         
        }
		/// <summary>
		/// The dialog opens on the stored project file's folder and name. Its extension comes from
		/// "ProjectFileExtension" and is "xml" when unset; with "xml" the filter becomes
		/// "(.xml)|*.xml".
		/// </summary>
		private void saveAsProject(IQuery query)
        {
            string fileExt  = ParameterBus.getParameter<string>("ProjectFileExtension", "xml");
            string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            
            string dirName = string.Empty;
            if(!string.IsNullOrWhiteSpace(fileName))
				dirName = System.IO.Path.GetDirectoryName(fileName);
                       
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.InitialDirectory = dirName;
            saveDialog.FileName = fileName; 
            saveDialog.DefaultExt = "." + fileExt;
            saveDialog.Filter = string.Format("(.{0})|*.{0}", fileExt);

            bool? result = saveDialog.ShowDialog();
            // Cancelling or closing the dialog marks the query as cancelled.
            // checkModelChangesSaved reads this flag from its SAVE_PROJECT query to abort the
            // action that is waiting on the save.
            if(!result.GetValueOrDefault())	
				query.setParameter("IsOperationCancelled", true);	
			            
            if(!result.GetValueOrDefault())
            {
                return;
            }
            try
            {
                saveProject(saveDialog.FileName);   
            }
            catch(Exception e)
            {
                string message = LocalizerBus.getL("SaveProjectError") + ": " + e.Message;
                MessageBox.Show(message);
            }         
        }		
		/// <summary>
		/// Uses the query's "FileName" when it is given; otherwise it shows an open dialog set up
		/// the same way as the save-as dialog. Cancelling that dialog simply returns and sets no
		/// cancel flag on the query.
		/// </summary>
		private void openProject(IQuery query)
		{
			// The title is sent before any file is chosen, so it is set even when the dialog is
			// cancelled.
			MessageBus.sendMessage((int)MessageCode.LOG_VIEW_SET_DIALOG_TITLE, LocalizerBus.getL("LoadingProject"));
			
            string fileName = query.getParameter<string>("FileName", string.Empty);
            
            if(string.IsNullOrWhiteSpace(fileName))
            {
                string fileExt = ParameterBus.getParameter<string>("ProjectFileExtension", "xml");
                string fileName1 = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);

                string dirName = string.Empty; 
                if (!string.IsNullOrWhiteSpace(fileName1))
                    dirName = System.IO.Path.GetDirectoryName(fileName1);

                OpenFileDialog openDialog = new OpenFileDialog();
                openDialog.InitialDirectory = dirName;
                openDialog.FileName = fileName1; 
                openDialog.DefaultExt = "." + fileExt;                
                openDialog.Filter = string.Format("(.{0})|*.{0}", fileExt);

                bool? result = openDialog.ShowDialog();

                if (!result.GetValueOrDefault())
                {
                    return ;
                }

                // The file picked in the dialog becomes the file to open; the stored
                // ProjectFileName only supplies the dialog's starting folder and name.
                fileName = openDialog.FileName;                
            }
            try
            {
                // Only the model reset and the task start run here; load errors are caught and
                // shown by openProjectAction itself.
                openProject(fileName);                               
            }
            catch (Exception e)
            {
                string message = LocalizerBus.getL("OpenProjectError") + ": " + e.Message;
                MessageBox.Show(message);
            }   			
		}

        /// <summary>
        /// Runs saveProjectAction on a thread-pool thread; query 29 goes out before it starts and
        /// query 30 in the callback when it ends. The task is never awaited, so errors have to be
        /// handled inside the action.
        /// </summary>
        private void saveProject(string fileName)
        {
            Action<string> action = saveProjectAction;
            telrara.Buses.MessageBus.sendQuery((int)QueryCode.SET_LONG_OPERATION_START);
            System.Threading.Tasks.Task.Run(() => action(fileName)).ContinueWith(task => onSaveCallback(task));            
        }

        /// <summary>
        /// Runs after the save task whether the action finished, returned early or threw. The
        /// recent list therefore takes whatever "ProjectFileName" holds at that point, and
        /// PROJECT_SAVE_FINISHED is always sent.
        /// </summary>
        private void onSaveCallback(IAsyncResult result)
        {
            telrara.Buses.MessageBus.sendQuery((int)QueryCode.SET_LONG_OPERATION_END);
            updateLastFileList();
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
            MessageBus.sendMessage((int)MessageCode.PROJECT_SAVE_FINISHED, null);
        }
			
        /// <summary>
        /// Model and records are cleared and the views refreshed before the background load starts,
        /// so the views show an empty project while openProjectAction runs.
        /// </summary>
        private void openProject(string fileName)
        {

            MessageBus.sendQuery((int)QueryCode.CLEAR_MODEL);
            MessageBus.sendQuery((int)QueryCode.REMOVE_ALL_RECORDS);
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
            
            Action<string> action = openProjectAction;
            telrara.Buses.MessageBus.sendQuery((int)QueryCode.SET_LONG_OPERATION_START);
            System.Threading.Tasks.Task.Run(() => action(fileName)).ContinueWith(task => onOpenCallback(task));
        }

        /// <summary>
        /// Runs after the load task in every case. It ends the long-operation state, puts the
        /// current "ProjectFileName" first in the recent list, announces PROJECT_OPEN_FINISHED, and
        /// only then moves the cursor and redraws the views.
        /// </summary>
        private void onOpenCallback(IAsyncResult result)
        {
            telrara.Buses.MessageBus.sendQuery((int)QueryCode.SET_LONG_OPERATION_END);

            updateLastFileList();
            
            telrara.Buses.MessageBus.sendMessage((int)MessageCode.PROJECT_OPEN_FINISHED, null);
                                
            telrara.Buses.MessageBus.sendQuery((int)QueryCode.SET_CURSOR_TO_DEFAULT_OBJECT);

            telrara.Buses.MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);

            GC.Collect();
        }              

		/// <summary>
		/// Writes the whole project into the package at fileName in a fixed order: objects, data,
		/// manifest, resource files, parts copied from the previous project file, clone copies, and
		/// finally removal of parts no longer listed. Objects and data are staged in temp files and
		/// the manifest in a memory stream before each is written into the package.
		/// </summary>
		private void saveProjectAction(string fileName)
		{
			if(string.IsNullOrWhiteSpace(fileName))
			{
                return;
			}
			                        
			ProjectPackageManager packManager =new ProjectPackageManager();

			try
			{
            // Progress starts at 0 here and is pushed to 100 only after every step has succeeded.
            updateProgress("SavingProject", 0);

			List<IObject> allObjects = _model.getAllObjects();
            
			// Objects
			string tempPath = Path.GetTempPath();
			// Serialized objects go to a randomly named temp file, which is deleted once the
			// package has been written.
			string tempObjName = tempPath + Path.GetRandomFileName();
			            
			string oldProjectFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
						
			// ProjectFileName switches to the new name before anything is written, while the
			// previous name is kept in oldProjectFileName for copying parts later. The \\?\ prefix
			// is removed only from the stored parameters; the package itself is written to
			// fileName as given.
			ParameterBus.setParameter("ProjectFileName", fileName.Replace(@"\\?\",""));
            ParameterBus.setParameter("ProjectName", fileName.Replace(@"\\?\",""));
						
			ObjectListSerializer serializer = new XmlObjectListSerializer();
			using(FileStream objectStream = new FileStream(tempObjName,FileMode.Create))
			{               
				serializer.serialize(allObjects,objectStream, onSaveObjectsProgress);
           
				// Only this first write checks whether the file exists; every later part in this
				// method is written with saveToPackageReplaceExisting.
				if(File.Exists(fileName))
				{
					packManager.saveToPackageReplaceExisting(fileName, "/objects.xml" ,objectStream);
				}
				else
				{
					packManager.saveToNewPackage(fileName, "/objects.xml", objectStream);
				}
			}
			File.Delete(tempObjName);
           
			// Data
			CQuery queryGetData = new CQuery((int)QueryCode.GET_ALL_DATA);
			// GET_ALL_DATA returns every data record, grouped by a string key, in its "Data"
			// parameter; this is serialized as CSV into a second temp file.
			telrara.Buses.MessageBus.sendQuery(queryGetData);
			Dictionary<string, List<IDataRecord>> data = queryGetData.getParameter<Dictionary<string, List<IDataRecord>>>("Data");

			string dataFileName = tempPath + Path.GetRandomFileName();

			using(FileStream dataStream = new FileStream(dataFileName, FileMode.Create))
			{
				DataSerializer dataSerializer = new CSVDataSerializer();
				dataSerializer.serialize(data, dataStream, onSaveDataProgress);
				packManager.saveToPackageReplaceExisting(fileName, "/data.csv" , dataStream);
			}

            File.Delete(dataFileName);
            
                    
            // Manifest           
            Dictionary<string, string> projectInfo = getProjectInfo();

            // One "key = value" line is written per getProjectInfo entry; openProjectAction later
            // splits these lines at '=' to check MinProgramVersion.
            using (MemoryStream manifStream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(manifStream))
                {
                    foreach (var item in projectInfo)
                    {
                        writer.WriteLine(item.Key + " = " + item.Value);
                    }

                    // Flushing moves the buffered text into manifStream, and rewinding lets the
                    // package manager read it from the start. The writer must stay open until
                    // then, because disposing a StreamWriter also closes its stream.
                    writer.Flush();
                    manifStream.Position = 0;

                    packManager.saveToPackageReplaceExisting(fileName, "/manifest.txt", manifStream);
                }
            }

            GC.Collect();
            // Resources

            Dictionary<string, string> relationDict = new Dictionary<string, string>();
            // relationDict collects every part name the saved project still uses, mapped to its
            // source. Its keys decide both which parts are copied from the old file and which
            // parts survive removeNonUsingParts.
            relationDict.Add("/objects.xml",  "/objects.xml");
            relationDict.Add("/data.csv",     "/data.csv");
            relationDict.Add("/manifest.txt", "/manifest.txt");

            // targetResourceNames and sourceResourceNames are parallel lists: entry i is a part
            // name and the disk file copied into that part. saveAsClonePairs holds pairs of
            // (prototype part, clone part).
            List<string> targetResourceNames = new List<string>();
            List<string> sourceResourceNames = new List<string>();
            List<KeyValuePair<string, string>> saveAsClonePairs = new List<KeyValuePair<string, string>>();
            
            // For example, a serializable resource property with key img1 and a readable path adds
            // part /img1, filled from that path, and also adds /img1 to relationDict.
            for (int i = 0; i < allObjects.Count; i++)
            {
                IObject obj = allObjects[i];

                CResourceProperty[] properties = obj.getProperties<CResourceProperty>();
                if (properties != null)
                {
                    foreach (CResourceProperty p in properties)
                    {
                        if (!obj.isPropertySerializable(p))
                            continue;

                        string resourceKey  = p.getResourceKey();
                        string resourcePath = p.getResourcePath();

                        // A readable resource that has a ClonePrototypeResourceKey queues a copy
                        // from the prototype's part to its own part. The key on the property is
                        // then cleared.
                        if (Utils.Utils.HasFileOpenPermission(resourcePath) && !string.IsNullOrWhiteSpace(p.ClonePrototypeResourceKey))
                        {
                            saveAsClonePairs.Add(new KeyValuePair<string, string>("/" + p.ClonePrototypeResourceKey, "/" + resourceKey));
                            p.ClonePrototypeResourceKey = string.Empty;
                        }

                        // Only files with open permission are read again from disk. A key whose
                        // file is not readable is still added to relationDict, so it stays among
                        // the keys passed to dublicateParts and removeNonUsingParts.
                        if (!string.IsNullOrWhiteSpace(resourcePath) && Utils.Utils.HasFileOpenPermission(resourcePath))
                        {
                            targetResourceNames.Add("/" + resourceKey);
                            sourceResourceNames.Add(resourcePath);
                        }                        
                        
                        // The first path seen for a key wins; later duplicates from other objects
                        // are skipped, so Add does not throw.
                        if(!string.IsNullOrWhiteSpace(resourceKey) && !relationDict.ContainsKey("/"+resourceKey))
                        {                            
                            relationDict.Add("/" + resourceKey, resourcePath);
                        }
                    }
                }

                // Resource-list properties are handled the same way, except that readability is
                // tested with File.Exists. Their entries are (part key, file path) pairs taken
                // from getValue().
                CResourceListProperty rlProperty = obj.getProperty<CResourceListProperty>();
                if (rlProperty!=null && obj.isPropertySerializable(rlProperty))
                {                    
                    foreach (KeyValuePair<string, string> p in rlProperty.getValue())
                    {
                        string resourceKey = p.Key;
                        string resourcePath = p.Value;

                        if (!string.IsNullOrWhiteSpace(resourcePath) && File.Exists(resourcePath))
                        {
                            targetResourceNames.Add("/" + resourceKey);
                            sourceResourceNames.Add(resourcePath);
                        }

                        if (!string.IsNullOrWhiteSpace(resourceKey) && !relationDict.ContainsKey("/" + resourceKey))
                        {
                            relationDict.Add("/" + resourceKey, resourcePath);
                        }
                    }
                }
            }
            

            // All resource files are written in one batch, with progress in the 80-100 % band.
            packManager.saveToPackageReplaceExisting(
                fileName,
                targetResourceNames.ToArray(),
                sourceResourceNames.ToArray(),
                onSaveResourcesProgress
                );
            
            // When the project is saved under a new name, the parts listed in relationDict are
            // copied from the previous file. This includes resources that have no readable source
            // file.
            if (oldProjectFileName != fileName  && File.Exists(oldProjectFileName))
            {
                packManager.dublicateParts(oldProjectFileName, fileName, relationDict.Keys);
            }
            
            // Clone pairs are resolved inside the new package after all resources have been
            // written.
            packManager.dublicateParts(fileName, saveAsClonePairs);            
            // Any part whose name is not a key of relationDict is removed from the package.
            packManager.removeNonUsingParts(fileName, relationDict.Keys);

            // Reached only if no step threw. On an exception the message box appears and
            // IsModelChanged keeps its previous value.
            ParameterBus.setParameter("IsModelChanged", false);           
			updateProgress("SavingProject", 100);
            }
            catch(Exception e)
            {
                string message = LocalizerBus.getL("SaveProjectError") + ": " + e.Message;
                MessageBox.Show(message);
            }  
		}

        /// <summary>
        /// Builds the same parts as saveProjectAction, but writes them into a caller-supplied
        /// stream and uses memory streams instead of temp files. It reports no progress, runs on
        /// the caller's thread, and leaves ProjectFileName and IsModelChanged unchanged.
        /// </summary>
        private void saveProjectToStream(Stream out_stream)
        {
            
			if(out_stream == null)
			{
                return;
			}
			                        
			ProjectPackageManager packManager = new ProjectPackageManager();

			try
			{   
			List<IObject> allObjects = _model.getAllObjects();
            
			// Objects
						
			ObjectListSerializer serializer = new XmlObjectListSerializer();
			using(MemoryStream objectStream = new MemoryStream())
			{               
				serializer.serialize(allObjects,objectStream, null);
				packManager.saveToPackageReplaceExistingStream(out_stream, "/objects.xml" ,objectStream);				
			}
           
			// Data
			CQuery queryGetData = new CQuery((int)QueryCode.GET_ALL_DATA);
			telrara.Buses.MessageBus.sendQuery(queryGetData);
			Dictionary<string, List<IDataRecord>> data = queryGetData.getParameter<Dictionary<string, List<IDataRecord>>>("Data");
						
			using(MemoryStream dataStream = new MemoryStream())
			{
				DataSerializer dataSerializer = new CSVDataSerializer();
				dataSerializer.serialize(data, dataStream, null);
				packManager.saveToPackageReplaceExistingStream(out_stream, "/data.csv" , dataStream);
			}
            
            
                    
            // Manifest           
            Dictionary<string, string> projectInfo = getProjectInfo();

            using (MemoryStream manifStream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(manifStream))
                {
                    foreach (var item in projectInfo)
                    {
                        writer.WriteLine(item.Key + " = " + item.Value);
                    }

                    writer.Flush();
                    manifStream.Position = 0;
                    packManager.saveToPackageReplaceExistingStream(out_stream, "/manifest.txt", manifStream);
                }
            }
            GC.Collect();
            // Resources

            Dictionary<string, string> relationDict = new Dictionary<string, string>();
            relationDict.Add("/objects.xml",  "/objects.xml");
            relationDict.Add("/data.csv",     "/data.csv");
            relationDict.Add("/manifest.txt", "/manifest.txt");

            List<string> targetResourceNames = new List<string>();
            List<string> sourceResourceNames = new List<string>();
            List<KeyValuePair<string, string>> saveAsClonePairs = new List<KeyValuePair<string, string>>();
            
            for (int i = 0; i < allObjects.Count; i++)
            {
                IObject obj = allObjects[i];

                CResourceProperty[] properties = obj.getProperties<CResourceProperty>();
                if (properties != null)
                {
                    foreach (CResourceProperty p in properties)
                    {
                        if (!obj.isPropertySerializable(p))
                            continue;

                        string resourceKey  = p.getResourceKey();
                        string resourcePath = p.getResourcePath();

                        if (Utils.Utils.HasFileOpenPermission(resourcePath) && !string.IsNullOrWhiteSpace(p.ClonePrototypeResourceKey))
                        {
                            saveAsClonePairs.Add(new KeyValuePair<string, string>("/" + p.ClonePrototypeResourceKey, "/" + resourceKey));
                            p.ClonePrototypeResourceKey = string.Empty;
                        }

                        if (!string.IsNullOrWhiteSpace(resourcePath) && Utils.Utils.HasFileOpenPermission(resourcePath))
                        {
                            targetResourceNames.Add("/" + resourceKey);
                            sourceResourceNames.Add(resourcePath);
                        }                        
                        
                        if(!string.IsNullOrWhiteSpace(resourceKey) && !relationDict.ContainsKey("/"+resourceKey))
                        {                            
                            relationDict.Add("/" + resourceKey, resourcePath);
                        }
                    }
                }

                CResourceListProperty rlProperty = obj.getProperty<CResourceListProperty>();
                if (rlProperty!=null && obj.isPropertySerializable(rlProperty))
                {                    
                    foreach (KeyValuePair<string, string> p in rlProperty.getValue())
                    {
                        string resourceKey = p.Key;
                        string resourcePath = p.Value;

                        if (!string.IsNullOrWhiteSpace(resourcePath) && File.Exists(resourcePath))
                        {
                            targetResourceNames.Add("/" + resourceKey);
                            sourceResourceNames.Add(resourcePath);
                        }

                        if (!string.IsNullOrWhiteSpace(resourceKey) && !relationDict.ContainsKey("/" + resourceKey))
                        {
                            relationDict.Add("/" + resourceKey, resourcePath);
                        }
                    }
                }
            }            
            packManager.saveToPackageReplaceExistingStream(
                out_stream,
                targetResourceNames.ToArray(),
                sourceResourceNames.ToArray(),
                null);
            
            // Parts are copied from the current project file, if it exists on disk, into the
            // stream, so resources without a readable file are carried over.
            string oldProjectFileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            if (File.Exists(oldProjectFileName))
            {
                packManager.dublicatePartsSream(oldProjectFileName, out_stream, relationDict.Keys);
            }
             
            packManager.dublicatePartsStream(out_stream, saveAsClonePairs);            
            packManager.removeNonUsingPartsStream(out_stream, relationDict.Keys);           
            }
            catch(Exception e)
            {                 
                // Errors are shown with the bare exception message, without the localized
                // SaveProjectError prefix used by the file save.
                MessageBox.Show(e.Message);
            }  
        }

        /// <summary>
        /// Progress bands for saving are objects 0-20 %, data 20-80 % and resources 80-100 %; the
        /// manifest reports none. For example, data progress 50 gives 20 + 30 = 50.
        /// </summary>
        private void onSaveObjectsProgress(int progress)
        {
            updateProgress("SavingProject",   (int)(progress * 0.2));
        }
        private void onSaveDataProgress(int progress)
        {
            updateProgress("SavingProject", (int)(20 + progress * 0.6 ));
        }
        private void onSaveResourcesProgress(int progress)
        {
            updateProgress("SavingProject", (int)(80 + progress * 0.2));
        }		
		
        private void saveResources()
        {

        }
		/// <summary>
		/// Opens the package read-only several times. The first pass reads the manifest and checks
		/// MinProgramVersion, and the second deserializes /objects.xml. Later passes read /data.xml
		/// (as XML) and /data.csv (as CSV) into one dictionary, which is handed over with
		/// SET_ALL_DATA.
		/// </summary>
		private void openProjectAction(string fileName)
		{
			if(string.IsNullOrWhiteSpace(fileName))
			{
                return;
			}			
            
            try
            {
                ProjectPackageManager packManager = new ProjectPackageManager();

                updateProgress("LoadingProject", 0);

                Dictionary<string, string> pinfo = new Dictionary<string, string>();
                using (ZipPackage package = (ZipPackage)Package.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    if (package.PartExists(new Uri("/manifest.txt", UriKind.Relative)))
                    {
                        Stream manifStream = new MemoryStream(); package.GetPart(new Uri("/manifest.txt", UriKind.Relative)).GetStream().CopyTo(manifStream);
                        manifStream.Position = 0;
                        using (StreamReader reader = new StreamReader(manifStream))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                // Lines are split at every '=' and only the first two pieces are
                                // used, so "a = b = c" stores key "a" with value "b". Each value
                                // is also published as "loaded_" + key. A repeated key makes Add
                                // throw, which aborts the open through the catch below.
                                string[] keyValues = line.Split(new char[] { '=' });
                                if (keyValues.Length >= 2)
                                {
                                    string key = keyValues[0].Trim();
                                    string value = keyValues[1].Trim();

                                    pinfo.Add(key, value);
                                    ParameterBus.setParameter("loaded_" + key, value);
                                }
                            }
                        }
                    }
                }

                // A failed version check stops the load after openProject has already cleared the
                // model. The project is then left empty and marked unchanged.
                bool versionOk = checkProgramVersion(pinfo);
                if (!versionOk)
                {
                    ParameterBus.setParameter("IsModelChanged", false);
                    updateProgress("LoadingProject", 100);
                    MessageBox.Show(LocalizerBus.getL("ProgramVersionError"));
                    return;
                }

                using (ZipPackage package = (ZipPackage)Package.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    // /objects.xml must exist: GetPart throws when the part is missing, and the
                    // catch reports OpenProjectError.
                    Stream objStream = new MemoryStream(); package.GetPart(new Uri("/objects.xml", UriKind.Relative)).GetStream().CopyTo(objStream);
                    objStream.Position = 0;
                    ObjectListSerializer serializer = new XmlObjectListSerializer();
                    serializer.deserialize(objStream, onLoadObjectsProgress);
                }
                // RESTORE_POINTERS follows deserialization, and ProjectFileName is set before
                // EXECUTE_AFTER_LOAD, so the after-load handlers already see the new file name.
                MessageBus.sendQuery((int)QueryCode.RESTORE_POINTERS);
                ParameterBus.setParameter("ProjectFileName", fileName);
                ParameterBus.setParameter("ProjectName", fileName);
                MessageBus.sendQuery((int)QueryCode.EXECUTE_AFTER_LOAD);
                Dictionary<string, List<IDataRecord>> data = new Dictionary<string, List<IDataRecord>>();

                using (ZipPackage package = (ZipPackage)Package.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    // /data.xml is read first when present, then /data.csv, the part
                    // saveProjectAction writes; a package holding both merges them into the same
                    // dictionary in that order.
                    if (package.PartExists(new Uri("/data.xml", UriKind.Relative)))
                    {
                        PackagePart dataPart = package.GetPart(new Uri("/data.xml", UriKind.Relative));
                        if (dataPart != null)
                        {
                            Stream dataStream = new MemoryStream(); dataPart.GetStream().CopyTo(dataStream);
                            dataStream.Position = 0;
                            DataSerializer dataSerializer = new XMLDataSerializer();
                            dataSerializer.deserialize(data, dataStream, onLoadDataProgress);
                        }
                    }
                }

                using (ZipPackage package = (ZipPackage)Package.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    if (package.PartExists(new Uri("/data.csv", UriKind.Relative)))
                    {
                        PackagePart dataPart = package.GetPart(new Uri("/data.csv", UriKind.Relative));
                        if (dataPart != null)
                        {
                            Stream dataStream = new MemoryStream(); dataPart.GetStream().CopyTo(dataStream);
                            dataStream.Position = 0;
                            DataSerializer dataSerializer = new CSVDataSerializer();
                            dataSerializer.deserialize(data, dataStream, onLoadDataProgress);
                        }
                    }
                }

                // SET_ALL_DATA passes the merged records in its "Data" parameter, the same shape
                // GET_ALL_DATA returns when saving.
                CQuery setDataQuery = new CQuery((int)QueryCode.SET_ALL_DATA);
                setDataQuery.setParameter("Data", data);
                MessageBus.sendQuery(setDataQuery);
            
                // IsModelChanged is reset last, so the load itself leaves the project unchanged;
                // on error it keeps whatever value it had.
                ParameterBus.setParameter("IsModelChanged", false);
                updateProgress("LoadingProject", 100);
            }
            catch(Exception e)
            {   
                string message = LocalizerBus.getL("OpenProjectError") + ": " + e.Message;
                MessageBox.Show(message);
            }   
		}
        /// <summary>
        /// Loading progress bands are objects 0-30 % and data 30-100 %; both data parts report into
        /// the same band. For example, progress 50 gives 30 + 35 = 65.
        /// </summary>
        private void onLoadObjectsProgress(int progress)
        {           
            updateProgress("LoadingProject", (int)(progress * 0.3));
        }
        private void onLoadDataProgress(int progress)
        {
            updateProgress("LoadingProject", (int)(30 + progress * 0.7));
        }
		
		/// <summary>
		/// Sets IsOperationCancelled on the query. It is false when nothing changed or the user
		/// chose No, and true on Cancel or when the save-as dialog was cancelled after Yes. If
		/// IsModelChanged was never set, it counts as changed.
		/// </summary>
		private void checkModelChangesSaved(IQuery query)
		{
            bool isChanged = ParameterBus.getParameter<bool>("IsModelChanged", true);
			
            bool isCanceled = false;
			
			// Провереям не сохранена ли модель
			if(isChanged == true)
			{			
				// Показываем пользователю сообщение об изменениях.
				MessageBoxResult result = MessageBox.Show(
                    LocalizerBus.getL("ProjectWasChanged"),
                    LocalizerBus.getL("SaveChanges"),
                    MessageBoxButton.YesNoCancel
                    );

				if(result == MessageBoxResult.Yes)
				{	
					// если пользователь захочт сохранить.
					CQuery saveQuery = new CQuery((int)QueryCode.SAVE_PROJECT);
					MessageBus.sendQuery(saveQuery);
					
					// Если пользователь отменит ввод имени файла, мы тоже должны отменить открытие нового проекта.
					isCanceled = saveQuery.getParameter<bool>("IsOperationCancelled", false);
					
                    // The save runs in a background task and is not finished when sendQuery
                    // returns. It completes later, when onSaveCallback sends
                    // PROJECT_SAVE_FINISHED.
                    query.setParameter("WaitSaveFinished", true);
				}
				else if(result == MessageBoxResult.Cancel)
				{
					isCanceled = true;
				}
			}
						
			query.setParameter("IsOperationCancelled", isCanceled);
		}

        /// <summary>
        /// The list is rewritten from LastFileName1 upward, and slots beyond the new count are left
        /// as they were. For example, current file C with stored A, C, B, blank, blank gives C, A,
        /// B in slots 1 to 3. Names are compared to the current file ignoring case.
        /// </summary>
        private void updateLastFileList()
        {
           string fileName = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            if (string.IsNullOrWhiteSpace(fileName))
                return;

            List<string> lastFileList = new List<string>();
            
            // Текущий файл первый в списке
            lastFileList.Add(fileName);

            // Выстраиваем файлы по порядку, отфильтровываем текущий
            for(int i = 1; i <= 5; i++)
            {
                string lastFileName = ConfigBus.getParameter<string>("LastFileName"+i.ToString(), string.Empty);
                if (!string.IsNullOrWhiteSpace(lastFileName) && !lastFileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    lastFileList.Add(lastFileName);
                }
            }
            
            // Сохраняем списко в порядке приоритета
            for (int i = 0; i < lastFileList.Count; i++)
            {
                string lastFileName = lastFileList[i];
                ConfigBus.setParameter("LastFileName" + (i+1).ToString(), lastFileName);
            }
        }

        /// <summary>
        /// Sends SHOW_PROGRESS with the localized title as both title and message, and passes the
        /// percentage to TaskbarProgress for the main window handle. At 100 % or more the timeout
        /// drops from 5 to 0 and the taskbar progress is reset.
        /// </summary>
        private void updateProgress(string title, int procent)
        {
            IProgressInfo pi = new CProgressInfo();
            
            pi.Title = LocalizerBus.getL(title);
            pi.Message = LocalizerBus.getL(title);
            pi.Procent = procent;
            pi.Timeout = 5;

            IntPtr windowHandle = Process.GetCurrentProcess().MainWindowHandle;

            TaskbarProgress.SetValue(windowHandle, procent, 100);
            
            if(procent >= 100)
            {   
                pi.Timeout = 0;
                TaskbarProgress.Reset(windowHandle);
            }

            MessageBus.sendMessage((int)MessageCode.SHOW_PROGRESS, pi);
        }

        /// <summary>
        /// Each manifest value comes from a *VersionString parameter and defaults to "0.00" when
        /// unset.
        /// </summary>
        private Dictionary<string, string> getProjectInfo()
        {
            return new Dictionary<string, string>()
            {               
                {"ProgramVersion",  ParameterBus.getParameter<string>("ProgramVersionString", "0.00") },
                {"MinProgramVersion", ParameterBus.getParameter<string>("MinProgramVersionString", "0.00")},
                {"MaxProgramVersion", ParameterBus.getParameter<string>("MaxProgramVersionString", "0.00")},
            };
        }

        /// <summary>
        /// Returns false only when the manifest's MinProgramVersion is newer than the integer
        /// parameters ProgramVersion and ProgramSubversion; a missing dictionary, key or value
        /// passes. Only the first two dot-separated numbers count, and unparsable pieces become 0.
        /// For example, "2.10" against program 2.9 fails because 10 &gt; 9, while "1.x" against 1.0
        /// passes.
        /// </summary>
        private bool checkProgramVersion(Dictionary<string, string> projectInfo)
        {
            if (projectInfo == null)
                return true;

            if (!projectInfo.ContainsKey("MinProgramVersion"))
                return true;

            string version = projectInfo["MinProgramVersion"];

            if (string.IsNullOrWhiteSpace(version))
                return true;

            string[] parts = version.Split(new char[] { '.' });

            int major = 0;
            int minor = 0;
            if (parts.Length >= 1)
            {
                int.TryParse(parts[0], out major);
            }
            if (parts.Length >= 2)
            {
                int.TryParse(parts[1], out minor);
            }

            int programMajor = ParameterBus.getParameter<int>("ProgramVersion");
            int programMinor = ParameterBus.getParameter<int>("ProgramSubversion");

            if (major > programMajor)
                return false;
            if (major == programMajor && minor > programMinor)
                return false;

            return true;
        }

    }
	
}

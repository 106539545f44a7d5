/*
 * Registry that finds IObject types by scanning module folders and builds instances by short class
 * name. Folders must be registered with the static addModuleFolder before initialize, because
 * initialize scans them once and then fetches the model from the parameter bus. createObject looks
 * up the type, builds it with its parameterless constructor, runs initialize and adds the result
 * to that model. CObject.cloneSelf relies on the same lookup through a CREATE_OBJECT query.
 */
using telrara.Buses;
using telrara.Info;
using telrara.Modules;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace telrara.Objects
{
    public class CObjectFactory : CModuleController
    {
        private Dictionary<string, Type> _types = new Dictionary<string, Type>();


        public void initialize()
        {
            loadObjectTypes();

            // With no "Model" parameter the model stays null, and created objects are not added to
            // any model.
            _model = ParameterBus.getParameter<telrara.Model.IModel>("Model", null);
        }


        public IObject createObject(string className)
        {
            CCreateObjectArgs args = new CCreateObjectArgs(className);

            return createObject(args);
        }

        public IObject createObject(CCreateObjectArgs args)
        {
            if (args == null) return null;

            // An empty or unregistered name logs a warning and yields null.
            if (string.IsNullOrWhiteSpace(args.ClassName) || _types.ContainsKey(args.ClassName) == false)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CObjectFactory. Unknown class name: " + args.ClassName);
                return null;
            }

            IObject result = null;

            try
            {
                // Activator needs a parameterless constructor. Any exception is logged as a
                // warning and leads to a null result.
                result = (IObject)Activator.CreateInstance(_types[args.ClassName]);

            }
            catch (Exception ex)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CObjectFactory. Creating object error " + " Message: " + ex.Message);
            }
            
            if (result == null) return null;

            // initialize runs before the object is added, so the model receives it with its id and
            // properties in place.
            result.initialize();

            if(_model != null)
            {
                _model.addObject(result, true);
            }



            return result;
        }


        private void loadObjectTypes()
        {
            List<IObject> objects = new List<IObject>();
            CModuleEnumerator<IObject> enumerator = new CModuleEnumerator<IObject>();

            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "\nLoad Object types");

            foreach (string folder in _moduleFolders)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Scan folder " + folder);
                enumerator.scanFolder(folder, objects);
            }

            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Found modules: " + objects.Count.ToString());

            for (int i = 0; i < objects.Count; i++)
            {
                IObject obj = objects[i];

                if (obj != null)
                {
                    // Types are keyed by name without namespace, so when two types share a short
                    // name, the first one found is kept.
                    string className = obj.GetType().Name;

                    if (_types.ContainsKey(className) == false)
                    {
                        _types.Add(className, obj.GetType());
                    }
                }
            }
            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Found types: " + _types.Count.ToString());
        }

        /// <summary>
        /// Static, so every factory instance scans the same folders.
        /// </summary>
        protected static List<string> _moduleFolders = new List<string>();
        /// <summary>
        /// The token "exepath" is replaced by the entry assembly's folder; for example,
        /// "exepath\Modules" becomes that folder followed by "\Modules". With no entry assembly the
        /// text is kept as given. Repeated folders, compared after substitution, are ignored.
        /// </summary>
        public static void addModuleFolder(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName)) return;

            string exePath = string.Empty;
            Assembly assembly = Assembly.GetEntryAssembly();

            if (assembly != null)
            {
                exePath = Path.GetDirectoryName(assembly.Location);
                folderName = folderName.Replace(@"exepath", exePath);
            }

            if (_moduleFolders.Contains(folderName) == true) return;

            _moduleFolders.Add(folderName);
        }
    }
}

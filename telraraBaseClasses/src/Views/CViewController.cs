/*
 * Discovers view modules in registered folders, wires them to the model and UI components, and
 * relays model messages to them. initialize reads the model from ParameterBus and scans every
 * folder added by addModuleFolder for IView modules. It then initializes and links each view, and
 * finally subscribes to the messages for full updates and cursor changes. Folders must be
 * registered before initialize, because the list is read only there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Modules;
using telrara.Objects;
using telrara.Model;
using telrara.Buses;
using telrara.Info;
using telrara.Project;
using telrara.Executors;
using System.Reflection;

namespace telrara.Views
{
    public class CViewController : CModuleController
    {
        ////////////////////////////////////////////
        private List<IView> _views;
        /// <summary>
        /// Static, so it is shared by all controllers; filled by addModuleFolder.
        /// </summary>
        protected static List<string> _moduleFolders = new List<string>();
        ////////////////////////////////////////////
        public void initialize()
        {
                _model = ParameterBus.getParameter<IModel>("Model");
                _views = new List<IView>();
                loadingViews();
                activateViews();
                // Subscriptions come last, so the message handlers see the fully linked views.
                MessageBus.subscribeToMessage((int)MessageCode.UPDATE_ALL_VIEWS, onUpdateAllViews);
                MessageBus.subscribeToMessage((int)MessageCode.CURSOR_CHANGED, onCursorChanged);
        }
        ////////////////////////////////////////////
        private void loadingViews()
        {
            var enumerator = new CModuleEnumerator<IView>();
             ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "\nLoading Views");

             foreach (string folder in _moduleFolders)
             {

                 ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Scan folder "+folder);
                 enumerator.scanFolder(folder, _views);
             }

             // The logged count is the number of scanned folders.
             ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Found modules: "+_moduleFolders.Count.ToString());
        }
        ////////////////////////////////////////////
        public static void addModuleFolder(string folderName)
        {
            if(string.IsNullOrWhiteSpace(folderName))
            {
                return;
            }

            string exePath = string.Empty;
            if (System.Reflection.Assembly.GetEntryAssembly() != null)
            {
                exePath = System.Reflection.Assembly.GetEntryAssembly().Location;
            }
            string exeDir = System.IO.Path.GetDirectoryName(exePath);
            // Every occurrence of "exepath" is replaced by the directory of the entry executable;
            // for example, "exepath/Views" becomes that directory followed by "/Views".
            folderName = folderName.Replace("exepath", exeDir);
            // Duplicates are checked after the substitution.
            if(_moduleFolders.Contains(folderName))
            {
                return;
            }

            _moduleFolders.Add(folderName);
        }
        ////////////////////////////////////////////
        private void activateViews()
        {
            for (int index = 0; index < _views.Count; ++index)
            {
                IView currentView = _views[index];
                if (currentView != null)
                {
                    // initialize runs before Model is set, so a view cannot reach the model inside
                    // its initialize.
                    currentView.initialize();
                    currentView.Model = _model;

                    string[] componentsName = currentView.getComponentNames();
                    foreach (string name in componentsName)
                    {
                        // Each name is resolved by a GET_COMPONENT_BY_NAME query. A missing
                        // component arrives as null and is still passed on, so the view's type
                        // checks decide what to do with it.
                        var queryComponent = new CQuery((int)QueryCode.GET_COMPONENT_BY_NAME, "ComponentName", name);
                        MessageBus.sendQuery(queryComponent);
                        object obj = queryComponent.getParameter<object>("Component", null);
                        currentView.linkWithControl(obj);
                    }
                }
            }
        }
        ////////////////////////////////////////////
        private void onUpdateAllViews(object args)
        {
            // The IsModelChanged flag (true if unset) is saved and restored, so refreshing the
            // views cannot change it.
            bool isModified = ParameterBus.getParameter<bool>("IsModelChanged", true);

            for (int index = 0; index < _views.Count; ++index)
            {
                IView currentView = _views[index];
                if (currentView != null)
                {
                    currentView.update();
                }
            }
            ParameterBus.setParameter("IsModelChanged", isModified);
        }
        ////////////////////////////////////////////
        private void onCursorChanged(object args)
        {
            for (int index = 0; index < _views.Count; ++index)
            {
                // Only CCursorView subclasses receive cursor changes.
                CCursorView currentView = _views[index] as CCursorView;
                if (currentView != null)
                {
                    currentView.onCursorChanged();
                }
            }
        }
        ////////////////////////////////////////////
    }
}

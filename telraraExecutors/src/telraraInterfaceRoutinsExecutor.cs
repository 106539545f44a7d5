/*
 * Serves two WPF interface queries: finding a named element in the main window and localizing a
 * window's texts. Localization walks the element tree recursively. It replaces each string that
 * starts with "L_" by the text LocalizerBus returns for the rest of the string, and leaves every
 * other string alone.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Model;
using System;
using System.Windows;
using System.Windows.Controls;

namespace telrara.Executors
{
    public class telraraInterfaceRoutinsExecutor : CExecutor
    {
        /// <summary>
        /// Fetched from ParameterBus on first use in getComponentByName and then kept;
        /// localizeWindow uses the window passed in the query instead.
        /// </summary>
        private Window _mainWindow;

        public override void initialize()
        {
            base.initialize();
            addOperationCode((int)QueryCode.GET_COMPONENT_BY_NAME);
            addOperationCode((int)QueryCode.LOCALIZE_WINDOW);
        }

        public override bool isCreatable() { return true; }        

        public override void execute(IQuery query)
        {
            if (query == null) return;

            switch ((QueryCode)query.OperationCode)
            {
                case QueryCode.GET_COMPONENT_BY_NAME:
                    getComponentByName(query);
                    break;
                case QueryCode.LOCALIZE_WINDOW:
                    localizeWindow(query);
                    break;
            }
        }
        
        private void getComponentByName(IQuery query)
        {
            if (_mainWindow == null) _mainWindow = ParameterBus.getParameter<Window>("MainWindow");

            object obj = null;
            string cname = query.getParameter<string>("ComponentName");
            // FindName looks in the window's name scope, and if that finds nothing, a search of
            // the logical tree by name is tried. A null "Component" means neither search found it.
            obj = _mainWindow.FindName(cname);
            if (obj == null) obj = LogicalTreeHelper.FindLogicalNode(_mainWindow, cname);
            
            query.setParameter("Component", obj);
        }

        private void localizeWindow(IQuery query)
        {
            Window win = query.getParameter<Window>("Window", null);
            if (win == null) return;
            
            win.Title = localizeElementString(win.Title);
           
            setWPFControlLocalization(win);
        }

        /// <summary>
        /// Public, so any element subtree can be localized, not only a whole window. Each matching
        /// block below runs in turn and then all logical children are visited, so one element can
        /// pass through several blocks.
        /// </summary>
        public void setWPFControlLocalization(DependencyObject uiElement)
        {
            if (uiElement == null) return;

            Grid grid = uiElement as Grid;
            if (grid != null)
            {
                foreach (UIElement item in grid.Children)
                {
                    setWPFControlLocalization(item);
                }
            }

            DataGrid datagrid = uiElement as DataGrid;
            if (datagrid != null)
            {
                // DataGrid columns are reached here explicitly, and their string headers are
                // localized by the DataGridColumn block that follows.
                foreach (DataGridColumn col in datagrid.Columns)
                {
                    setWPFControlLocalization(col);
                }
            }

            DataGridColumn dgcol = uiElement as DataGridColumn;
            if (dgcol != null && dgcol.Header is string)
            {
                dgcol.Header = localizeElementString(dgcol.Header as string);
            }

            Control ctrl = uiElement as Control;
            if (ctrl != null)
            {
                // Text boxes are skipped so that their text is never rewritten.
                if (ctrl as TextBox == null)
                {
                    HeaderedItemsControl hictrl = uiElement as HeaderedItemsControl;
                    if (hictrl != null && hictrl.Header is string)
                    {
                        hictrl.Header = localizeElementString(hictrl.Header as string);
                    }

                    ContentControl cntctrl = uiElement as ContentControl;
                    // TabItem is skipped here; its string header is handled by the
                    // HeaderedContentControl block below.
                    if (cntctrl != null && (cntctrl as TabItem) == null)
                    {
                        object cnt = cntctrl.Content;
                        if (cnt != null)
                        {
                            // Only string content or a TextBlock's Text is localized; other
                            // content is left to the logical-children walk.
                            if (cnt is string)
                            {
                                cntctrl.Content = localizeElementString(cntctrl.Content as string);
                            }
                            else if (cnt is TextBlock)
                            {
                                TextBlock tb = cnt as TextBlock;
                                tb.Text = localizeElementString(tb.Text);
                            }
                        }
                        // The context menu is walked explicitly, and a null menu returns at once.
                        setWPFControlLocalization(cntctrl.ContextMenu);
                    }

                    HeaderedContentControl hcntctrl = uiElement as HeaderedContentControl;
                    if (hcntctrl != null && hcntctrl.Header is string)
                    {
                        hcntctrl.Header = localizeElementString(hcntctrl.Header as string);
                    }
                }
            }

            foreach (var item in LogicalTreeHelper.GetChildren(uiElement))
            {
                DependencyObject child = item as DependencyObject;
                if (child != null)
                {
                    setWPFControlLocalization(child);
                }
            }
        }

        /// <summary>
        /// Example: "L_Save" yields LocalizerBus.getL("Save"), while "Save", null and whitespace
        /// come back unchanged. The prefix match is case-sensitive.
        /// </summary>
        private string localizeElementString(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return str;

            string templStart = "L_";
            if (!str.StartsWith(templStart)) return str;

            string key = str.Substring(templStart.Length);

            return LocalizerBus.getL(key);
        }
    }
}

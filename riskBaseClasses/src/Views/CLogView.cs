/*
 * Shows log text sent over the MessageBus in a non-modal RskLogDialog. The dialog is created on
 * the first message and dropped when the user closes it. The message handlers move to the UI
 * thread, create the dialog if needed, and then add to its text or replace its last line;
 * onLogViewCommand only changes closing on a dialog that is already open. On close, the dialog's
 * text is kept in the static _last_log, and GET_LAST_LOG_STRING requests copy it into a
 * StringBuilder. Both statics are shared by every CLogView instance, so a title set through one
 * applies to dialogs opened by any.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Objects;
using telrara.Views;
using rsk.Controls;
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace rsk.Views
{
    public abstract class CLogView : CView
    {
        /// <summary>
        /// Holds the text of the last closed dialog; onMessage clears it when it opens a new
        /// dialog, so it stays empty while a dialog is open.
        /// </summary>
        private static string _last_log = string.Empty;

        /// <summary>
        /// An empty value means the localized ImportDataTitle is used instead.
        /// </summary>
        private static string _overrided_title = string.Empty;

        public override void initialize()
        {
            base.initialize();
            MessageBus.subscribeToMessage((int)MessageCode.LOG_VIEW_MESSAGE, onMessage);
            MessageBus.subscribeToMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, onLastStringMessage);
            MessageBus.subscribeToMessage((int)MessageCode.LOG_VIEW_COMMAND, onLogViewCommand);
            MessageBus.subscribeToMessage(MessageNames.GET_LAST_LOG_STRING, onGetLastLogStringMessage);
            // The title is stored even when no dialog is open, so onMessage applies it the next
            // time it creates one; an open dialog is renamed through its own dispatcher.
            MessageBus.subscribeToMessage((int)MessageCode.LOG_VIEW_SET_DIALOG_TITLE, (title) =>
            {
                _overrided_title = title.ToString();
                var dialog = _logDialog;
                if (dialog != null)
                {
                    dialog.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!string.IsNullOrEmpty(_overrided_title))
                            dialog.Title = _overrided_title;
                        else
                            dialog.Title = LocalizerBus.getL("ImportDataTitle");
                    }));
                }
            });
        }

        private void onGetLastLogStringMessage(object obj)
        {
            // The reply is written into the StringBuilder the sender passes in; any other argument
            // type is ignored.
            StringBuilder str_builder = obj as StringBuilder;
            if (str_builder != null)
                str_builder.AppendLine(_last_log);
        }

        private RskLogDialog _logDialog;
        public override void linkWithControl(object control)
        {
        }
        public void onMessage(object arg)
        {
            // Invoke is synchronous, so a sender on a worker thread waits until the text is shown.
            if (Application.Current.Dispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
            {
                Application.Current.Dispatcher.Invoke(new Action<object>(onMessage), arg);
                return;
            }
            string str = arg as string;
            if (str == null)
                return;
            if (_logDialog == null)
            {
                // A new dialog starts a new log, so the text kept from the previous one is thrown
                // away here.
                _last_log = string.Empty;
                _logDialog = new RskLogDialog();
                _logDialog.btnCancel.Visibility = Visibility.Collapsed;
                _logDialog.Closed += _logDialog_Closed;
                if (!string.IsNullOrEmpty(_overrided_title))
                    _logDialog.Title = _overrided_title;
                else
                    _logDialog.Title = LocalizerBus.getL("ImportDataTitle");

                _logDialog.Show();
            }
            if (!_logDialog.Dispatcher.CheckAccess())
            {
                _logDialog.Dispatcher.Invoke(new Action<object>(onMessage), arg);
                return;
            }
            lock (_logDialog)
            {
                // A message of the form Header:key;text sets the title from the localized key and
                // shows only the text. For example, Header:ExportTitle;Done gives the key
                // ExportTitle (from index 7 up to the semicolon) and the message Done. With no
                // semicolon, the whole string, prefix included, is added.
                if (str.StartsWith("Header:"))
                {
                    var index = str.IndexOf(';');
                    if (index > 0)
                    {
                        string rt = str.Substring(7, index - 7);
                        str = str.Substring(index + 1);
                        _logDialog.Title = LocalizerBus.getL(rt);
                    }
                }
                _logDialog.addMessage(str);
            }
        }

        public void onLogViewCommand(object arg)
        {
            CLogViewCommand command = arg as CLogViewCommand;
            if (command == null)
                return;
            // Commands that arrive before any message has opened the dialog are dropped, not
            // queued.
            if (_logDialog == null)
                return;
            if (!_logDialog.Dispatcher.CheckAccess())
            {
                _logDialog.Dispatcher.Invoke(new Action<object>(onLogViewCommand), arg);
                return;
            }
            _logDialog.setClosingEnabled(command.IsClosingEnabled);
        }

        public void onLastStringMessage(object arg)
        {
            if (Application.Current.Dispatcher.Thread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
            {
                Application.Current.Dispatcher.Invoke(new Action<object>(onLastStringMessage), arg);
                return;
            }
            string str = arg as string;
            if (str == null)
                return;
            if (_logDialog == null)
            {
                // Unlike onMessage, this path makes the main window the dialog's owner and keeps
                // the Cancel button. It also uses the default title rather than _overrided_title
                // and leaves _last_log untouched.
                Window owner = ParameterBus.getParameter<Window>("MainWindow");
                _logDialog = new RskLogDialog();
                _logDialog.Owner = owner;
                _logDialog.Closed += _logDialog_Closed;
                _logDialog.Title = LocalizerBus.getL("ImportDataTitle");
                _logDialog.Show();
            }
            if (!_logDialog.Dispatcher.CheckAccess())
            {
                _logDialog.Dispatcher.Invoke(new Action<object>(onLastStringMessage), arg);
                return;
            }
            lock (_logDialog)
            {
                _logDialog.setLastStringMessage(str);
            }
        }
        private void _logDialog_Closed(object sender, EventArgs e)
        {
            // The text is saved before the reference is cleared; the next message then builds a
            // fresh dialog.
            if (_logDialog != null)
                _last_log = _logDialog.LogString;
            _logDialog = null;
        }
    }
}

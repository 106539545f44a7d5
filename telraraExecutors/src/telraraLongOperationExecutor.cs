/*
 * Disables the main window while a long operation runs, and enables it again on the end query or
 * when a 30-second timer elapses. Progress and live messages that arrive while the timer runs
 * restart it, so the window stays locked as long as such messages keep coming less than 30 seconds
 * apart.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Model;
using System;
using System.Timers;
using System.Windows;

namespace telrara.Executors
{
    public class telraraLongOperationExecutor : CExecutor
    {
        private Timer _unlockTimer;

        public override void initialize()
        {
            base.initialize();
            _unlockTimer = new Timer();
            // 30000 ms, that is 30 seconds without a live or progress message before the window is
            // unlocked.
            _unlockTimer.Interval = 30000;
            _unlockTimer.Enabled = false;
            _unlockTimer.Elapsed += _unlockTimer_Elapsed;
            addOperationCode((int)QueryCode.SET_LONG_OPERATION_START);
            addOperationCode((int)QueryCode.SET_LONG_OPERATION_END);
            MessageBus.subscribeToMessage((int)MessageCode.LONG_OPERATION_LIVE_MESSAGE, onLongOperationMessage);
            MessageBus.subscribeToMessage((int)MessageCode.SHOW_PROGRESS, onLongOperationMessage);
            MessageBus.subscribeToMessage((int)MessageCode.LONG_OPERATION_LIVE_MESSAGE, onLongOperationMessage);
            MessageBus.subscribeToMessage((int)MessageCode.LONG_OPERATION_LIVE_MESSAGE, onLongOperationMessage);
        }

        private void onLongOperationMessage(object arg)
        {
            // Acts only while a long operation is active; switching Enabled off and on restarts
            // the countdown from the full interval.
            if (_unlockTimer.Enabled)
            {
                _unlockTimer.Enabled = false;
                _unlockTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, which is why endLongOperation moves to the window's
        /// dispatcher.
        /// </summary>
        private void _unlockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _unlockTimer.Enabled = false;
            endLongOperation(null);
        }

        public override bool isCreatable() { return true; }

        public override void execute(IQuery query)
        {
            if (query == null) return;

            switch ((QueryCode)query.OperationCode)
            {
                case QueryCode.SET_LONG_OPERATION_START:
                    startLongOperation(query);
                    break;
                case QueryCode.SET_LONG_OPERATION_END:
                    endLongOperation(query);
                    break;
            }
        }

        private void startLongOperation(IQuery query)
        {
            Window win = ParameterBus.getParameter<Window>("MainWindow");
            if (win == null) return;

            // The query can come from any thread, so the call is re-run synchronously on the UI
            // thread, as WPF requires for setting IsEnabled.
            if (!win.Dispatcher.CheckAccess())
            {
                win.Dispatcher.Invoke(new Action<IQuery>(startLongOperation), query);
                return;
            }

            win.IsEnabled = false;
            // The timer starts only after the window has been disabled on the UI thread.
            _unlockTimer.Enabled = true;
        }
        
        private void endLongOperation(IQuery query)
        {
            Window win = ParameterBus.getParameter<Window>("MainWindow");
            if (win == null) return;

            if (!win.Dispatcher.CheckAccess())
            {
                win.Dispatcher.Invoke(new Action<IQuery>(endLongOperation), query);
                return;
            }

            win.IsEnabled = true;
            _unlockTimer.Enabled = false;
        }
    }
}

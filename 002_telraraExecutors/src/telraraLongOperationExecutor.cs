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
            _unlockTimer.Interval = 30000;
            _unlockTimer.Enabled = false;
            _unlockTimer.Elapsed += _unlockTimer_Elapsed;
            addOperationCode(Query.START_LONG_OPERATION);
            addOperationCode(Query.END_LONG_OPERATION);
            MessageBus.subscribeToMessage((int)Message.UPDATING_DOWNLOADINGPROGRESS, onLongOperationMessage);
            MessageBus.subscribeToMessage((int)Message.PROGRESS, onLongOperationMessage);
            MessageBus.subscribeToMessage((int)Message.EXPORTINGEXPORTINGPROGRESS, onLongOperationMessage);
            MessageBus.subscribeToMessage((int)Message.LOADINGMODELPROGRESS, onLongOperationMessage);
        }

        private void onLongOperationMessage(object arg)
        {
            if (_unlockTimer.Enabled)
            {
                _unlockTimer.Enabled = false;
                _unlockTimer.Enabled = true;
            }
        }

        private void _unlockTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _unlockTimer.Enabled = false;
            endLongOperation(null);
        }

        public override bool isCreatable() { return true; }

        public override void execute(IQuery query)
        {
            if (query == null) return;

            switch ((Query)query.OperationCode)
            {
                case Query.START_LONG_OPERATION:
                    startLongOperation(query);
                    break;
                case Query.END_LONG_OPERATION:
                    endLongOperation(query);
                    break;
            }
        }

        private void startLongOperation(IQuery query)
        {
            Window win = ParameterBus.getParameter<Window>("MainWindow");
            if (win == null) return;

            if (!win.Dispatcher.CheckAccess())
            {
                win.Dispatcher.Invoke(new Action<IQuery>(startLongOperation), query);
                return;
            }

            win.IsEnabled = false;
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

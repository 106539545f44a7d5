/*
 * Runs the risk calculation for the current scenario from a button or menu item, after licence
 * checks that close the main window when they fail. The calculation query goes to the message bus
 * on a background task while a progress dialog is shown. When the query ends, even by exception,
 * the dialog is closed and DataCalculated is broadcast on the dialog's thread. A separate menu
 * item recalculates the evacuation start time, and the tool re-enables itself whenever
 * DataNotCalculated arrives.
 */
using System;
using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Helpers;
using telrara.Instruments;
using telrara.Objects;
using System.Windows;
using System.Windows.Controls;
using rsk.Objects;
using System.Security;
using System.Security.AccessControl;
using System.Security.Claims;
using System.Security.Principal;
using System.Windows.Threading;
using System.Threading.Tasks;

namespace rsk.Instruments
{
    public class rskCalculateRiskInstrument: CPushButtonInstrument
    {
        MenuItem _mnuCalculateStartTime;

        public override void initialize()
        {
            base.initialize();

            addComponentName("mnuCalculateRisk");
            addComponentName("btnCalculateRisk");
            addComponentName("mnuCalculateStartTime");

            setToolTip("CalculateRisk");
            setHotKeyToolTip("Ctrl+C");

            // The subscription is made once, at initialization. Each DataNotCalculated message
            // then re-enables the tool through onDataWasImported.
            MessageBus.subscribeToMessage((int)MessageType.DataNotCalculated, onDataWasImported);
        }
        public override void linkWithControl(object control)
        {
            // Once a button has been linked, any MenuItem passed in is wired to the start-time
            // handler and the method returns without the base link. Before that, and for controls
            // that are not menu items, base linking applies.
            if (_linkedButton != null)
            {
                MenuItem mnu = control as MenuItem;
                if (mnu != null)
                {
                    mnu.Click += new RoutedEventHandler(_mnuCalculateStartTime_Click);
                    return;
                }
            }
            base.linkWithControl(control);
        }

        void _mnuCalculateStartTime_Click(object sender, RoutedEventArgs e)
        {
            // If the model has no IEvacuationStartTimeDetect, the click does nothing, not even a
            // view refresh.
            var start = _model.getFirstObject<IEvacuationStartTimeDetect>() as IEvacuationStartTimeDetect;
            if (start != null)
            {
                start.CalculateTimeReachThresholdValue();
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, this);
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void select()
        {
            base.select();

            // ограничение для версии Trial
            if ((Enigma_IDE64.EP_TrialDaysLeft() <= 0) && (Enigma_IDE64.EP_RegKeyDaysLeft() <= 0) || !Enigma_IDE64.EP_CheckupIsEnigmaOk())
            {
                {
                    // Because && binds before ||, this runs when both the trial days and the
                    // registration-key days are at or below zero, or when the integrity check
                    // fails. The main window is closed and no calculation starts; if there is no
                    // MainWindow parameter, the method simply returns.
                    var window = ParameterBus.getParameter<Window>("MainWindow", null);
                    if (window == null) return;
                    window.Close();
                    return;
                }
            }

            var obj = getCurrentObject();
            // A null current object, or one that is not a scenario, leaves scenario null. The
            // query then goes out without a Scenario parameter.
            IScenario scenario = obj != null ? obj.getObjectCast<IScenario>() : null;
            var progressDialog = new ProgressDialog();
            try
            {
                progressDialog.setMessage("Выполняется расчёт");
                progressDialog.SetAction(() =>
                {
                    {
                        progressDialog.setProgress(0);

                        progressDialog.Show();

                        // The query runs on a thread-pool task so the shown dialog stays
                        // responsive. The ProgressBarHelper passed under "ProgressBarHelper" is
                        // what the handler receives for reporting progress.
                        Task.Factory.StartNew(() =>
                        {
                            using (var progressBarHelper
                                = new ProgressBarHelper(1, 0, 100, progressDialog))
                            {
                                CQuery cmd = new CQuery((int)CommandType.ExecCalcRisk, "ProgressBarHelper", progressBarHelper);
                                cmd.setParameter("IsOpenCvSharpExternDLLOneShow", true);
                                cmd.setParameter("IsDebugPeopleControl", true);
                                if (scenario != null)
                                    cmd.setParameter("Scenario", scenario);

                                try
                                {
                                    MessageBus.sendQuery(cmd);
                                }
                                finally
                                {
                                    // The dialog and the bus message are handled through the
                                    // dialog's Dispatcher because WPF windows may only be touched
                                    // on their owning thread. Being in finally, this also happens
                                    // when sendQuery throws.
                                    progressBarHelper.ProgressDlg.Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
                                    {
                                        progressDialog.Close();
                                        MessageBus.sendMessage((int)MessageType.DataCalculated, null);
                                    }));
                                }
                            }
                        });
                    }
                });
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Handles DataNotCalculated by re-enabling the tool; the sender is ignored.
        /// </summary>
        private void onDataWasImported(object sender)
        {
            setEnabled(true);
        }
    }
}

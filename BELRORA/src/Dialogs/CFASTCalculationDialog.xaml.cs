/*
 * Modal progress window for a CFAST run that mirrors its progress bar on the taskbar. It
 * coordinates closing with the calculation through two flags. OnCalculationComplete may be called
 * from a worker thread and is marshalled to the UI thread. It marks the run complete, turns the
 * cancel button into a close button, disposes ProgressCalculation and clears the taskbar progress.
 * While the run is still going, the Cancel button and the window's close button both ask for
 * confirmation. If the user confirms, OnCancelCalculaton is raised. DialogResult is true only when
 * the run completed and the shared cancel flag is not set.
 */
using telrara.Helpers;
using System;
using System.Diagnostics;
using System.Windows;

namespace BELRORA.Dialogs
{
    public partial class CFASTCalculationDialog : Window
    {
        public delegate void OnCancelCalculatonHandler();

        private bool _calculation_complete = false;
        private bool _calculation_canceled = false;
        private bool CancelHandled = false;
        /// <summary>
        /// Captured once at construction, so taskbar progress is shown on the process's main
        /// window, not on this dialog.
        /// </summary>
        IntPtr hwnd = Process.GetCurrentProcess().MainWindowHandle;
        public BELRORA.Helpers.CProgressCalculation ProgressCalculation;
        public OnCancelCalculatonHandler OnCancelCalculaton;

        public CFASTCalculationDialog()
        {
            InitializeComponent();
            // The native handle exists only after SourceInitialized, and the style change needs
            // it.
            this.SourceInitialized += (x, y) => { this.HideMinimizeAndMaximizeButtons(); };
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CancelHandled = true;
            if (_calculation_complete == false)
            {
                var result = MessageBox.Show("Отменить расчёт?", "Предупреждение", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    e.Handled = true;
                    return;
                }
                // Recording the cancellation here lets Window_Closing skip its second prompt when
                // Close runs below.
                _calculation_canceled = true;
            }

            this.Close();
        }

        public void OnCalculationComplete()
        {
            if (this.Dispatcher.CheckAccess() == false)
            {
                this.Dispatcher.Invoke(OnCalculationComplete);
                return;
            }

            this.btnCancel.Content = "Закрыть";
            _calculation_complete = true;
            ProgressCalculation.Dispose();
            TaskbarProgress.Reset(hwnd);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.CancelHandled)
            {
                this.CancelHandled = false;
            }

            // This branch is reached only when the window is closed another way during a run, for
            // example from the title bar. Answering No keeps it open.
            if (_calculation_canceled == false && _calculation_complete == false)
            {
                var result = MessageBox.Show("Отменить расчёт?", "Предупреждение", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Fires whether the close came from the button or elsewhere, as long as the run had
            // not finished.
            if (_calculation_complete == false)
                this.OnCancelCalculaton?.Invoke();

            this.DialogResult = BELRORA.Helpers.CProgressCalculation.CancelCalculation == false && _calculation_complete == true;

            TaskbarProgress.Reset(hwnd);
        }

        /// <summary>
        /// Forwarded as a fraction of 100, so the bar is expected to range from 0 to 100. Updates
        /// after completion are ignored, leaving the reset taskbar state.
        /// </summary>
        private void ProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_calculation_complete == false)
                TaskbarProgress.SetValue(hwnd, e.NewValue, 100);
        }
    }
}

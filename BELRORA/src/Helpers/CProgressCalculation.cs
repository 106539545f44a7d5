/*
 * Drives a WPF ProgressBar through nested stages of a calculation. The root instance spans the
 * bar's whole range as a single step. Each sub-calculation starts from the bar's current value and
 * takes the parent's current step width, either split into equal steps or scaled by a factor. Step
 * moves the bar by one step width, capped at the stage's maximum, and Dispose jumps the bar to
 * that maximum to close the stage. Calls from other threads are marshalled to the UI thread, and
 * the static CancelCalculation flag is shared by every instance and cleared only by the public
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System;

namespace BELRORA.Helpers
{
    public class CProgressCalculation : IDisposable
    {
        private ProgressBar progressBar;

        /// <summary>
        /// Upper bound for this stage: Step never passes it, and Dispose sets the bar to it.
        /// </summary>
        private double ProgressMaximum;

        public static bool CancelCalculation;

        /// <summary>
        /// Bar units added by each Step call.
        /// </summary>
        private double _step;
        /// <summary>
        /// Steps still expected in this stage; Step decrements it and RecalcStep divides the
        /// remaining distance by it.
        /// </summary>
        private int _steps;

        public CProgressCalculation(ProgressBar progressBar, double minimum, double maximum)
        {
            this.progressBar = progressBar;
            progressBar.Minimum = minimum;
            progressBar.Maximum = maximum;
            this.ProgressMaximum = maximum;
            _step = maximum - minimum;
            progressBar.Value = minimum;
            _steps = 1;
            CancelCalculation = false;
        }

        /// <summary>
        /// Splits the parent's current step into equal parts, starting at the bar's present value.
        /// Example: parent step 30 with the bar at 10 and steps 3 gives maximum 40 and step 10.
        /// Zero or negative steps give a step of 0, so Step leaves the bar where it is.
        /// </summary>
        private CProgressCalculation(CProgressCalculation progressCalculation, int steps) 
        {
            this.progressBar = progressCalculation.progressBar;
            ProgressMaximum = progressBar.Value + progressCalculation._step;
            _step = steps > 0 ? progressCalculation._step / steps : 0.0;
            _step = Math.Max(0, _step);
            _steps = steps;
        }

        /// <summary>
        /// Covers max_koeff of the parent's step as one step. Example: parent step 30 with the bar
        /// at 10 and factor 0.5 gives maximum 25 and step 15. A negative factor clamps the step to
        /// 0.
        /// </summary>
        private CProgressCalculation(CProgressCalculation progressCalculation, double max_koeff)
        {
            this.progressBar = progressCalculation.progressBar;
            ProgressMaximum = progressBar.Value + progressCalculation._step * max_koeff;
            _step = ProgressMaximum - progressBar.Value;
            _step = Math.Max(0, _step);
            _steps = 1;
        }

        public void Step()
        {
            // Off the UI thread, the call repeats itself on the main thread and waits for it, so
            // the bar is only touched there.
            if (!CCommonFunctions.IsMainThread())
            {
                CCommonFunctions.RunInMainThreadWait(() =>
                {
                    Step();
                });
            }
            else
            {
                _steps--;
                // Min keeps rounding or extra calls from pushing the bar past this stage's maximum
                // into the parent's next stage.
                UpdateProgress(Math.Min(ProgressMaximum, progressBar.Value + _step));
            }
        }

        public CProgressCalculation CreateSubProgressCalculation(int steps)
        {
            CProgressCalculation progressCalculation = null;
            if (!CCommonFunctions.IsMainThread())
            {
                CCommonFunctions.RunInMainThreadWait(() =>
                {
                    progressCalculation = this.CreateSubProgressCalculation(steps);
                });
            }
            else
            {
                progressCalculation = new CProgressCalculation(this, steps);
            }
            return progressCalculation;
        }

        public CProgressCalculation CreateSubProgressCalculation(double max_koeff)
        {
            CProgressCalculation progressCalculation = null;
            if (!CCommonFunctions.IsMainThread())
            {
                CCommonFunctions.RunInMainThreadWait(() =>
                {
                    progressCalculation = this.CreateSubProgressCalculation(max_koeff);
                });
            }
            else
            {
                progressCalculation = new CProgressCalculation(this, max_koeff);
            }
            return progressCalculation;
        }

        /// <summary>
        /// Does nothing without a bar; from another thread it re-enters through a synchronous
        /// Dispatcher.Invoke.
        /// </summary>
        private void UpdateProgress(double new_value)
        {
            if (progressBar == null)
                return;
            if (!progressBar.Dispatcher.CheckAccess())
            {
                progressBar.Dispatcher.Invoke(new Action<double>(UpdateProgress), new object[] { new_value });
                return;
            }
            progressBar.Value = new_value;
        }

        /// <summary>
        /// Moves the bar to the stage maximum however many Step calls were made, so the next stage
        /// starts from a known point.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            CCommonFunctions.RunInMainThreadWait(() =>
            {
                progressBar.Value = ProgressMaximum;
            });
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        internal void RecalcStep()
        {
            if (!progressBar.Dispatcher.CheckAccess())
            {
                progressBar.Dispatcher.Invoke(new Action(RecalcStep));
                return;
            }
            // Spreads the distance left over the steps left. Example: maximum 40, value 25 and
            // _steps 3 give a step of 5.
            _step = (ProgressMaximum - progressBar.Value) / _steps;
        }
    }
}

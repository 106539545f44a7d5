/*
 * Keeps a progress value that runs from Current to Maximum in Count equal steps, sends it to
 * TaskbarProgress for the process main window, and shows it in an optional ProgressDialog. A
 * parent can create a child helper that covers its next step, or a range up to a given maximum,
 * and the child reports to the same dialog. When the child is disposed it jumps to its Maximum and
 * passes its Current back to the parent, which then splits the range that is left over the steps
 * not yet taken.
 */
using System;
using System.Linq;

namespace telrara.Controls
{
  public class ProgressBarHelper : IDisposable
  {
    public delegate void OnDisposeDelegate(ProgressBarHelper progressBarHelper);

    private OnDisposeDelegate OnDisposeHandler;

    private double _step;
    private int _count;
    public ProgressDialog ProgressDlg { get; set; }
    public double Current { get; set; }
    public double Maximum { get; set; }
    public int Count { get; set; }

    public double GetStep()
    {
      return _step;
    }

    /// <summary>
    /// Read once, when the helper is created, from the process's main window.
    /// </summary>
    private IntPtr hwnd = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
    
    public void Step()
    {
      _count++;
      Current += _step;
      Current = Math.Min(Current, Maximum);

      UpdateProgress();
    }

    public void ManualStep(double progress)
    {
      Current += progress;
      // The steps that remain share the range that remains. With Max 100, Count 4 and one Step
      // taken, Current is 25; ManualStep(35) makes it 60, and the step becomes 40/3 ≈ 13.33.
      _step = MakeStep(Count - _count);
      Current = Math.Min(Current, Maximum);

      UpdateProgress();
    }

    private void UpdateProgress()
    {
      Helpers.TaskbarProgress.SetValue(hwnd, Current, 100);
      // The taskbar scale is fixed at 100 and does not follow Maximum.
      if (Current >= 100)
      {
        Helpers.TaskbarProgress.Reset(hwnd);
      }
      if (ProgressDlg == null)
      {
        return;
      }
      if (!ProgressDlg.Dispatcher.CheckAccess())
      {
        // Runs itself again, synchronously, on the dialog's thread.
        ProgressDlg.Dispatcher.Invoke(new Action(UpdateProgress));
        return;
      }
      ProgressDlg.setProgress((int)Current);
    }

    public void Dispose()
    {
      // A child ends exactly at its parent's step boundary before it passes its value back.
      Current = Maximum;
      UpdateProgress();
      if (OnDisposeHandler != null)
      {
        OnDisposeHandler(this);
      }
    }

    protected void OnDispose(ProgressBarHelper progressBarHelper)
    {
      Current = progressBarHelper.Current;
      _step = MakeStep(Count - _count);
      // Unsubscribes, so each child updates its parent only once.
      progressBarHelper.OnDisposeHandler -= new OnDisposeDelegate(OnDispose);
    }

    public ProgressBarHelper(int count = 1, double current = 0, double maximum = 100, ProgressDialog progressBarHelper = null)
    {
      Count = count;
      Current = current;
      Maximum = maximum;
      ProgressDlg = progressBarHelper;
      Helpers.TaskbarProgress.SetValue(hwnd, Current, 100);
      _step = MakeStep(Count);
    }

    private double MakeStep(int count)
    {
      // With Maximum 100, Current 20 and count 4 the step is 20; a count of zero or less gives 0.
      double result = count > 0 ? (Maximum - Current) / count : 0;
      result = Math.Max(0, result);
      return result;
    }

    public ProgressBarHelper CreateSubProgressBarHelper(int count)
    {
      // The child's range is exactly the parent's next step.
      ProgressBarHelper progressBarHelper = new ProgressBarHelper(count, Current, Current + _step, ProgressDlg);
      progressBarHelper.OnDisposeHandler += OnDispose;
      return progressBarHelper;
    }

    public ProgressBarHelper CreateSubProgressBarHelper(int count, double maximum)
    {
      ProgressBarHelper progressBarHelper = new ProgressBarHelper(count, Current, maximum, ProgressDlg);
      progressBarHelper.OnDisposeHandler += OnDispose;
      return progressBarHelper;
    }
  }
}

/*
 * A window that shows a message and a progress value. It is its own DataContext, so ProgressValue
 * raises PropertyChanged for the bound markup. setProgress filters what comes in: changes smaller
 * than 1 are dropped, and so are lower values unless the value is 0, so progress only rises except
 * for a reset to 0.
 */
using System.ComponentModel;
using System.Windows;
using telrara.Buses;
using telrara.Info;

namespace telrara.Controls
{
  /// <summary>
  /// Interaction logic for ProgressDialog.xaml
  /// </summary>
  public partial class ProgressDialog : Window, IProgressDialog, INotifyPropertyChanged
  {

    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
        PropertyChanged(this, eventArgs);
      }
    }

    public double ProgressValue
    {
      get { return _progressValue; }
      set
      {
        if (_progressValue == value)
          return;
        _progressValue = value;
        OnPropertyChanged("ProgressValue");
      }
    }
    private double _progressValue = 0;

    public ProgressDialog()
    {
      InitializeComponent();
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      // CenterOwner depends on this owner, which is looked up in ParameterBus under "MainWindow".
      Owner = ParameterBus.getParameter<Window>("MainWindow", null);
      DataContext = this;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Once the window has loaded, asks through the message bus for it to be localized.
      MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);
    }

    public void setMessage(string message)
    {
      lblMessage.Content = message;
    }

    public void setProgress(int progress)
    {
      double newProgress = progress;
      if (System.Math.Abs(newProgress - ProgressValue) < 1) //Прогресс бар не реагировал на изменения меньше 1. Так как инициализация около двух раз может привести к увеличению, то добавим условие не оно.
      {
        return;
      }
      // At 40, setProgress(30) is ignored, but setProgress(0) resets the value to 0.
      if (progress != 0 && newProgress < ProgressValue) //Если это не инициализация, то значение должно только возрастать.
      {
        return;
      }
      ProgressValue = newProgress;
    }

    public double getProgress()
    {
      return ProgressValue;
    }

    public int Progress { get; set; }

    delegate void UpdateProgressBarDelegate(DependencyProperty dp, object value);
    public void SetAction(System.Action action)
    {
      // Runs the action directly on the calling thread.
      action();
    }
  }
}

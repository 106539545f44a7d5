/*
 * Shows every unhandled exception as a warning message box with only its message, whether it is
 * raised on the WPF dispatcher or on any thread of the application domain.
 */
using System;
using System.Windows;



namespace BELRORA
{
  using System.Windows.Threading;

  public class App : System.Windows.Application
  {
    public App()
    {

      Current.DispatcherUnhandledException += this.Current_DispatcherUnhandledException;
      AppDomain.CurrentDomain.UnhandledException += this.CurrentDomain_UnhandledException;
    }



    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      this.ShowErrorMessage(e.ExceptionObject as Exception);
    }

    private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      // Marking a dispatcher exception handled stops WPF from ending the application, so the user
      // can go on after the message.
      e.Handled = true;
      this.ShowErrorMessage(e.Exception);
    }

    private void ShowErrorMessage(Exception e)
    {
      MessageBox.Show(e.Message, "BELRORA", MessageBoxButton.OK, MessageBoxImage.Exclamation);
    }




  }
}

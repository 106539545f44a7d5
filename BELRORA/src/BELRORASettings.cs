/*
 * Settings window that edits six program options: three flags and the executable paths for FDS,
 * the SMV viewer and CFAST. Each backing field is read from ConfigBus when the window is created,
 * and the window binds to itself. Browse buttons go through OpenFile and set the path properties,
 * which raise PropertyChanged so the bound controls update. In this code, edits reach ConfigBus
 * only in the OK handler, which writes all six values back under the same keys and closes the
 * window with a positive result.
 */
using telrara.Buses;
namespace BELRORA
{
  using System.Windows;
  using System;
  using Microsoft.Win32;
  using System.Windows.Threading;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;

  /// <summary>
  /// Логика взаимодействия для BELRORASettings.xaml
  /// <bool, string, string, string>
  /// bool, true, если программа использует SMV
  /// первая str - путь к FDS
  /// вторая str - путь к SMVViewer
  /// третяя str - путь к CFAST
  /// </summary>
  public partial class BELRORASettings : Window, INotifyPropertyChanged
  {
    #region Свойства

    /// <summary>
    /// Field initializers run before the constructor, so each new window starts from the stored
    /// values; the second argument is the default passed to ConfigBus.
    /// </summary>
    private bool _IsExtendedMode = ConfigBus.getParameter("IsExtendedMode", false);

    public bool IsExtendedMode
    {
      get { return _IsExtendedMode; }
      set { SetProperty(ref _IsExtendedMode, value); }
    }

    private bool _IsDrawFDSProject = ConfigBus.getParameter("IsDrawFDSProject", false);

    public bool IsDrawFDSProject
    {
      get { return _IsDrawFDSProject; }
      set { SetProperty(ref _IsDrawFDSProject, value); }
    }

    private bool _IsSetTEND_0_For_SMV_Generate = ConfigBus.getParameter("IsSetTEND_0_For_SMV_Generate", false);

    public bool IsSetTEND_0_For_SMV_Generate
    {
      get { return _IsSetTEND_0_For_SMV_Generate; }
      set { SetProperty(ref _IsSetTEND_0_For_SMV_Generate, value); }
    }

    /// <summary>
    /// The stored key "FDSExeName" differs from the property name, and OK_Button_Click must write
    /// under this same key.
    /// </summary>
    private string _FDSExe = ConfigBus.getParameter("FDSExeName", "");

    public string FDSExe
    {
      get { return _FDSExe; }
      set { SetProperty(ref _FDSExe, value); }
    }

    private string _SMVViewerExe = ConfigBus.getParameter("SMVViewerExe", "");

    public string SMVViewerExe
    {
      get { return _SMVViewerExe; }
      set { SetProperty(ref _SMVViewerExe, value); }
    }

    private string _CFASTExe = ConfigBus.getParameter("CFASTExeName", "");

    public string CFASTExe
    {
      get { return _CFASTExe; }
      set { SetProperty(ref _CFASTExe, value); }
    }


    /// <summary>
    /// new example: https://codereview.stackexchange.com/questions/140512/can-the-inotifypropertychanged-boilerplate-be-simplified
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// object.Equals also covers null strings, so setting the same value again raises no event and
    /// returns false. CallerMemberName fills in the property name, for example "FDSExe" when called
    /// from that setter.
    /// </summary>
    public virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
      if (object.Equals(storage, value)) return false;

      storage = value;
      this.RaisePropertyChanged(propertyName);
      return true;
    }

    public void RaisePropertyChanged([CallerMemberName]string propertyName = null)
    {
      // The null-conditional call allows the event to be raised when it has no subscribers.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    /// <summary>
    /// Конструктор класса
    /// </summary>
    public BELRORASettings()
    {
      this.InitializeComponent();
      // Bindings in the XAML resolve against this window's own properties.
      this.DataContext = this;
    }

    private void OpenFDSFile_Click(object sender, RoutedEventArgs e)
    {
      string path;
      
      // This filter lists only files named fds.exe.
      if (this.OpenFile("fds.exe", out path))
      {
        this.FDSExe = path;
      }
    }

    private void OpenSMVViewerExeFile_Click(object sender, RoutedEventArgs e)
    {
      string path;

      // Any executable is accepted for the viewer.
      if (this.OpenFile("*.exe", out path))
      {
        this.SMVViewerExe = path;
      }
    }

    private void OpenCFASTFile_Click(object sender, RoutedEventArgs e)
    {
      string path;

      if (this.OpenFile("CFAST.exe", out path))
      {
        this.CFASTExe = path;
      }
    }

    /// <summary>
    /// With filter "CFAST.exe" the dialog filter becomes "Файл EXE|CFAST.exe". The method returns
    /// true only when the user confirms a file; on cancel, path stays null.
    /// </summary>
    private bool OpenFile(string filter, out string path)
    {
      path = null;
      OpenFileDialog dlg = new OpenFileDialog();
      dlg.DefaultExt = filter;
      dlg.Filter = "Файл EXE|" + filter;

      // ShowDialog returns a nullable bool, and both null and false mean the dialog was dismissed.
      Nullable<bool> result = dlg.ShowDialog();

      if (result.HasValue && result.Value)
      {
        path = dlg.FileName;
      }

      return path != null;
    }

    /// <summary>
    /// Обработка нажатия на кнопку "ОК"
    /// </summary>
    /// <param name="sender"> Объект, генерировавший событие </param>
    /// <param name="e"> Аргумент события </param>
    private void OK_Button_Click(object sender, RoutedEventArgs e)
    {
      ConfigBus.setParameter("IsExtendedMode", this.IsExtendedMode);
      ConfigBus.setParameter("IsDrawFDSProject", this.IsDrawFDSProject);
      ConfigBus.setParameter("FDSExeName", this.FDSExe);
      ConfigBus.setParameter("SMVViewerExe", this.SMVViewerExe);
      ConfigBus.setParameter("CFASTExeName", this.CFASTExe);
      ConfigBus.setParameter("IsSetTEND_0_For_SMV_Generate", this.IsSetTEND_0_For_SMV_Generate);

      // A true DialogResult tells the caller of ShowDialog that the settings were saved.
      this.DialogResult = true;
      this.Close();
    }
  }
}

using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace rsk.Data
{
  public class FDSDeviceData: INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Assigns and raises PropertyChanged only when object.Equals says the value differs. The
    /// return value tells whether that happened.
    /// </summary>
    public virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName]String propertyName = null)
    {
      if (object.Equals(storage, value)) return false;
      storage = value;
      this.RaisePropertyChanged(propertyName);
      return true;
    }

    public void RaisePropertyChanged([CallerMemberName]String propertyName = null)
    {
      // With no subscribers, nothing is raised.
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Имя устройства по которому строится график
    /// </summary>
    public string Quantity { get; set; } = string.Empty;

    /// <summary>
    /// Текст для спецификации расчета
    /// </summary>
    public string SPEC_ID { get; set; } = string.Empty;

    /// <summary>
    /// Максимальное значение параметра
    /// </summary>
    public double MaxParameterValue { get; set; }

    /// <summary>
    /// Признак инверсии параметра
    /// </summary>
    public bool IsInverse { get; set; }

    /// <summary>
    /// Русское описание параметра для ведомости
    /// </summary>
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// Only this property notifies. The auto-properties above change without raising
    /// PropertyChanged, so bindings to them do not refresh on assignment.
    /// </summary>
    private bool _IsUseMaxParameterValue = true;
    /// <summary>
    /// Использовать максимальное значение параметра
    /// </summary>
    public bool IsUseMaxParameterValue
    {
      get { return _IsUseMaxParameterValue; }
      set
      {
        SetProperty(ref _IsUseMaxParameterValue, value);
      }
    }    
  }
}

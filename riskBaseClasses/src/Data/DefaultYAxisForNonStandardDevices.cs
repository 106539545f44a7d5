/*
 * Provides a catalogue of FDS device quantities. Each entry pairs a quantity name with a Russian
 * description and unit, and with its maximum-value settings. The static list is built once, on
 * first use of the class. Values returns that same list every time, so the entries act as shared
 * process-wide defaults rather than per-caller copies. Nothing in the class changes the list after
 * it is built.
 */
using System.Collections.Generic;

namespace rsk.Data
{
  public static class DefaultYAxisForNonStandardDevices
  {
    /// <summary>
    /// Returns the stored list itself, not a copy. Adding, removing or reordering entries, or
    /// changing a property of one of its FDSDeviceData objects, alters what every later caller
    /// sees. readonly on the field guards only the reference, not the list contents.
    /// </summary>
    public static List<FDSDeviceData> Values
    {
      get
      {
        return _values;
      }
    }

    #region Дефолтовые устройства FDS

    /// <summary>
    /// Holds 27 entries in a fixed order that is not strictly alphabetical: HRR follows NET HEAT
    /// FLUX, and EXTINCTION COEFFICIENT follows MASS FRACTION. Any lookup by position relies on
    /// this order. LAYER HEIGHT is the only entry with a non-zero MaxParameterValue (1.7) and with
    /// IsInverse set; all others have 0 and false. Every entry sets IsUseMaxParameterValue to true
    /// and leaves SPEC_ID at its empty-string default. Quantity values are all distinct, but
    /// EXTINCTION COEFFICIENT and SHOOT EXTINCTION COEFFICIENT share one Description, so
    /// Description alone does not identify an entry.
    /// </summary>
    private static readonly List<FDSDeviceData> _values = new List<FDSDeviceData>()
    {
      new FDSDeviceData()
      {
        // Assigning IsUseMaxParameterValue = true here goes through SetProperty, which finds it
        // equal to the field's default true and returns without raising PropertyChanged. The other
        // properties are plain auto-properties and never raise it.
        Quantity = "BACKGROUND PRESSURE",
        Description = "Фоновое давление, Па",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "BACK WALL TEMPERATURE",
        Description = "Температура задней поверхности стены, С",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "BURNING RATE",
        Description = "Скорость выгорания, кг/м2/с",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "CONVECTIVE HEAT FLUX",
        Description = "Конвективный тепловой поток, кВт/м2",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "HEAT FLOW",
        Description = "Тепловой поток, кВт",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "NET HEAT FLUX",
        Description = "Полный тепловой поток, кВт/м2",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "HRR",
        Description = "Скорость тепловыделения, кВт",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "INCIDENT HEAT FLUX",
        Description = "Падающий тепловой поток, кВт/м2",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "INSIDE WALL TEMPERATURE",
        Description = "Температура внутри стены, С",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "LAYER HEIGHT",
        Description = "Высота дымового слоя, м",
        MaxParameterValue = 1.7,
        IsInverse = true,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "LOWER TEMPERATURE",
        Description = "Температура нижнего слоя, С",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "MASS FLOW",
        Description = "Массовый поток, кг/с",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "MASS FRACTION",
        Description = "Массовая доля, кг/кг",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "EXTINCTION COEFFICIENT",
        Description = "Оптическая плотность, 1/м",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "SHOOT EXTINCTION COEFFICIENT",
        Description = "Оптическая плотность, 1/м",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "PRESSURE",
        Description = "Давление, Па",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "RADIATIVE HEAT FLUX",
        Description = "Лучистый тепловой поток, кВт/м2",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "SPRINKLER LINK TEMPERATURE",
        Description = "Температура спринклера, С",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "THERMOCOUPLE",
        Description = "Термопара, С",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "U-VELOCITY",
        Description = "Скорость газа в направлении X, м/с",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "V-VELOCITY",
        Description = "Скорость газа в направлении Y, м/с",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "W-VELOCITY",
        Description = "Скорость газа в направлении Z, м/с",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "UPPER TEMPERATURE",
        Description = "Температура верхнего слоя, С",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "VELOCITY",
        Description = "Скорость, м/с",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "VOLUME FLOW",
        Description = "Объемный поток, м3/с",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "VOLUME FRACTION",
        Description = "Объемная доля, моль/моль",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      },
      new FDSDeviceData()
      {
        Quantity = "WALL TEMPERATURE",
        Description = "Температура поверхности, С",
        MaxParameterValue = 0,
        IsInverse = false,
        IsUseMaxParameterValue = true
      }
    };
    #endregion
  }
}

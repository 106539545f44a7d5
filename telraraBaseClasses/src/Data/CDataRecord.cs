using System;

namespace telrara.Data
{

  /// <summary>
  /// Класс записи данных
  /// </summary>
  public class CDataRecord : IDataRecord, ICloneable
  {

    /// <summary>
    /// Идентификатор источника данных
    /// </summary>
    private string    _sourceID       = string.Empty;

    /// <summary>
    /// Идентификатор источника файла
    /// </summary>
    private string    _sourceFilePrefix = string.Empty;

    /// <summary>
    /// Тэг записи
    /// </summary>
    private string    _tag            = string.Empty;

    /// <summary>
    /// Время замера
    /// </summary>
    private DateTime  _measureTime;

    /// <summary>
    /// Относительное время, в миллисекундах (отсчёт с начала записи сигнала)
    /// </summary>
    private double    _relativeTime;

    /// <summary>
    /// Название параметра
    /// </summary>
    private string    _parameterName;

    /// <summary>
    /// Значение параметра
    /// </summary>
    private double    _value;

  /// <summary>
  /// Конструктор
  /// </summary>
  public CDataRecord()
  {
  }


  /// <summary>
  /// Клонирование объекта
  /// </summary>
  /// <returns></returns>
  public object Clone()
  {
    CDataRecord   outRecord = new CDataRecord();
    
    // The strings are assigned through the properties, so they pass through
    // CStringGlobalStorage.GetString again.
    outRecord.SourceID              = _sourceID;
    outRecord.SourceFilePrefix      = _sourceFilePrefix;
    outRecord.Tag                   = _tag;
    outRecord.MeasureTime           = _measureTime;
    outRecord.RelativeTime          = _relativeTime;
    outRecord.ParameterName         = _parameterName;
    // All seven fields are copied, so the clone keeps the same time and value as the source.
    outRecord.Value                 = _value;

    return outRecord;
  }


  /// <summary>
  /// Получить текстовое описание
  /// </summary>
  /// <returns></returns>
  public override string ToString()
  {
    // The value is formatted with the current culture. For example, 3.5 shows as "Sensor1 : 3,5"
    // under ru-RU.
    return _sourceID + " : " + _value.ToString();
  }


  /// <summary>
  /// Идентификатор источника данных
  /// </summary>
  public string SourceID
  {
    set
    {
      // Every string setter stores whatever CStringGlobalStorage.GetString returns, not the raw
      // value.
      _sourceID = CStringGlobalStorage.GetString(value);
    }

    get
    {
      return _sourceID;
    }
  }


  /// <summary>
  /// Идентификатор источника файла
  /// </summary>
  public string SourceFilePrefix
  {
    set
    {
      _sourceFilePrefix = CStringGlobalStorage.GetString(value);
    }

    get
    {
      return _sourceFilePrefix;
    }
  }


  /// <summary>
  /// Тэг
  /// </summary>
  public string Tag
  {
    set
    {
      _tag = CStringGlobalStorage.GetString(value);
    }

    get
    {
      return _tag;
    }
  }


  /// <summary>
  /// Время замера
  /// </summary>
  public DateTime MeasureTime
  {
    set
    {
      _measureTime = value;
    }

    get
    {
      return _measureTime;
    }
  }


  /// <summary>
  /// Относительное время
  /// </summary>
  public double RelativeTime
  {
    set
    {
      _relativeTime = value;
    }

    get
    {
      return _relativeTime;
    }
  }


  /// <summary>
  /// Название параметра
  /// </summary>
  public string ParameterName
  {
    set
    {
      // ParameterName starts as null on a new record, while the other string fields start empty.
      _parameterName = CStringGlobalStorage.GetString(value);
    }

    get
    {
      return _parameterName;
    }
  }


  /// <summary>
  /// Значение параметра
  /// </summary>
  public double Value
  {
    set
    {
      _value = value;
    }

    get
    {
      return _value;
    }
  }
}
}

using System.Collections.Generic;

using telrara.Buses;
using telrara.Info;


namespace telrara.Executors
{
  /// <summary>
  /// Класс запроса, с которым обращаеются к исполнителям
  /// </summary>
  public class CQuery : IQuery
  {

    /// <summary>
    /// Код операции
    /// </summary>
    private int           _operationCode;

    /// <summary>
    /// Параметры запроса
    /// </summary>
    private Dictionary<string, object>  _parameters = new Dictionary<string,object>();

    /// <summary>
    /// Модель
    /// </summary>
    private telrara.Model.IModel    _model;

    /// <summary>
    /// Код результата
    /// </summary>
    private ResultCode          _resultCode;
    

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <summary>
    /// Names of the parameters of query 1 (create an object).
    /// </summary>
    public const string CLASSNAME = "ClassName";
    public const string OBJECT = "Object";

    /// <summary>
    /// rsk queries: the measure unit of a quantity ("Quantity"), and the block times recomputed for a
    /// changed device ("Device").
    /// </summary>
    public const int GET_UOM = 4134;
    public const int RECALCULATE_OFPVALUES = 4128;

    public CQuery()
    {
    }


    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="operationCode"></param>
    public CQuery(int operationCode)
    {
      _operationCode  = operationCode;
    }


    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="operationCode"></param>
    /// <param name="parameterName"></param>
    /// <param name="value"></param>
    public CQuery(int operationCode, string parameterName, object value)
    {
      _operationCode  = operationCode;
      // A blank name is rejected with a warning, so the query then holds no parameter.
      setParameter(parameterName, value);
    }


    /// <summary>
    /// Установка параметра
    /// </summary>
    /// <param name="parameterName">Название параметра</param>
    /// <param name="value">Значение</param>
    public void setParameter(string parameterName, object value)
    {
      // Blank names are only logged and are never stored.
      if (string.IsNullOrWhiteSpace(parameterName))
      {
        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CQuery. OperationCode: " + _operationCode.ToString() + " parameterName is Empty");
        return;
      }

      // Setting an existing name overwrites it, so the last value wins.
      if (_parameters.ContainsKey(parameterName))
      {
        _parameters[parameterName] = value;
        return;
      }

      _parameters.Add(parameterName, value);
    }


    /// <summary>
    /// Получить параметр
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parameterName"></param>
    /// <returns></returns>
    public T getParameter<T>(string parameterName)
    {
      // There is no fallback here. A missing name throws KeyNotFoundException, and a stored value
      // of another type fails the cast. For example, an int stored and read as double fails.
      return (T)_parameters[parameterName];
    }


    /// <summary>
    /// Получить параметр
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parameterName"></param>
    /// <returns></returns>
    public T getParameter<T>(string parameterName, T defaultValue)
    {
      // A blank name gives the default value after a warning instead of throwing.
      if (string.IsNullOrWhiteSpace(parameterName))
      {
        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CQuery. OperationCode: " + _operationCode.ToString() + " parameterName is Empty");
        return defaultValue;
      }

      if (_parameters.ContainsKey(parameterName))
      {
        // The cast can still fail if the stored value has a different type than T.
        return (T)_parameters[parameterName];
      }

      return defaultValue;
    }


    /// <summary>
    /// Параметр существует?
    /// </summary>
    /// <param name="parameterName"></param>
    /// <returns></returns>
    public bool isParameterExists(string parameterName)
    {
      // A blank name counts as a missing parameter.
      if (string.IsNullOrWhiteSpace(parameterName))
      {
        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CQuery. OperationCode: " + _operationCode.ToString() + " parameterName is Empty");
        return false;
      }

      return _parameters.ContainsKey(parameterName);
    }


    /// <summary>
    /// Код операции
    /// </summary>
    public int OperationCode
    {
      get
      {
        return _operationCode;
      }

      set
      {
        _operationCode = value;
      }
    }


    /// <summary>
    /// Модель
    /// </summary>
    public telrara.Model.IModel Model
    {
      set
      {
        _model = value;
      }

      get
      {
        return _model;
      }
    }


    /// <summary>
    /// Код результата
    /// </summary>
    public ResultCode ResultCode
    {
      set
      {
        _resultCode = value;
      }

      get
      {
        return _resultCode;
      }
    }

  }
}

using System;
using System.Collections.Generic;
using System.Linq;

using telrara.Info;
using telrara.Modules;
using telrara.Buses;
using telrara.Model;

namespace telrara.Executors
{
  /// <summary>
  /// Класс исполнителя команд
  /// </summary>
  public abstract class CExecutor : CTelraraModule, IExecutor
  {

    private List<int>     _operationCodes;

    /// <summary>
    /// Модель, на которую назначен исполнитель
    /// </summary>
    protected IModel      _model;


    /// <summary>
    /// Выполнить указанный запрос
    /// </summary>
    /// <param name="query"></param>
    public abstract void execute(IQuery query);
    
    
    /// <summary>
    /// Инициализация исполнителя
    /// </summary>
    public override void initialize()
    {
      // The code list exists only after initialize, so addOperationCode and getOperationCodes must
      // not be called before it.
      _operationCodes = new List<int>();
    }


    /// <summary>
    /// Получить коды операций, к которым проявляет интерес исполнитель
    /// </summary>
    /// <returns></returns>
    public int[] getOperationCodes()
    {
      // A copy is returned, so callers cannot change which codes are registered.
      return _operationCodes.ToArray();
    }


    /// <summary>
    /// Добавить код операции
    /// </summary>
    /// <param name="operationCode"></param>
    protected void addOperationCode(int operationCode)
    {
      // Duplicate codes are ignored, so each code appears once in getOperationCodes.
      if (_operationCodes.Contains(operationCode))
      {
        return;
      }

      _operationCodes.Add(operationCode);
    }


    /// <summary>
    /// Модель, на которую назначен исполнитель
    /// </summary>
    public IModel Model
    {
      get
      {
        return _model;
      }

      set
      {
        _model = value;
      }
    }

  }

}

/*
 * Sends each query to the executor module registered for its operation code. The static
 * addModuleFolder gathers folders, and initialize then reads the model, scans those folders for
 * IExecutor modules, initializes each one and registers every code it reports, and only after that
 * subscribes to QUERY messages. execute finds the executor by code, puts the controller's model on
 * the query and calls the executor synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using telrara.Buses;
using telrara.Info;
using telrara.Modules;
using telrara.Model;
using System.Reflection;

namespace telrara.Executors
{
  /// <summary>
  /// Контроллер модулей-исполнителей запросов
  /// </summary>
  public class CQueryController : CModuleController
  {

    /// <summary>
    /// Хранилище исполнителей запросов
    /// </summary>
    private Dictionary<int, IExecutor>  _executors = new Dictionary<int,IExecutor>();
    
    
    /// <summary>
    /// Пути к папкам с исполнителями
    /// </summary>
    static protected List<string>       _moduleFolders = new List<string>();
    
    
    /// <summary>
    /// Конструктор
    /// </summary>
    public CQueryController()
    {
    }


    /// <summary>
    /// Инициализация контроллера
    /// </summary>
    public void initialize()
    {
      // Read before loadExecutors, because each module is given this model.
      _model  = ParameterBus.getParameter<IModel>("Model");

      loadExecutors();

      // Subscribes last, so queries that come through the bus find the executor table already
      // filled.
      MessageBus.subscribeToMessage((int)MessageCode.QUERY, onQuery);
    }


    /// <summary>
    /// Выполнить запрос
    /// </summary>
    /// <param name="query"></param>
    public void execute(IQuery query)
    {
      if (query == null)
      {
        return;
      }

      int   operationCode = query.OperationCode;

      // Codes of zero or less are rejected outright; the query's result code is left unchanged.
      if (operationCode <= 0 || !_executors.ContainsKey(operationCode))
      {
        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CQueryController. Executor not found for operation code " + operationCode.ToString());

        return;
      }

      IExecutor   executor  = _executors[operationCode];

      if (executor == null)
      {
        return;
      }

      // Replaces any model the sender had set.
      query.Model = _model;

      executor.execute(query);
    }



    /// <summary>
    /// Обработчик сообщения запроса
    /// </summary>
    /// <param name="args"></param>
    private void onQuery(object args)
    {
      // Messages whose payload is not an IQuery are ignored.
      telrara.Executors.IQuery    query = args as telrara.Executors.IQuery;

      if (query == null)
      {
        return;
      }

      execute(query);
    }


    /// <summary>
    /// Загрузить исполнителей запросов из папки модулей
    /// </summary>
    private void loadExecutors()
    {
      List<IExecutor>           modules = new List<IExecutor>();
      CModuleEnumerator<IExecutor>  enumerator = new CModuleEnumerator<IExecutor>();

      ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "\nLoad Executors");

      foreach (string folderName in _moduleFolders)
      {
        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Scan folder " + folderName);

        // Each scan adds to the same list, so modules from every folder are registered together.
        enumerator.scanFolder(folderName, modules);
      }

      ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Found modules: " + modules.Count);

      // инициализация модулей и формирование индекса по кодам операций
      for (int i = 0; i < modules.Count; i++)
      {
        IExecutor       module = modules[i];

        if (module != null)
        {
          // Must run before getOperationCodes, because for CExecutor subclasses initialize is
          // where the code list is created.
          module.initialize();
          module.Model = _model;

          // получение кодов операций, к которым проявляет интерес модуль
          int[]       operationCodes = module.getOperationCodes();

          // A module that reports no codes is logged and never registered.
          if (operationCodes == null || operationCodes.Length == 0)
          {
            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CQueryController. Executor " + module.GetType().FullName + " Invalid operation code");

            continue;
          }

          // регистрация исполнителя
          foreach (int operationCode in operationCodes)
          {
            // The first module registered for a code keeps it; later ones are only logged, so scan
            // order decides.
            if (_executors.ContainsKey(operationCode))
            {
              ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CQueryController. Executor using operation code " + operationCode.ToString() + " already exists");

              continue;
            }

            // One module can be stored under several codes.
            _executors.Add(operationCode, module);
          }
        }
      }
    }


    /// <summary>
    /// Добавить путь к папке с исполнителями запросов
    /// </summary>
    /// <param name="folderName"></param>
    public static void addModuleFolder(string folderName)
    {
      if(string.IsNullOrWhiteSpace(folderName))
      {
        return;
      }

      string  strPath = string.Empty;

      if( Assembly.GetEntryAssembly() != null)
      {
        strPath = Assembly.GetEntryAssembly().Location;
      }

      string  exepath = Path.GetDirectoryName(strPath);

      // The token "exepath" is replaced with the entry assembly's folder, so "exepath\Executors"
      // becomes that folder followed by \Executors.
      folderName  = folderName.Replace("exepath", exepath);

      // Duplicates are checked after the replacement, with a case-sensitive comparison.
      if (_moduleFolders.Contains(folderName))
      {
        return;
      }

      _moduleFolders.Add(folderName);
    }


  }

}

/*
 * Discovers instruments in the registered module folders, prepares them and routes bus messages to
 * them. initialize takes the model from the parameter bus and fills the instrument list by
 * scanning every folder in the static folder list. It then gives each instrument the model,
 * initializes it and links it to each UI component it names, and only afterwards subscribes to
 * cursor, execute and update-state messages. The folder list is read once inside initialize, so
 * addModuleFolder calls have to come before it.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Info;
using telrara.Model;
using telrara.Modules;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace telrara.Instruments
{
    public class CInstrumentController
    {
        /// <summary>
        /// Список всех инструментов.
        /// </summary>
        private List<IInstrument> _instruments;

        /// <summary>
        /// Static, so folders registered through addModuleFolder are shared by every controller
        /// instance for the life of the process.
        /// </summary>
        protected static List<string> _moduleFolders = new List<string>();


        /// <summary>
        /// Модель сцены.
        /// </summary>
        private IModel _model;

        /// <summary>
        /// Функция вызывается при инициализации.
        /// </summary>
        public void initialize()
        {
            _model = ParameterBus.getParameter<IModel>("Model");
            
            _instruments = new List<IInstrument>();

            // Runs before the subscriptions below, so the message handlers, which index
            // _instruments, only ever see the filled list.
            loadingInstruments();

            activateInstruments();

            //Добавление слушателей.
            MessageBus.subscribeToMessage((int)MessageCode.CURSOR_CHANGED, onCursorChanged);
            MessageBus.subscribeToMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, onExecuteInstrumentFunction);
            MessageBus.subscribeToMessage((int)MessageCode.UPDATE_STATE_INSTRUMENT, onUpdateStateInstrument);
        }

        /// <summary>
        /// Подгружает библиотеки.
        /// </summary>
        private void loadingInstruments()
        {
            //инструменты.
            CModuleEnumerator<IInstrument> instrumentsEnum = new CModuleEnumerator<IInstrument>();
            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "\nLoading Instruments");
            foreach (var mfolder in _moduleFolders)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Scan folder " + mfolder);
                instrumentsEnum.scanFolder(mfolder, _instruments);
            }

            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Found modules: " + _instruments.Count.ToString());

        }

        /// <summary>
        /// Добавляет папку со сборками для загрузки.
        /// Для указания корневой папки используется exepath. Эта строка будет заменена на текущий путь к exe.
        /// </summary>
        public static void addModuleFolder(string folderName)
        {
            if (string.IsNullOrWhiteSpace(folderName)) return;
            //Замена exepath на текущий путь к exe файла.
            string entryLocation = string.Empty;
            if (Assembly.GetEntryAssembly() != null)
            {
                entryLocation = Assembly.GetEntryAssembly().Location;
            }
            string exepath = Path.GetDirectoryName(entryLocation);
            // Every occurrence of the token is replaced; for example, "exepath\Instruments"
            // becomes the entry executable's folder followed by "\Instruments". The duplicate
            // check below compares this expanded string case-sensitively.
            folderName = folderName.Replace("exepath", exepath);

            //Добавление.
            //чтобы не было повторов.
            if (_moduleFolders.Contains(folderName)) return;

            _moduleFolders.Add(folderName);
        }

        /// <summary>
        /// Активирует все инструменты.
        /// </summary>
        private void activateInstruments()
        {
            for (int i = 0; i < _instruments.Count; i++)
            {
                var ins = _instruments[i];
                if (ins != null)
                {
                    //передача модели.
                    ins.Model = _model;
                    //инструмент инициализируется.
                    ins.initialize();

                    //Сообщение на поиск компонента.
                    string[] compNames = ins.getComponentNames();
                    // The names are read after initialize because instruments register them there;
                    // for instruments built on CInstrument, initialize also recreates the name
                    // list. linkWithControl is called once per name, with whatever object the
                    // query left in "Component".
                    foreach (var comp in compNames)
                    {
                        CQuery q = new CQuery((int)QueryCode.GET_COMPONENT_BY_NAME, "ComponentName", comp);
                        MessageBus.sendQuery(q);
                        object comp_obj = q.getParameter<object>("Component");
                        
                        ins.linkWithControl(comp_obj);
                    }
                }
            }
        }

        private void onCursorChanged(object args)
        {
            // Every loaded instrument is notified, and each decides for itself whether to react;
            // for example, CInstrument returns early unless cursor checking was switched on.
            for (int i = 0; i < _instruments.Count; i++)
            {
                var ins = _instruments[i];
                if (ins != null)
                {
                    ins.onCursorChanged();
                }
            }
        }

        private void onExecuteInstrumentFunction(object args)
        {
            string fun = args as string;
            if (string.IsNullOrWhiteSpace(fun)) return;
            for (int i = 0; i < _instruments.Count; i++)
            {
                var item = _instruments[i];
                // The message argument is compared with the instrument's short class name,
                // ignoring case. Only the first match is selected, so two instruments with the
                // same class name in different namespaces cannot both be triggered.
                if (item != null && item.GetType().Name.Equals(fun, StringComparison.InvariantCultureIgnoreCase))
                {
                    item.select();
                    return;
                }
            }
        }

        private void onUpdateStateInstrument(object args)
        {
            string fun = args as string;
            if (string.IsNullOrWhiteSpace(fun)) return;
            for (int i = 0; i < _instruments.Count; i++)
            {
                var item = _instruments[i];
                if (item != null)
                {
                    // Only push-button instruments can be refreshed this way; any other instrument
                    // with the matching name is skipped and the search continues.
                    CPushButtonInstrument pinst = item as CPushButtonInstrument;
                    if (pinst!=null && item.GetType().Name.Equals(fun, StringComparison.InvariantCultureIgnoreCase))
                    {
                        pinst.UpdateState();
                        return;
                    }
                }
            }
        }

    }
}

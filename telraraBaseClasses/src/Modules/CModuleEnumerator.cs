/*
 * Finds and instantiates every concrete, non-generic type assignable to T in the DLLs of a folder.
 * scanFolder checks its arguments, logging a warning and returning on each failure, then passes
 * each DLL to scanFile. scanFile loads the assembly, creates one instance per qualifying type
 * through its parameterless constructor and appends the instances to the caller's list. Every step
 * is reported through the error bus, and failures are logged instead of thrown, so one bad file or
 * type does not stop the scan.
 */
using telrara.Buses;
using telrara.Info;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace telrara.Modules
{
    /// <summary>
    /// Класс используется для нахождения всех классов, реализующих данный интерфейс в сборках, расположенных в папках.
    /// </summary>
    /// <typeparam name="T">Ищем все классы, наследованные из данного класса.</typeparam>
    public class CModuleEnumerator<T>
    {
        /// <summary>
        /// Функция ищет все сборки в папке и находит доступные типы.
        /// </summary>
        public void scanFolder(string folderName, List<T> modules)
        {
            //проверка.
            if (string.IsNullOrWhiteSpace(folderName))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. folderName is empty");
                return;
            }
            
            if (!Directory.Exists(folderName))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. Directory " + folderName + " not found");
                return;
            }

            if (modules == null)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. modules is empty");
                return;
            }
        
            //поиск во всех вложенных сборках.
            string[] files = Directory.GetFiles(folderName, "*.dll");
            // GetFiles is called with its default search option, so only DLLs directly in the
            // folder are scanned, not those in subfolders.
            foreach (var item in files)
            {
                scanFile(item, modules);
            }
        }

        /// <summary>
        /// Функция загружает сборку из файла и находит доступные типы.
        /// </summary>
        public void scanFile(string fileName, List<T> modules)
        {
            try
            {
                //загрузка сборки.
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Load: " + fileName);
                // LoadFrom returns the assembly already loaded from that file, so module types are
                // the ones the program references.
                Assembly assembly = Assembly.LoadFrom(fileName);
                if (assembly == null)
                {
                    ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Load: " + fileName + " fail!");
                    return;
                }
                else
                {
                    ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Load: " + fileName + " success!");
                }

                // GetTypes runs here and again in the loop. If some types in the assembly cannot
                // be loaded, it throws ReflectionTypeLoadException at this point, which sends
                // control to the outer catch and its retry.
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Types count: " + assembly.GetTypes().Length.ToString());

                //поиск во всех типах в сборке.
                int number = 0;
                // Instances go into a local list and reach modules only after the loop finishes.
                // If anything escapes to the outer catch, modules therefore holds nothing from
                // this file, and the retry's instances are not duplicates.
                List<T> buildModules = new List<T>();
                foreach (var type in assembly.GetTypes())
                {
                    number++;
                    // Abstract classes, interfaces and generic types are skipped because they
                    // cannot be instantiated as found. A matching type still needs a public
                    // parameterless constructor; otherwise CreateInstance throws and the type is
                    // logged and skipped.
                    if (!type.IsAbstract 
                        && !type.IsInterface 
                        && !type.IsGenericType
                        && typeof(T).IsAssignableFrom(type))
                    {
                        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, String.Format("Load type {0}: ", number) + type.Name);
                        //создает экземпляр класса и добавляет в список.
                        try
                        {
                            T module = (T)Activator.CreateInstance(type);
                            buildModules.Add(module);
                        }
                        catch (Exception ex)
                        {
                            // A failing type loses only its own instance, and the loop continues
                            // with the remaining types.
                            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. Error loading type " + type.ToString() + " from file " + fileName + " Message: " + ex.Message);
                            if (ex is ReflectionTypeLoadException)
                            {
                                ReflectionTypeLoadException typeLoadException = ex as ReflectionTypeLoadException;
                                foreach (var el in typeLoadException.LoaderExceptions)
                                {
                                    ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, el.Message);
                                }
                            }
                        }
                    }
                }

                modules.AddRange(buildModules);

            }
            catch (Exception ex)
            {
                //неудачная попытка.
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "CModuleEnumerator. Error loading types from file " + fileName + " Message: " + ex.Message);

                // This is the retry path. When only some types could be loaded, the exception
                // still carries the ones that did, so qualifying types among them are instantiated
                // as well.
                if (ex is ReflectionTypeLoadException)
                {
                    ReflectionTypeLoadException typeLoadException = ex as ReflectionTypeLoadException;

                    foreach (var el in typeLoadException.LoaderExceptions)
                    {
                        ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, el.Message);
                    }
                    ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "\nTRY 2");

                    // Types holds null in the slots of types that failed to load, so those entries
                    // are dropped first.
                    var types = typeLoadException.Types.Where(t => t != null);
                    ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, "Types count: " + types.Count().ToString());
                    //поиск во всех типах в сборке.
                    int number = 0;

                    foreach (var type in types)
                    {
                        number++;
                        if (!type.IsAbstract
                            && !type.IsInterface
                            && !type.IsGenericType
                            && typeof(T).IsAssignableFrom(type))
                        {
                            ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_INFO, String.Format("Load type {0}: ", number) + type.Name);
                            //создает экземпляр класса и добавляет в список.
                            try
                            {
                                T module = (T)Activator.CreateInstance(type);
                                // Unlike the first pass, instances are added to modules one at a
                                // time, so every type that constructs successfully is kept even if
                                // a later one fails.
                                modules.Add(module);
                            }
                            catch (Exception ex2)
                            {
                                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "fail.fail. CModuleEnumerator. Error loading types from file " + fileName + " Message: " + ex2.Message);
                            }
                        }
                    }
                }
            }
        }
    }
}

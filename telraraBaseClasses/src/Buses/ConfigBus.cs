/*
 * Keeps the program's settings in a static name-to-object dictionary and a list of report
 * settings, and loads both from, and saves both to, one XML file. The file's root "Settings" holds
 * "Setting" elements, each with a "name" attribute, an optional "type" attribute, and the value as
 * text or child elements. loadConfig clears the dictionary and converts each element's text to the
 * type it names, then rebuilds the report-settings list from scratch and lets each entry read its
 * own part of the same document. saveConfig writes the dictionary first and then every report
 * setting under the same root. Single values are read and written through getParameter and
 * setParameter, which use ProjectSettingsObject whenever it exposes a property of that name and
 * the dictionary otherwise. Report lookups see an empty list until loadConfig has run once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Collections;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Reflection;
using cydetra.Helpers;
using System.Globalization;
using System.Windows;
using telrara.Report;
using System.Linq;
using telrara.Common;

namespace telrara.Buses
{
    public class ConfigBus
    {
        /// <summary>
        /// When this object is set and has a property of the requested name, it takes over both
        /// reads and writes for that name, so the dictionary is neither consulted nor changed for
        /// it.
        /// </summary>
        public static telrara.Objects.IObject ProjectSettingsObject
        {
            get; 
            set;
        } = null;

        /// <summary>
        /// Values loaded from the file or set at run time, keyed by setting name. The dictionary is
        /// static, so every caller shares it, and it is cleared at the start of each load of an
        /// existing file.
        /// </summary>
        protected static Dictionary<string, Object> _parameters = new Dictionary<string, object>();
        /// <summary>
        /// Отчеты
        /// </summary>
        protected static List<IReportSetting> _reportSettings = new List<IReportSetting>();
        // The colour settings are built on first use: they hold WPF colours.
        private static CEvacuationPathsColors _evacuationPathsColors;
        /// <summary>
        /// Created on first access. Loading calls Parse with this instance as the target, and
        /// SetEvacuationPathsColors stores this instance itself in the dictionary.
        /// </summary>
        private static CEvacuationPathsColors _EvacuationPathsColors { get { return _evacuationPathsColors ??= new CEvacuationPathsColors(); } }

        private static CChartLineSettings _chartLineSettings;
        /// <summary>
        /// Uses the same lazy creation as the colours, but has a setter, which
        /// SetToDefaultChartLineSettings uses to swap in a fresh default object.
        /// </summary>
        private static CChartLineSettings _ChartLineSettings { get { return _chartLineSettings ??= new CChartLineSettings(); } set { _chartLineSettings = value; } }

        /// <summary>
        /// A blank file name returns before anything is touched. A name that does not exist skips
        /// the dictionary part entirely, which leaves the previous values in place, but the
        /// report-settings list is still rebuilt below.
        /// </summary>
        public static void loadConfig(String fileName)
        {
            if (String.IsNullOrWhiteSpace(fileName))
            {
                return;
            }
            XElement doc = null;
            if (File.Exists(fileName))
            {
                // These names belong to the report settings built further down, which read them
                // from the same document themselves; skipping them here keeps them out of the
                // dictionary.
                List<string> exceptionNames = new List<string>();
                exceptionNames.Add("TableSettings");//"Таблицы"
                exceptionNames.Add("TablePossibility");

                exceptionNames.Add("GraphicsVELBELIASettings");//"Графики ОФП"
                exceptionNames.Add("GraphicsEvacSettings");//"Графики эвакуации"
                exceptionNames.Add("ImagesSettings");//"Изображения"

                exceptionNames.Add("ExternImagesVELBELIASettings");
                exceptionNames.Add("ExternImagesEvacSettings");

                exceptionNames.Add("SourceFDSSettings");
                exceptionNames.Add("CadSettings");//"План этажей"
                exceptionNames.Add("DiagrammSettings");
                exceptionNames.Add("GraphicsSettings");
                exceptionNames.Add("ExternImagesSettings");
                _parameters.Clear();
                // Only "Setting" elements directly under the "Settings" root are visited; any
                // other elements there are ignored.
                doc = XDocument.Load(fileName).Element("Settings");
                foreach (XElement param in doc.Elements("Setting"))
                {

                    // The raw element text. For Dictionary and List types the value is instead
                    // rebuilt from the element's children.
                    string value = param.Value;
                    XAttribute nameAttr = param.Attribute("name");
                    // An element without a name attribute is skipped.
                    if (nameAttr != null)
                    {
                        String name = nameAttr.Value;
                        if (exceptionNames.IndexOf(name) < 0)
                        {
                            XAttribute typeAttr = param.Attribute("type");
                            if (typeAttr == null)
                            {

                                // Without a type attribute the value stays a string. Because Add
                                // is used, a name repeated in the file throws ArgumentException
                                // here, and the same holds for every Add below.
                                _parameters.Add(name, value);

                            }
                            else
                            {
                                string type_name = typeAttr.Value;

                                // An empty type attribute, which saveConfig writes for a null
                                // value, drops the setting entirely, so null values do not come
                                // back after a save and reload.
                                if (!String.IsNullOrEmpty(type_name))
                                {
                                    // Given a plain full name, Type.GetType finds only types in
                                    // this assembly or the core library and returns null
                                    // otherwise. A null here makes the reflection calls below
                                    // throw, and the catch then stores null for the name.
                                    Type param_type = Type.GetType(type_name);
                                    if (type_name == typeof(String).FullName)
                                    {
                                        _parameters.Add(name, value);
                                    }
                                    else if (type_name == typeof(Double).FullName)
                                    {
                                        double val;
                                        // A value that fails to parse is stored as 0.0 rather than
                                        // skipped, so the name still exists afterwards.
                                        if (CCommonFunctions.TryStrToDouble(value, out val))
                                        {
                                            _parameters.Add(name, val);
                                        }
                                        else
                                        {
                                            _parameters.Add(name, 0.0);
                                        }
                                    }
                                    else
                                    {
                                        Object var = null;
                                        try
                                        {

                                            // Dictionary and List values are rebuilt from the
                                            // child elements that saveConfig writes ("item"
                                            // elements or serialized objects), with the full type
                                            // name passed to ParserHelper.
                                            if ((param_type.IsGenericType && param_type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) ||
                                                (param_type.IsGenericType && param_type.GetGenericTypeDefinition() == typeof(List<>)))
                                            {
                                                var = ParserHelper.Parse(param.Elements(), type_name);
                                            }
                                            else
                                            {
                                                // Any other type needs a public Parse(string)
                                                // method, found by reflection. Without one, var
                                                // stays null and null is stored.
                                                MethodInfo param_method = param_type.GetMethod("Parse", new Type[] { typeof(String) });

                                                if (param_method != null)
                                                {
                                                    // For these two names Parse is invoked with the
                                                    // cached instance as its target, so an instance
                                                    // Parse fills the objects that the Get methods below
                                                    // read. Every other Parse gets a null target, which
                                                    // Invoke accepts only for static methods.
                                                    if (name == "EvacuationPathsColors")
                                                    {
                                                        var = param_method.Invoke(_EvacuationPathsColors, new Object[] { value });
                                                    }
                                                    else if (name == "ChartLineSettings")
                                                    {
                                                        var = param_method.Invoke(_ChartLineSettings, new Object[] { value });
                                                    }
                                                    else
                                                    {
                                                        var = param_method.Invoke(null, new Object[] { value });
                                                    }
                                                }
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            // Any failure during conversion falls back to the
                                            // type's default for value types (0 for Int32, false
                                            // for Boolean) and to null for reference types or an
                                            // unresolved type.
                                            if (param_type != null)
                                            {
                                                if (param_type.IsValueType)
                                                {
                                                    var = Activator.CreateInstance(param_type);
                                                }
                                            }
                                        }
                                        // The entry is stored even when null, so isParameterExists
                                        // reports the name as present.
                                        _parameters.Add(name, var);
                                    }
                                }
                            }

                        }
                    }
                }

            }

            // The list object itself is kept and only its contents are replaced, so a reference
            // returned earlier by GetReportSettings sees the new entries.
            if (_reportSettings != null)
            {
                _reportSettings.Clear();

                // SettingName ties each entry to its part of the file, and Key holds the marker
                // text that lookups such as UpdateTableSettings match on.
                _reportSettings.Add(new CReportTableSettings() { UIName = "Таблицы", IsInsertToReport = null });

                _reportSettings.Add(new CReportTablePossibilitySettings() { UIName = "Вид таблицы вероятности эвакуации", IsInsertToReport = null, IsVisible = false });

                _reportSettings.Add(new CReportRemoveParagraphSettings()
                {
                    SettingName = "GraphicsVELBELIASettings",
                    SettingsItemName = "GraphicsVELBELIASettingsItem",
                    UIName = "Графики ОФП",
                    Key = "<chart_velbelia_name>",
                    RemoveCountBefore = 2
                });

                _reportSettings.Add(new CReportRemoveParagraphSettings()
                {
                    SettingName = "GraphicsEvacSettings",
                    SettingsItemName = "GraphicsEvacSettingsItem",
                    UIName = "Графики Эвакуации",
                    Key = "<chart_evac_name>",
                    RemoveCountBefore = 2
                });



                _reportSettings.Add(new CReportImageRemoveParagraphSettings()
                {
                    SettingName = "ImagesSettings",
                    SettingsItemName = "ImagesSettingsItem",
                    UIName = "Изображения",
                    Key = "<image_name>",
                    RemoveCountBefore = 3
                });

                _reportSettings.Add(new CReportRemoveParagraphSettings()
                {
                    SettingName = "ExternImagesVELBELIASettings",
                    SettingsItemName = "ExternImagesVELBELIASettingsItem",
                    UIName = "Внешние изображения ОФП",
                    Key = "<image_extern_velbelia_name>",
                    RemoveCountBefore = 2
                });

                _reportSettings.Add(new CReportRemoveParagraphSettings()
                {
                    SettingName = "ExternImagesEvacSettings",
                    SettingsItemName = "ExternImagesEvacSettingsItem",
                    UIName = "Внешние изображения Эвакуации",
                    Key = "<image_extern_evac_name>",
                    RemoveCountBefore = 2
                });

                _reportSettings.Add(new CReportRemoveParagraphSettings()
                {
                    SettingName = "SourceFDSSettings",
                    SettingsItemName = "SourceFDSSettingsItem",
                    UIName = "Исходные данные FDS",
                    Key = "<appendix_name>",
                    RemoveCountBefore = 2
                });

                // The floor-plan entry acts as a parent: the five settings below are attached to
                // it through AddReportSetting instead of being added to the top-level list.
                CReportRemoveEvacuationPathsSettings reportRemoveEvacuationPathsSettings = new CReportRemoveEvacuationPathsSettings()
                {
                    SettingName = "CadSettings",
                    SettingsItemName = "CadSettingsItem",
                    UIName = "Планы этажей",

                };

                _reportSettings.Add(reportRemoveEvacuationPathsSettings);

                reportRemoveEvacuationPathsSettings.AddReportSetting(new CReportRemoveParagraphSettings()
                {
                    SettingName = "CadSettingPlanSize",
                    UIName = "Схемы геометрии",
                    Key = "<floor_image>",
                    RemoveCountBefore = 1,
                    RemoveCountAfter = 1
                });

                reportRemoveEvacuationPathsSettings.AddReportSetting(new CReportRemoveParagraphSettings()
                {
                    SettingName = "CadSettingPeoplesOnFloor",
                    UIName = "Схемы размещения людей",
                    Key = "<floor_peoples_image>",
                    RemoveCountBefore = 1,
                    RemoveCountAfter = 1
                });

                reportRemoveEvacuationPathsSettings.AddReportSetting(new CReportRemoveParagraphSettings()
                {
                    SettingName = "CadSettingPeoplesPathEvacuation",
                    UIName = "Схемы эвакуации",
                    Key = "<floor_image_evac>",
                    RemoveCountBefore = 1,
                    RemoveCountAfter = 1
                });


                reportRemoveEvacuationPathsSettings.AddReportSetting(new CReportRemoveParagraphSettings()
                {
                    SettingName = "CadSettingCreateDXF",
                    UIName = "Создавать DXF",
                    Key = "no_key",
                });


                reportRemoveEvacuationPathsSettings.AddReportSetting(new CReportRemoveParagraphSettings()
                {
                    SettingName = "IsSaveHighResolutionImagesFiles",
                    UIName = "Сохранить изображения в высоком разрешении отдельными файлами",
                    IsInsertToReport = false,
                });

                _reportSettings.Add(new CReportDiagrammSettings() { UIName = "Вывод диаграмм", IsInsertToReport = null });

                // Runs only after all entries exist. Each entry is cleared and then reads its own
                // values from the loaded document.
                foreach (IReportSetting settingItem in _reportSettings)
                {
                    settingItem.Clear();
                    settingItem.ReadSettings(doc);
                }
            }

            // An empty stored path is removed so that later reads with a default fall back to
            // SmokeViewPathDefaultPath. This read checks ProjectSettingsObject first when it has
            // that property.
            if (String.IsNullOrEmpty(getParameter<String>("SmokeViewPath", SmokeViewPathDefaultPath)))
            {
                RemoveParameter("SmokeViewPath");
            }

            // Runs last so the label change applies to the entries just read from the file.
            UpdateReportSettings();

        }

        static void UpdateReportSettings()
        {
            UpdateTableSettings();
        }
        /// <summary>
        /// Takes the first table-settings entry and, among its direct children only, the one whose
        /// Key is the people-to-exits marker, then overwrites that child's display label. Nothing
        /// happens if either one is missing.
        /// </summary>
        static void UpdateTableSettings()
        {
            CReportTableSettings TableSettings = _reportSettings.Find(
            delegate(IReportSetting rs)
            {
                return rs is CReportTableSettings;
            }) as CReportTableSettings;
            if (TableSettings != null)
            {

                IReportSetting ListOfPersonsSettings = TableSettings.ReportSettings.Find(
                rs =>
                { return rs.Key == "<peoples_to_exits_table>"; }
                );

                if (ListOfPersonsSettings != null)
                {
                    ListOfPersonsSettings.UIName = "Распределение людей по выходам";

                }

            }
        }

        /// <summary>
        /// Builds a new document and writes the dictionary in one of three shapes that loadConfig
        /// reads back: item elements for dictionaries, serialized child elements for lists, and
        /// text plus a type name for everything else. Each report setting then appends its own
        /// elements to the same root.
        /// </summary>
        public static void saveConfig(String fileName)
        {

            XDocument configDoc = new System.Xml.Linq.XDocument();

            XElement SettingsList = new XElement("Settings");
            configDoc.Add(SettingsList);
            foreach (KeyValuePair<String, Object> param in _parameters)
            {
                String str_value = String.Empty;
                String type = String.Empty;
                // A null value is treated as plain Object, so it falls to the last branch and is
                // written with empty text and an empty type.
                Type val_type = param.Value != null ? param.Value.GetType() : typeof(Object);
                if (val_type.IsGenericType && val_type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                {
                    // The dictionary is read through its "Keys" and "Values" members as returned
                    // by ObjectToDictionaryHelper. Keys and values are paired by position, so key
                    // i is written together with value i.
                    IDictionary<string, object> dict = ObjectToDictionaryHelper.ToDictionary(param.Value);
                    List<Object> keys = new List<object>();
                    List<Object> values = new List<object>();
                    if (dict.ContainsKey("Keys"))
                    {
                        keys = new List<object>(dict["Keys"] as IEnumerable<object>);
                    }
                    if (dict.ContainsKey("Values"))
                    {
                        values = new List<object>(dict["Values"] as IEnumerable<object>);
                    }
                    XElement xparam = new XElement("Setting", str_value);

                    XAttribute xattr = new XAttribute("name", param.Key);
                    xparam.Add(xattr);
                    if (param.Value != null)
                    {
                        XAttribute xattrdt = new XAttribute("type", val_type.FullName);
                        xparam.Add(xattrdt);
                    }
                    for (int i = 0; i < keys.Count; i++)
                    {
                        XElement item = new XElement("item");
                        xparam.Add(item);
                        // XAttribute turns each key and value into text; for example, an entry "a"
                        // → 5 becomes <item key="a" value="5" />.
                        XAttribute key = new XAttribute("key", keys[i]);
                        item.Add(key);
                        XAttribute value = new XAttribute("value", values[i]);
                        item.Add(value);
                    }

                    SettingsList.Add(xparam);
                }
                else if (val_type.IsGenericType && val_type.GetGenericTypeDefinition() == typeof(List<>))
                {

                    // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                    // adding its usual xsi and xsd namespace declarations to each item.
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    ns.Add("", "");
                    IEnumerable list = param.Value as IEnumerable;
                    XElement xparam = new XElement("Setting", str_value);

                    XAttribute xattr = new XAttribute("name", param.Key);
                    xparam.Add(xattr);

                    XAttribute xattrdt = new XAttribute("type", val_type.FullName);
                    xparam.Add(xattrdt);

                    foreach (Object item in list)
                    {
                        // A serializer is made per item from the item's run-time type, so each
                        // element is written under its own type's element name.
                        XmlSerializer xmlSerializer = new XmlSerializer(item.GetType());

                        StringBuilder sb = new StringBuilder();

                        using (TextWriter streamWriter = new StringWriter(sb, new CultureInfo("ru-RU")))
                        {
                            xmlSerializer.Serialize(streamWriter, item, ns);
                        }

                        XDocument doc;
                        using (TextReader sr = new StringReader(sb.ToString()))
                        {
                            doc = XDocument.Load(sr);

                        }
                        // XDocument keeps the XML declaration apart from its nodes, so FirstNode
                        // is the item's root element. Adding it to xparam copies it, because the
                        // node already has a parent.
                        XNode node = doc.FirstNode;
                        xparam.Add(node);
                    }
                    SettingsList.Add(xparam);
                }
                else
                {
                    if (param.Value != null)
                    {
                        // The text comes from ToString, so a value comes back on reload only if
                        // that output is accepted by its type's Parse(string) or is handled by the
                        // String and Double cases.
                        str_value = param.Value.ToString();
                        type = param.Value.GetType().FullName;
                    }

                    XElement xparam = new XElement("Setting", str_value);

                    XAttribute xattr = new XAttribute("name", param.Key);
                    xparam.Add(xattr);
                    XAttribute xattrdt = new XAttribute("type", type);
                    xparam.Add(xattrdt);
                    SettingsList.Add(xparam);
                }
            }

            if (_reportSettings != null)
            {
                foreach (IReportSetting report_setting in _reportSettings)
                {
                    report_setting.WriteSettings(SettingsList);
                }
            }

            // Save replaces any existing file at that path.
            configDoc.Save(fileName);
        }

        /// <summary>
        /// A blank name is ignored. When ProjectSettingsObject has the property, the value goes
        /// there and the dictionary is left alone; otherwise the entry is added or overwritten.
        /// </summary>
        public static void setParameter(String parameterName, Object value)
        {
            if (String.IsNullOrWhiteSpace(parameterName))
            {
                return;
            }

            if (ProjectSettingsObject != null && ProjectSettingsObject.getProperty(parameterName) != null)
            {
                ProjectSettingsObject.setPropertyValue(parameterName, value);
                return;
            }

            if (_parameters.ContainsKey(parameterName))
            {
                _parameters[parameterName] = value;
            }
            else
            {
                _parameters.Add(parameterName, value);
            }
        }

        /// <summary>
        /// The stored object is cast to T, which for value types is an unboxing that must match
        /// exactly: a value stored as Int32 and read as Double throws InvalidCastException. Values
        /// loaded without a type attribute are strings.
        /// </summary>
        public static T getParameter<T>(String parameterName, T defaultValue)
        {
            if (String.IsNullOrWhiteSpace(parameterName))
            {
                return defaultValue;
            }

            if (ProjectSettingsObject != null && ProjectSettingsObject.getProperty(parameterName) != null)
            {
                return ProjectSettingsObject.getPropertyValue<T>(parameterName);
            }

            if (!_parameters.ContainsKey(parameterName))
            {
                return defaultValue;
            }

            return (T)_parameters[parameterName];
        }


        public static Color GetParameterColor(string parameterName, Color default_color)
        {

            // -16777216 is 0xFF000000 as a signed int, so the sum packs an opaque ARGB value. Pure
            // red (255, 0, 0) gives -16777216 + 16711680 = -65536, which is 0xFFFF0000.
            int default_colorInt = -16777216 + (default_color.R << (16)) + (default_color.G << (8)) + default_color.B;
            int iclr = getParameter(parameterName, default_colorInt);

            // Only the low three bytes are read back and FromRgb makes the colour opaque, so any
            // stored alpha is dropped; for example, -65536 yields (255, 0, 0).
            return Color.FromRgb((byte)((iclr >> 16) & 0xFF), (byte)((iclr >> 8) & 0xFF), (byte)((iclr >> 0) & 0xFF));
        }
        /// <summary>
        /// Packs the colour the same way as the default in GetParameterColor, so values written
        /// here read back through it unchanged apart from alpha.
        /// </summary>
        public static void SetParameterColorAsInt(string parameterName, Color color)
        {
            int iclr = -16777216 + (color.R << (16)) + (color.G << (8)) + color.B;
            setParameter(parameterName, iclr);
        }


        /// <summary>
        /// Takes no default and skips ProjectSettingsObject, so a missing name throws
        /// KeyNotFoundException.
        /// </summary>
        public static T getParameter<T>(String parameterName)
        {
            return (T)_parameters[parameterName];
        }

        /// <summary>
        /// Checks the dictionary only, not ProjectSettingsObject.
        /// </summary>
        public static bool isParameterExists(String parameterName)
        {
            return _parameters.ContainsKey(parameterName);
        }

        public static void RemoveParameter(string parameterName)
        {
            if (_parameters.ContainsKey(parameterName))
            {
                _parameters.Remove(parameterName);
            }
        }
        /// <summary>
        /// Для отчетов
        /// </summary>
        public static List<IReportSetting> GetReportSettings()
        {
            return _reportSettings;
        }


        /// <summary>
        /// Asks each top-level entry's FindSetting in list order and returns the first match's
        /// flag. A name found nowhere counts as checked.
        /// </summary>
        public static bool GetReportSettingsChecked(string SettingName)
        {
            bool result = true;

            foreach (IReportSetting item in _reportSettings)
            {
                IReportSetting found = item.FindSetting(SettingName);
                if (found != null)
                {
                    return found.IsInsertToReport.Value;
                }
            }

            return result;
        }



        /// <summary>
        /// A depth-first search in list order: each item is matched by SettingName before its
        /// children are searched, the first match ends the search, and null is returned when
        /// nothing matches.
        /// </summary>
        static IReportSetting FindReportSetting(List<IReportSetting> reportSettings, string SettingName)
        {
            IReportSetting reportSetting = null;
            foreach (IReportSetting item in reportSettings)
            {
                if (item.SettingName == SettingName)
                {
                    reportSetting = item;
                }
                else
                {
                    reportSetting = FindReportSetting(item.ReportSettings, SettingName);
                }
                if (reportSetting != null)
                {
                    break;
                }
            }
            return reportSetting;
        }

        /// <summary>
        /// An unknown name is ignored.
        /// </summary>
        public static void SetIsInsertToReportByNameSetting(string SettingName, bool val)
        {
            IReportSetting reportSetting = FindReportSetting(_reportSettings, SettingName);

            if (reportSetting != null)
            {
                reportSetting.IsInsertToReport = val;
            }
        }


        /// <summary>
        /// Returns false both for an unknown name and for an entry whose flag is unset.
        /// </summary>
        public static bool GetIsInsertToReportByNameSetting(string SettingName)
        {
            bool result = false;


            IReportSetting reportSetting = FindReportSetting(_reportSettings, SettingName);
            if (reportSetting != null)
            {
                result = reportSetting.IsInsertToReport.GetValueOrDefault(false);
            }



            return result;
        }

        /// <summary>
        /// Works like GetReportSettingsChecked, but the found entry counts only when it and every
        /// ancestor are checked. A name found nowhere still returns true.
        /// </summary>
        public static bool GetReportSettingsDeepChecked(string SettingName)
        {
            bool result = true;

            foreach (IReportSetting item in _reportSettings)
            {
                IReportSetting found = item.FindSetting(SettingName);
                if (found != null)
                {
                    return GetReportSettingsParentsChecked(found);
                }
            }

            return result;
        }

        /// <summary>
        /// Walks up the Parent chain and stops at the first unchecked level. An unset flag counts
        /// as unchecked, so a child set to true under a parent with null returns false.
        /// </summary>
        public static bool GetReportSettingsParentsChecked(IReportSetting setting)
        {
            bool result = setting.IsInsertToReport.GetValueOrDefault(false);

            IReportSetting parent_settings = setting.Parent;

            while (result && parent_settings != null)
            {
                result = parent_settings.IsInsertToReport.GetValueOrDefault(false);
                parent_settings = parent_settings.Parent;
            }

            return result;
        }

        static public string SmokeViewPathDefaultPath
        {
            get
            {
                // Rebuilt on each read from the entry assembly's folder and a fixed relative path,
                // and used as the fallback value for "SmokeViewPath".
                string exeFolder = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                return exeFolder + @"\3rdparty\Smokeview\smokeview.exe";
            }
        }

        /// <summary>
        /// Widths selected by a chart line's width index through LineWidthIndex2Width; index 0
        /// gives 1.0 and index 3 gives 3.
        /// </summary>
        static readonly double[] _lineWidthArray = new double[] { 1.0, 1.5, 2, 3 };

        public static List<Color> GetEvacuationPathsColors()
        {
            return _EvacuationPathsColors.GetAllColors();
        }


        /// <summary>
        /// The cached colours object itself becomes the parameter value, so saveConfig writes it
        /// through ToString and loadConfig feeds it back through Parse.
        /// </summary>
        public static void SetEvacuationPathsColors(List<Color> colors)
        {
            _EvacuationPathsColors.SetColors(colors);
            setParameter("EvacuationPathsColors", _EvacuationPathsColors);
        }
        public static void SetToDefaultChartLineSettings()
        {
            // Replaces the cached object instead of clearing it, then stores the new instance as
            // the parameter.
            _ChartLineSettings = new CChartLineSettings();
            setParameter("ChartLineSettings", _ChartLineSettings);
        }


        public static List<string> GetChartLineSettings()
        {
            return _ChartLineSettings.GetChartLineSettings();
        }


        /// <summary>
        /// Updates the cached object in place and stores it again so the dictionary holds the
        /// current instance.
        /// </summary>
        public static void SetChartLineSettings(List<string> ChartLineSettings)
        {
            _ChartLineSettings.SetChartLineSettings(ChartLineSettings);
            setParameter("ChartLineSettings", _ChartLineSettings);
        }


        /// <summary>
        /// Returns false, with white, width index 0 and type 0, when there are no line settings.
        /// Otherwise the index wraps around the count: with 4 settings, index 9 becomes 5 and then
        /// 1, so chart series cycle through the configured lines.
        /// </summary>
        public static bool GetChartLineColor(int index, out Color line_color, out int line_width_index, out int line_type)
        {
            line_color = Colors.White;
            line_width_index = 0;
            line_type = 0;

            if (_ChartLineSettings.Count == 0)
            {
                return false;
            }

            while (index >= _ChartLineSettings.Count)
            {
                index -= _ChartLineSettings.Count;
            }

            _ChartLineSettings.GetColorByIndex(index, out line_color, out line_width_index, out line_type);


            return true;
        }


        public static int GetIndexByColor(Color line_color)
        {
            return _ChartLineSettings.GetIndexByColor(line_color);
        }


        /// <summary>
        /// An out-of-range index falls back to the first width: index 2 gives 2.0, while index 7
        /// gives 1.0.
        /// </summary>
        public static double LineWidthIndex2Width(int line_width_index)
        {
            if (_lineWidthArray.Length > line_width_index)
            {
                return _lineWidthArray[line_width_index];
            }
            else
            {
                return _lineWidthArray[0];
            }
        }

    }
}

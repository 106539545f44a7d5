/*
 * Translates text keys through a key-to-text table loaded from language files in the Languages
 * folder next to the application. initialize first scans every *.lng file and maps the language
 * attribute of its first "sections" element to that file's path, then loads the table for the
 * default culture. changeLocalization reloads the table for another culture. getL returns the key
 * itself when no translation is loaded, so untranslated text still shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using telrara.Info;

namespace telrara.Buses
{
    public static class LocalizerBus
    {
        /// <summary>
        /// Used at startup and as the fallback when a requested culture has no language file;
        /// setDefaultCulture must run before initialize to affect the first load.
        /// </summary>
        private static String _defaultCultureName = "ru-RU";
        /// <summary>
        /// Maps culture name to file path. The first file found for a culture wins, and later files
        /// with the same language are ignored; the table is never cleared, so a repeated initialize
        /// keeps earlier entries.
        /// </summary>
        private static IDictionary<String, String> _cultureTable = new Dictionary<String, String>();
        private static IDictionary<String, String> _resourseList = new Dictionary<String, String>();
        private static CultureInfo _currentCultureInfo = null;

        public static void setDefaultCulture(String defaultCultureName)
        {
            _defaultCultureName = defaultCultureName;
        }

        public static void initialize()
        {
            loadCultures();

            _currentCultureInfo = new CultureInfo(_defaultCultureName);
            loadLocalization();
        }

        /// <summary>
        /// The CultureInfo constructor throws for an unknown culture name before anything changes.
        /// A valid name without a language file falls back to the default culture.
        /// </summary>
        public static void changeLocalization(String cultureName)
        {
            _currentCultureInfo = new CultureInfo(cultureName);
            loadLocalization();
        }

        /// <summary>
        /// A null or empty key gives an empty string, and a key missing from the table comes back
        /// unchanged.
        /// </summary>
        public static String getL(String key)
        {
            if (String.IsNullOrEmpty(key))
            {
                return "";
            }

            if (_resourseList.ContainsKey(key))
            {
                return _resourseList[key];
            }
            return key;
        }

        private static void loadCultures()
        {
            String appPath = System.AppDomain.CurrentDomain.BaseDirectory + "Languages\\";
            // A missing folder only logs a warning and leaves the culture table empty, so getL
            // then returns keys unchanged.
            if (!Directory.Exists(appPath))
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "LocalizeBus. Languages\\ directory not found.");
                return;
            }

            foreach (String fileName in Directory.GetFiles(
                appPath, "*.lng"))
            {
                String cultureName = getCultureName(fileName);

                if (cultureName != null &&
                    !cultureName.Equals(String.Empty) &&
                    !_cultureTable.ContainsKey(cultureName))
                {
                    _cultureTable.Add(cultureName, fileName);
                }
            }
        }

        /// <summary>
        /// Reads only as far as the first "sections" start element that has attributes and takes
        /// its language attribute. A file that fails to read, or lacks that attribute, ends in the
        /// catch, logs a warning and yields an empty name, which loadCultures skips. With the
        /// resolver set to null, the reader does not fetch external resources.
        /// </summary>
        private static String getCultureName(String fileName)
        {
            NameTable nt = new NameTable();
            XmlTextReader xtr = null;

            try
            {
                xtr = new XmlTextReader(File.OpenText(fileName), nt);
                xtr.XmlResolver = null;
                while (xtr.Read())
                {
                    if (xtr.IsStartElement() && xtr.LocalName.Equals("sections") && xtr.HasAttributes)
                    {
                        String lan = xtr.GetAttribute("language");
                        return lan.Trim();
                    }
                }
            }
            catch (Exception e)
            {
                ErrorBus.addError(MessagePriority.MESSAGE_PRIORITY_WARNING, "LocalizeBus. File reading error. Message: " + e.Message);
            }
            finally
            {
                if (xtr != null)
                {
                    xtr.Close();
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// If the default culture has no file either, the lookup throws, the empty catch swallows
        /// it, and the previous translations stay in use. The table is cleared only after the file
        /// has loaded, so a load failure also keeps the old table.
        /// </summary>
        private static void loadLocalization()
        {
            try
            {
                if (!_cultureTable.ContainsKey(_currentCultureInfo.Name))
                {
                    _currentCultureInfo = new CultureInfo(_defaultCultureName);
                }

                if (!File.Exists(_cultureTable[_currentCultureInfo.Name]))
                {
                    return;
                }

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(_cultureTable[_currentCultureInfo.Name]);

                _resourseList.Clear();
                foreach (XmlNode section_node in doc.DocumentElement.ChildNodes)
                {
                    if (section_node.NodeType == XmlNodeType.Element &&
                        section_node.LocalName.Equals("section"))
                    {
                        XmlElement section_element = (XmlElement)section_node;
                        String sectionName = section_element.GetAttribute("name");

                        foreach (XmlNode data_node in section_element.ChildNodes)
                        {
                            if (data_node.NodeType == XmlNodeType.Element &&
                                data_node.LocalName.Equals("data"))
                            {
                                XmlElement data_element = (XmlElement)data_node;
                                if (data_element.HasAttribute("name"))
                                {
                                    String key = data_element.GetAttribute("name");
                                    String value = data_element.InnerText;

                                    // Assigning through the indexer means a key repeated in any
                                    // section takes its last value; section names do not separate
                                    // keys.
                                    _resourseList[key] = value;
                                }
                            }

                        }
                    }
                }


            }
            catch (Exception)
            {
            }
        }

    } 
}

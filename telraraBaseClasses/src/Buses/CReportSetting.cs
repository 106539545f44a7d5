/*
 * Base tree node for report settings. Each node carries an on/off flag, a key, names, a child list
 * and a link to its parent. A node is written to XML as a "Setting" element named by SettingName,
 * with nested child elements named by SettingsItemName. Reading does not create nodes: it merges
 * stored values into existing children matched by Key or SettingName. So SetDefault must build the
 * children before ReadSettings runs, and an item in the XML with no match is dropped. Enumerating
 * a node yields its direct children.
 */
using telrara.Common;
using telrara.Report;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace telrara.Buses
{
    public abstract class CReportSetting : IReportSetting, IEnumerable<IReportSetting>, IEnumerable
    {
        protected CReportSetting()
        {
        }

        public enum NodeTypes
        {
            Unkown,
            Check,
            Radio
        }

        /// <summary>
        /// Number of paragraphs that removeParagraph takes before and after the key in the
        /// subclasses' Accept.
        /// </summary>
        public int RemoveCountBefore { get; set; } = 0;
        public int RemoveCountAfter { get; set; } = 0;
        public abstract void Accept(IWordDocument out_document);

        /// <summary>
        /// Subclasses call this and then rebuild their children.
        /// </summary>
        public virtual void SetDefault()
        {
            IsInsertToReport = true;
        }

        /// <summary>
        /// Depth-first search that checks the node itself first. The first match wins, and null
        /// means no node in the subtree has that name.
        /// </summary>
        public IReportSetting FindSetting(string setting_name)
        {
            if (this.SettingName == setting_name) return this;
            foreach(IReportSetting setting in this.ReportSettings)
            {
                if(setting.SettingName == setting_name)
                {
                    return setting;
                }
                else
                {
                    IReportSetting findSetting = setting.FindSetting(setting_name);
                    if (findSetting != null)
                        return findSetting;
                }
            }
            return null;
        }

        /// <summary>
        /// Defaults shared by every subclass unless its constructor changes them.
        /// </summary>
        public string SettingName { get; set; } = "TableSettings";
        public string SettingsItemName { get; set; } = "TableSettingsItem";
        public string Key { get; set; }
        public string UIName { get; set; }
        /// <summary>
        /// RemoveFromReport and AddIsInsertToReport treat null as true.
        /// </summary>
        public bool? IsInsertToReport { get; set; } = true;
        public List<IReportSetting> ReportSettings { get; set; } = new List<IReportSetting>();
        public IReportSetting Parent { get; set; }
        public bool IsSingleSelect { get; set; } = false;
        public bool IsVisible { get; set; } = true;

        public IEnumerator<IReportSetting> GetEnumerator()
        {
            return ReportSettings.GetEnumerator();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return ReportSettings.GetEnumerator();
        }

        public bool RemoveFromReport()
        {
            // Example: own flag true, parent flag false. The loop sets retVal to false and stops,
            // and the method returns true, meaning remove. A null flag counts as on.
            bool retVal = IsInsertToReport ?? true;

            var parent = Parent;

            while (retVal && parent != null)
            {
                retVal = retVal && (parent.IsInsertToReport ?? true);
                parent = parent.Parent;
            }

            return !retVal;
        }

        public void AddReportSetting(IReportSetting item)
        {
            ReportSettings.Add(item);
            // Setting Parent is what lets RemoveFromReport walk up the chain.
            item.Parent = this;
        }

        protected static T Deserialize<T>(System.IO.Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stream);
        }

        protected void SetItem(CReportSetting item)
        {
            if (item == null)
            {
                return;
            }

            IReportSetting findValue = null;

            // Key takes priority over SettingName. Only UIName and IsInsertToReport are copied
            // onto the existing node.
            if (!string.IsNullOrEmpty(item.Key))
            {
                findValue = this.ReportSettings.Find(i => i.Key == item.Key);
            }
            else if (!string.IsNullOrEmpty(item.SettingName))
            {
                findValue = this.ReportSettings.Find(i => i.SettingName == item.SettingName);
            }

            if (findValue != null)
            {
                findValue.UIName = item.UIName;
                findValue.IsInsertToReport = item.IsInsertToReport;
            }
        }

        public void Clear()
        {
            // Resets to the defaults rather than emptying the node.
            SetDefault();
        }

        public void ReadSettings(XElement rootNode)
        {
            if (rootNode == null)
            {
                return;
            }

            // Every "Setting" element with this node's name is applied, so a later one overrides
            // an earlier one. Only direct child items are read.
            foreach (XElement e in rootNode.Elements("Setting"))
            {
                var nameAttribute = e.Attribute("name");

                if (nameAttribute != null && nameAttribute.Value == this.SettingName)
                {
                    var isInsertToReportAttribute = e.Attribute("IsInsertToReport");

                    if (isInsertToReportAttribute != null)
                    {
                        this.IsInsertToReport = bool.Parse(isInsertToReportAttribute.Value);
                    }

                    ReadChildsSettings(e);
                }
            }
        }

        private void ReadChildsSettings(XElement rootNode)
        {
            foreach (XNode childNode in rootNode.Nodes())
            {
                var childElement = childNode as XElement;

                if (childElement != null && childElement.Name == SettingsItemName)
                {
                    // A temporary CReportTableSettings that only carries values to SetItem,
                    // whatever this node's own type is. Without a name attribute its SettingName
                    // stays "TableSettings".
                    var setting = new CReportTableSettings();

                    var nameAttribute = childElement.Attribute("name");

                    if (nameAttribute != null)
                    {
                        setting.SettingName = nameAttribute.Value;
                    }

                    // Table children share the parent's name "TableSettings", so for them the name
                    // lookup is skipped and UIName comes from the XML. Other matched children keep
                    // their current UIName.
                    IReportSetting reportSetting = setting.SettingName == this.SettingName ? null : this.ReportSettings.Find(x => x.SettingName == setting.SettingName);

                    if (reportSetting == null)
                    {
                        var uiNameAttribute = childElement.Attribute("UIName");
                        if (uiNameAttribute != null)
                        {
                            setting.UIName = uiNameAttribute.Value;
                        }
                    }
                    else
                    {
                        setting.UIName = reportSetting.UIName;
                    }

                    var keyAttribute = childElement.Attribute("Key");

                    if (keyAttribute != null)
                    {
                        setting.Key = keyAttribute.Value;
                    }

                    var isInsertToReportAttribute = childElement.Attribute("IsInsertToReport");

                    if (isInsertToReportAttribute != null)
                    {
                        // Without the attribute, the flag stays at the default true.
                        setting.IsInsertToReport = bool.Parse(isInsertToReportAttribute.Value);
                    }

                    this.SetItem(setting);
                }
            }
        }

        public void WriteChildsSettings(XElement rootNode)
        {
            foreach (CReportSetting item in this)
            {
                // Each child is cast to CReportSetting, and its element is named by this node's
                // SettingsItemName.
                XElement element = new XElement(SettingsItemName);
                rootNode.Add(element);

                if (!string.IsNullOrEmpty(item.SettingName))
                {
                    element.Add(new XAttribute("name", item.SettingName));
                }

                element.Add(new XAttribute("UIName", item.UIName));

                if (!string.IsNullOrEmpty(item.Key))
                {
                    element.Add(new XAttribute("Key", item.Key));
                }

                // The call is virtual, so the possibility subclass can leave the attribute out on
                // its root.
                item.AddIsInsertToReport(element);

                foreach (IReportSetting childItem in item)
                {
                    ((CReportSetting)childItem).WriteChildsSettings(element);
                }
            }
        }

        /// <summary>
        /// Produces, for example, &lt;Setting name="TableSettings" IsInsertToReport="true"&gt; with
        /// a TableSettingsItem element for each child. ReadSettings reads this format.
        /// </summary>
        public void WriteSettings(XElement rootNode)
        {
            XElement element = new XElement("Setting");
            rootNode.Add(element);
            element.Add(new XAttribute("name", this.SettingName));
            this.AddIsInsertToReport(element);
            this.WriteChildsSettings(element);
        }

        protected virtual void AddIsInsertToReport(XElement parameterNode)
        {
            // A null flag is written as true.
            parameterNode.Add(new XAttribute("IsInsertToReport", this.IsInsertToReport ?? true));
        }
    }
}

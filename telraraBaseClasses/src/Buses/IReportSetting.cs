/*
 * Describes one node in a tree of report options. Each node has a setting name, a report marker, a
 * display label and a three-state include flag, links to its parent and children, and can write
 * itself to and read itself from the XML settings root. Enumerating a node yields IReportSetting
 * items, and FindSetting looks up a name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using telrara.Report;

namespace telrara.Buses
{
    public interface IReportSetting :IEnumerable<IReportSetting>, IEnumerable
    {
        void WriteSettings(XElement rootNode);
        void ReadSettings(XElement rootNode);

        void Clear();
        void SetDefault();

        void Accept(IWordDocument out_document);

        int RemoveCountBefore
        {
            set;
            get;
        }

        int RemoveCountAfter
        {
            set;
            get;
        }



        string SettingName
        {
            set;
            get;
        }

        string Key
        {
            set;
            get;
        }

        bool IsVisible { set; get; }

        string UIName
        {
            set;
            get;
        }

        /// <summary>
        /// Nullable; ConfigBus's parent walk treats null as unchecked.
        /// </summary>
        bool? IsInsertToReport
        {
            set;
            get;
        }

        IReportSetting Parent
        {
            set;
            get;
        }

        List<IReportSetting> ReportSettings
        {
            set;
            get;
        }

        /// <summary>
        /// Выбрать только 1-ого потомка для любой глубины вложенности 
        /// </summary>
        bool IsSingleSelect
        {
            set;
            get;
        }

        bool RemoveFromReport();

        IReportSetting FindSetting(string setting_name);

    }
}

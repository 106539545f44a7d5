/*
 * Concrete report-setting nodes that, in Accept, remove the paragraphs or tables bound to
 * placeholder keys in a Word document when their setting is switched off. Table and diagram nodes
 * fill in their default child lists in SetDefault. Table children are identified by placeholder
 * Key. Diagram children are identified by SettingName, which is also copied into Key. The
 * possibility node offers three layout choices, each with its own on/off flag. The table node's
 * Accept also visits its children, so one call handles the whole subtree.
 */
using telrara.Common;
using telrara.Report;
using System.Collections.Generic;
using System.Xml.Linq;

namespace telrara.Buses
{
    public class CReportRemoveParagraphSettings : CReportSetting
    {
        /// <summary>
        /// Removes when the flag is null or false. Only this node's own flag is checked, not its
        /// parents'.
        /// </summary>
        public override void Accept(IWordDocument out_document)
        {
            if (!IsInsertToReport.HasValue || !IsInsertToReport.Value)
            {
                if (!string.IsNullOrEmpty(Key))
                    out_document.removeParagraph(Key, RemoveCountBefore, RemoveCountAfter);
            }
        }
    }

    public class CReportRemoveEvacuationPathsSettings : CReportSetting
    {
        public override void Accept(IWordDocument out_document)
        {
            // This node's own flag is not read. Each child whose checked state from
            // ConfigBus.GetReportSettingsParentsChecked is false, and which has a key, has its
            // paragraph removed.
            foreach (IReportSetting setting in ReportSettings)
            {
                if (!ConfigBus.GetReportSettingsParentsChecked(setting))
                {
                    if (!string.IsNullOrEmpty(setting.Key))
                        out_document.removeParagraph(setting.Key, setting.RemoveCountBefore, setting.RemoveCountAfter);
                }
            }
        }
    }

    public class CReportImageRemoveParagraphSettings : CReportRemoveParagraphSettings
    {
        public override void Accept(IWordDocument out_document)
        {
            // When the "<image_extern_velbelia_name>" setting exists and is switched on, one fewer
            // paragraph is removed before this one. The search stops at the first item with that
            // key either way.
            int extern_image_offset = 0;
            foreach (IReportSetting item in ConfigBus.GetReportSettings())
            {
                if(item.Key == "<image_extern_velbelia_name>")
                {
                    if (!(item.IsInsertToReport ?? false))
                    {
                        break;
                    }
                    extern_image_offset = 1;
                        break;
                }
            }

            // For example, with RemoveCountBefore 2 and the external image switched on, only 1
            // paragraph before the key is removed.
            if (!IsInsertToReport.HasValue || !IsInsertToReport.Value)
            {
                if (!string.IsNullOrEmpty(Key))
                    out_document.removeParagraph(Key, RemoveCountBefore - extern_image_offset, RemoveCountAfter);
            }
        }
    }

    public class CReportTableSettings : CReportSetting
    {
        /// <summary>
        /// Passed to removeTable. Only the jam-time table in the default list sets it to false.
        /// </summary>
        public bool RemovePreviousParagraph { get; set; } = true;

        public CReportTableSettings()
        {
            // These names become the XML element names in WriteSettings, WriteChildsSettings and
            // ReadSettings.
            this.SettingName = "TableSettings";
            this.SettingsItemName = "TableSettingsItem";
        }

        public override void SetDefault()
        {
            base.SetDefault();

            // Clearing first means a second SetDefault does not duplicate children.
            // AddReportSetting also sets each child's Parent, which RemoveFromReport follows.
            ReportSettings.Clear();
            GetDefaultListReportSettings().ForEach(reportSetting => AddReportSetting(reportSetting));
        }

        /// <summary>
        /// Builds new instances on every call. Each item keeps the constructor's SettingName
        /// "TableSettings", so SetItem matches them by Key.
        /// </summary>
        public List<CReportTableSettings> GetDefaultListReportSettings()
        {
            return new List<CReportTableSettings> {
                new CReportTableSettings { Key = "<doors_width_table>",         UIName = "Геометрические параметры дверей"                              },
                new CReportTableSettings { Key = "<stairs_width_table>",        UIName = "Геометрические параметры лестничных маршей"                   },
                new CReportTableSettings { Key = "<safety_zones>",              UIName = "Параметры зон безопасности"                                   },
                new CReportTableSettings { Key = "<peoples_in_rooms_table>",    UIName = "Размещение людей"                                             },
                new CReportTableSettings { Key = "<summary_table_people_placement_floor>", UIName = "Сводная таблица размещения людей по этажам"        },
                new CReportTableSettings { Key = "<mobilitygrouppf_match_mobilitygroup>", UIName = "Соответствие профилей Pathfinder параметрам профилей FireRisk" },
                new CReportTableSettings { Key = "<peoples_to_exits_table>",    UIName = "Распределение людей по выходам"                               },
                new CReportTableSettings { Key = "<people_jamtime_table>",      UIName = "Время скопления", RemovePreviousParagraph = false             },
                new CReportTableSettings { Key = "<doors_table>",               UIName = "Информация о прохождении дверей"                              },
                new CReportTableSettings { Key = "<rooms_table>",               UIName = "Информация об использовании помещений"                        },
                new CReportTableSettings { Key = "<profiles_results_table>",    UIName = "Время движения и пройденное расстояние по профилям"           },
                new CReportTableSettings { Key = "<behaviors_results_table>",   UIName = "Время движения и пройденное расстояние по поведениям"         },
                new CReportTableSettings { Key = "<door_distances_table>",      UIName = "Расчетные параметры участков пути"                            },
                new CReportTableSettings { Key = "<rate_vents_table>",          UIName = "Параметры систем противодымной защиты"                        },
            };
        }

        public override void Accept(IWordDocument out_document)
        {
            // RemoveFromReport checks the whole parent chain. If the parent is off, a child table
            // is removed even when the child's own flag is true.
            if (RemoveFromReport() && !string.IsNullOrEmpty(Key))
            {
                out_document.removeTable(Key, RemovePreviousParagraph);
            }

            // Children are applied even after this node's own table has been removed.
            foreach (IReportSetting setting in this.ReportSettings)
            {
                setting.Accept(out_document);
            }
        }
    }

    public class CReportDiagrammSettings : CReportSetting
    {
        public bool RemovePreviousParagraph { get; set; } = true;

        public CReportDiagrammSettings()
        {
            // These names become the XML element names in WriteSettings, WriteChildsSettings and
            // ReadSettings.
            this.SettingName = "DiagrammSettings";
            this.SettingsItemName = "DiagrammSettingsItem";
        }

        public override void SetDefault()
        {
            base.SetDefault();

            ReportSettings.Clear();
            // Clearing first means a second SetDefault does not duplicate children.
            // AddReportSetting also sets each child's Parent, which RemoveFromReport follows.
            GetDefaultListReportSettings().ForEach(reportSetting => AddReportSetting(reportSetting));
        }

        public List<CReportDiagrammSettings> GetDefaultListReportSettings()
        {
            List<CReportDiagrammSettings> retValue = new List<CReportDiagrammSettings> {
                new CReportDiagrammSettings { SettingName = "IsInsertCalculationPointsChartEvacuationTime", UIName = "Время в контрольных точках (время в точках)"            },
                new CReportDiagrammSettings { SettingName = "IsInsertCalculationPointsChartPeoples", UIName = "Время в контрольных точках (количество людей в точках)" },
                new CReportDiagrammSettings { SettingName = "IsInsertTimeMoveToExistsChartsPeopleCount", UIName = "Время движения людей к выходам (количество людей для выхода)" },
                new CReportDiagrammSettings { SettingName = "IsInsertTimeMoveToExistsChartsEvacuationTime", UIName = "Время движения людей к выходам (время для выхода)"    },
                new CReportDiagrammSettings { SettingName = "IsInsertTimeMoveToExistsChartsJamTime", UIName = "Время движения людей к выходам (время скопления для выхода)" },
                new CReportDiagrammSettings { SettingName = "IsInsertTimeMoveAndDistanceByProfilesChartPeopleCount", UIName = "Время движения и пройденное расстояние по профилям (количество людей по профилям)" },
                new CReportDiagrammSettings { SettingName = "IsInsertTimeMoveAndDistanceByProfilesChartMaxTime", UIName = "Время движения и пройденное расстояние по профилям (максимальное время по профилям)" },
                new CReportDiagrammSettings { SettingName = "IsInsertTimeMoveAndDistanceByBehaviorsChartPeopleCount", UIName = "Время движения и пройденное расстояние по поведениям (количество людей по поведениям)" },
                new CReportDiagrammSettings { SettingName = "IsInsertTimeMoveAndDistanceByBehaviorsChartMaxTime", UIName = "Время движения и пройденное расстояние по поведениям (максимальное время по поведениям)" },
                new CReportDiagrammSettings { SettingName = "IsInsertBlockTimeChart", UIName = "Время в контрольных точках (Тбл по точкам)" },
                new CReportDiagrammSettings { SettingName = "IsInsertEvacuationPossibilityChartByPoints", UIName = "Таблица точек сравнения (вероятность эвакуации по точкам)" },
                new CReportDiagrammSettings { SettingName = "IsInsertEvacuationPossibilityChartByBehaviors", UIName = "Таблица точек сравнения (вероятность эвакуации по поведениям)" },
            };

            // Key is copied from SettingName because SetItem matches by Key first whenever Key is
            // non-empty.
            retValue.ForEach(x => x.Key = x.SettingName);
            return retValue;
        }



        /// <summary>
        /// Leaves the document unchanged and does not visit the children.
        /// </summary>
        public override void Accept(IWordDocument out_document)
        {
        }
    }

    public class CReportTablePossibilitySettings : CReportSetting
    {
        public CReportTablePossibilitySettings()
        {
            this.SettingName = "TablePossibility";
            this.SettingsItemName = "TablePossibilityItem";
            // Each child made in SetDefault runs this constructor before its initializer, so the
            // children are single-select as well.
            this.IsSingleSelect = true;
        }

        /// <summary>
        /// The root node has no Parent, so it writes no IsInsertToReport attribute. Only its three
        /// children write one.
        /// </summary>
        protected override void AddIsInsertToReport(XElement parameterNode)
        {
            if (this.Parent != null)
            {
                base.AddIsInsertToReport(parameterNode);
            }
        }

        public override void SetDefault()
        {
            base.SetDefault();

            // Clearing first means a second SetDefault does not duplicate the three choices.
            this.ReportSettings.Clear();

            // "Как в сценарии" starts selected and the other two start off. IsVisible is copied
            // from the parent as it is when SetDefault runs.
            this.AddReportSetting(new CReportTablePossibilitySettings { SettingName = "PointsAsScenario", SettingsItemName = "PointsAsScenarioItem", UIName = "Как в сценарии",  IsInsertToReport = true, IsVisible = this.IsVisible });
            this.AddReportSetting(new CReportTablePossibilitySettings { SettingName = "PointsInColumns", SettingsItemName = "PointsInColumnsItem", UIName = "Точки в столбцах", IsInsertToReport = false, IsVisible = this.IsVisible });
            this.AddReportSetting(new CReportTablePossibilitySettings { SettingName = "PointsInRows", SettingsItemName = "PointsInRowsItem", UIName = "Точки в строках", IsInsertToReport = false, IsVisible = this.IsVisible });
        }

        /// <summary>
        /// Leaves the document unchanged.
        /// </summary>
        public override void Accept(IWordDocument out_document)
        {
        }
    }
}

/*
 * Declares project-wide chart settings: legend docking and size, and whether data filtering is on
 * along with its window width.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IProjectSettings : IObject, ICloneable
    {
        bool IsChartLegendDocking { get; set; }
        int ChartLegendSize { get; set; }

        bool IsDataFiltrationEnabled { get; set; }
        int FiltrationWindowWidth { get; set; }
    }
}

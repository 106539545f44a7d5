namespace rsk.Objects.Charts
{
    using System.Collections.Generic;

    using telrara.Data;

    /// <summary>
    /// Интерфейс класса, выполняющего конвертацию данных для указанного графика из переданных данных указанного источника данных.
    /// </summary>
    public interface IChartDataConverter
    {
        /// <summary>
        /// Выполняет конвертацию переданных данных для указанного источника данных для указанного графика.
        /// </summary>
        /// <param name="source">Источник данных.</param>
        /// <param name="sourceData">Данные из источника данных source.</param>
        /// <returns></returns>
        List<IDataRecord> convert(IChartDataSource source, List<IDataRecord> sourceData);

        /// <summary>
        /// Target chart for convert; it is expected to be set before conversion.
        /// </summary>
        IChart Chart { get; set; }
    }
}

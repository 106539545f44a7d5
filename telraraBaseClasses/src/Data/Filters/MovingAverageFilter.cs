using System.Collections.Generic;

namespace telrara.Data.Filters
{
  /// <summary>
  /// Класс фильтра скользящего окна для наборов данных
  /// </summary>
  public class MovingAverageFilter : IDataFilter
  {
    /// <summary>
    /// Размер окна
    /// </summary>
    private int _windowSize = 20;

    /// <summary>
    /// Конструктор
    /// </summary>
    public MovingAverageFilter()
    {
    }

    /// <summary>
    /// Фильтрация
    /// </summary>
    /// <param name="records">входные данные</param>
    /// <returns>фильтрованные данные</returns>
    public List<IDataRecord> filter(List<IDataRecord> records)
    {
      List<IDataRecord> filteredData = new List<IDataRecord>();
      if(records == null)
      {
        return filteredData;
      }

      for(int i = 0; i < records.Count; ++i)
			{
        // Each output record is a clone. The input list is left unchanged, and the output has the
        // same length and order.
        IDataRecord currentRecord = (IDataRecord)records[i].Clone();
        filteredData.Add(currentRecord);

        // The window is split around i. With size 20 and i = 30, indices 20 to 39 are averaged, 20
        // values. Near the start the window is clipped; for i = 0 it covers indices 0 to 9.
        int firstIndex = i - _windowSize / 2;
        if (firstIndex < 0)
        {
          firstIndex = 0;
        } 

        int lastIndex = i + _windowSize / 2;
        if (lastIndex > records.Count)
        {
          lastIndex = records.Count;
        }

        // Индекс последнего не включается
        int countValues = lastIndex - firstIndex;
        // When the window is empty, the value is kept unchanged. This happens for a window size
        // below 2.
        if (countValues != 0)
        {
          double average = 0;
          for (int j = firstIndex; j < lastIndex; ++ j)
          {
            average += records[j].Value;
          }
          average /= countValues;

          currentRecord.Value = average;
        }
			}

      return filteredData;
    }


    /// <summary>
    /// Размер окна
    /// </summary>
    public int WindowSize
    {
      get { return _windowSize; }
      set { _windowSize = value; }
    }
  }
}

using System;
using System.Collections.Generic;

namespace telrara.Data
{

  /// <summary>
  /// Хранилище данных
  /// </summary>
  public class CDataCollector
  {

    /// <summary>
    /// Словарь разделов со списками данных
    /// </summary>
    private Dictionary<string, List<IDataRecord>>   _records = new Dictionary<string,List<IDataRecord>>();

    /// <summary>
    /// Конструктор
    /// </summary>
    public CDataCollector()
    {
    }


    /// <summary>
    /// Добавить запись данных
    /// </summary>
    /// <param name="sectionId"></param>
    /// <param name="record"></param>
    public void addData(string sectionId, IDataRecord record)
    {
      // A null record is ignored.
      if (record == null)
      {
        return;
      }

      // All public members lock _records. getDataSection locks it again, which is allowed because
      // Monitor locks are reentrant.
      lock (_records)
      {

        List<IDataRecord>   outRecords;

        // The section is created on first use. A null or empty section id is stored under
        // "default".
        outRecords     = getDataSection(CStringGlobalStorage.GetString(sectionId), true);

        record.SourceID        = CStringGlobalStorage.GetString(record.SourceID);
        record.SourceFilePrefix = CStringGlobalStorage.GetString(record.SourceFilePrefix);
        record.ParameterName   = CStringGlobalStorage.GetString(record.ParameterName);
        record.Tag             = CStringGlobalStorage.GetString(record.Tag);

        outRecords.Add(record);
      }
    }


    /// <summary>
    /// Добавить записи данных
    /// </summary>
    /// <param name="sectionId"></param>
    /// <param name="records"></param>
    public void addData(string sectionId, List<IDataRecord> records)
    {
      // A null list is ignored.
      if (records == null)
      {
        return;
      }

      lock (_records)
      {

        List<IDataRecord>   outRecords;

        outRecords     = getDataSection(CStringGlobalStorage.GetString(sectionId), true);
        foreach (IDataRecord record in records)
        {
          record.SourceID = CStringGlobalStorage.GetString(record.SourceID);

          record.SourceFilePrefix = CStringGlobalStorage.GetString(record.SourceFilePrefix);
          record.ParameterName = CStringGlobalStorage.GetString(record.ParameterName);
          record.Tag = CStringGlobalStorage.GetString(record.Tag);
        }

        // Records are appended in the given order after any existing records.
        outRecords.AddRange(records);
      }
      
    }


    /// <summary>
    /// Очистить хранилище от всех данных
    /// </summary>
    public void clear()
    {
      lock (_records)
      {

        // Each list is emptied before the dictionary is dropped. Anyone still holding a list, for
        // example through getAllData, therefore sees it empty.
        foreach (var section in _records)
        {
          List<IDataRecord> outRecords = section.Value;
          if (outRecords != null)
            outRecords.Clear();
        }

        _records.Clear();

        GC.Collect();
      }
    }


    /// <summary>
    /// Удалить записи из указанного раздела по имени тэга
    /// </summary>
    /// <param name="sectionId"></param>
    /// <param name="tag"></param>
    public void removeRecords(string sectionId, string tag)
    {
      // A blank section id does nothing here, unlike addData, which maps a null or empty id to
      // "default".
      if (string.IsNullOrWhiteSpace(sectionId))
      {
        return;
      }

      lock (_records)
      {

        // The section is looked up by exact id, without the "default" mapping.
        if (!_records.ContainsKey(sectionId))
        {
          return;
        }

        // удаляем все записи, если тэг не задан
        if (string.IsNullOrWhiteSpace(tag))
        {
          // A blank tag removes the whole section.
          _records.Remove(sectionId);

          return;
        }

        // получаем записи, и удаляем записи с указанным тэгом
        List<IDataRecord>  records = _records[sectionId];

        if (records == null)
        {
          return;
        }

        // Untagged records are removed together with matching ones. For example, tag "A" removes
        // records tagged "A" or blank and keeps those tagged "B".
        records.RemoveAll(record => string.IsNullOrWhiteSpace(record.Tag) || record.Tag == tag);
      }
    }

    /// <summary>
    /// Удалить записи из указанного раздела по имени тэга
    /// </summary>
    /// <param name="sectionId"></param>
    /// <param name="tag"></param>
    public void removeRecords(string sectionId, string tag, string SourceID)
    {
      if (string.IsNullOrWhiteSpace(sectionId))
      {
        return;
      }

      lock (_records)
      {

        if (!_records.ContainsKey(sectionId))
        {
          return;
        }

        // удаляем все записи, если тэг не задан
        if (string.IsNullOrWhiteSpace(tag))
        {
          _records.Remove(sectionId);

          return;
        }

        // получаем записи, и удаляем записи с указанным тэгом
        List<IDataRecord> records = _records[sectionId];

        if (records == null)
        {
          return;
        }

        // A record is removed if it has a blank tag, or if both its tag and SourceID match. For
        // example, tag "A" with source "S1" keeps an "A"/"S2" record.
        records.RemoveAll(record => (string.IsNullOrWhiteSpace(record.Tag) || record.Tag == tag) 
                                    && (string.IsNullOrWhiteSpace(record.Tag) || record.SourceID == SourceID));
      }
    }

    /// <summary>
    /// Получить данные
    /// </summary>
    /// <param name="sectionId"></param>
    /// <param name="seriesId">См. CDataRecord, описание SeriesId</param>
    /// <param name="sourceFilePrefix">Приставка к имени файла</param>
    /// <returns></returns>
    public List<IDataRecord> getData(string sectionId, string seriesId, string sourceFilePrefix)
    {
      lock (_records)
      {
        //чтобы приставки сравнивались не обращая внимания на регистры поставим их здесь в нижний регистр
        sourceFilePrefix = sourceFilePrefix.ToLower();
        // SourceID must equal seriesId exactly. If either prefix is empty, the record matches.
        // Otherwise the lower-cased query prefix must contain the record's prefix; for example,
        // query "run2_ch" matches record prefix "run2".
        return getDataSection(sectionId, false).FindAll(record => (record.SourceID == seriesId && (string.IsNullOrEmpty(sourceFilePrefix) || string.IsNullOrEmpty(record.SourceFilePrefix) ? string.IsNullOrEmpty(sourceFilePrefix) || string.IsNullOrEmpty(record.SourceFilePrefix) : sourceFilePrefix.Contains(record.SourceFilePrefix))));
      }
    }

    /// <summary>
    /// Проверить наличие данных
    /// </summary>
    /// <param name="sectionId"></param>
    /// <param name="seriesId">См. CDataRecord, описание SeriesId</param>
    /// <returns></returns>
    public bool CheckExistData(string sectionId, string seriesId, string sourceFilePrefix)
    {
      lock (_records)
      {
        sourceFilePrefix = sourceFilePrefix.ToLower();
        // The matching rule is the same as in getData.
        return getDataSection(sectionId, false).Exists(record => (record.SourceID == seriesId && (string.IsNullOrEmpty(sourceFilePrefix) || string.IsNullOrEmpty(record.SourceFilePrefix) ? string.IsNullOrEmpty(sourceFilePrefix) || string.IsNullOrEmpty(record.SourceFilePrefix) : sourceFilePrefix.Contains(record.SourceFilePrefix))));
      }
    }

    /// <summary>
    /// Получить раздел
    /// </summary>
    /// <param name="sectionId"></param>
    /// <param name="createIfNoExists"></param>
    /// <returns></returns>
    private List<IDataRecord> getDataSection(string sectionId, bool createIfNoExists)
    {
      // A null or empty id means "default", but a whitespace-only id is used as it stands.
      if (string.IsNullOrEmpty(sectionId))
      {
        sectionId = "default";
      }

      lock (_records)
      {
        List<IDataRecord>   outRecords;

        // пытаемся найти раздел
        if (!_records.ContainsKey(sectionId))
        {
          outRecords  = new List<IDataRecord>();

          if (!createIfNoExists)
          {
            // Without the create flag, a missing section gives a new list that is not stored, so
            // adding to it keeps nothing.
            return outRecords;
          }

          // если не нашли, но есть флаг создания добавляем
          _records.Add(sectionId, outRecords);
        }
        else
        {
          // раздел найден, получаем коллекцию записей
          outRecords  = _records[sectionId];
        }

        return outRecords;
      }
    }

    public Dictionary<string, List<IDataRecord>> getAllData()
    {
      // The live dictionary is returned, not a copy. Access through it does not take the lock.
      return _records;
    }

    public void setAllData(Dictionary<string, List<IDataRecord>> data)
    {
      // The given dictionary replaces the whole store and is used as it stands.
      _records = data;
    }


    /// <summary>
    /// Дублировать данные на указанные секции данных
    /// </summary>
    /// <param name="sourceSectionId"></param>
    /// <param name="destinationSectionId"></param>
    public void dublicateData(string sourceSectionId, string destinationSectionId)
    {
      lock (_records)
      {
        // не нашли указанного раздела
        if (!_records.ContainsKey(sourceSectionId))
        {
          // If the source section is missing, the destination is left unchanged.
          return;
        }

        // получаем записи данных
        List<IDataRecord>     inRecords   = _records[sourceSectionId];
        List<IDataRecord>     outRecords  = new List<IDataRecord>(inRecords.Count);

        // ставим клоны
        for (int i = 0; i < inRecords.Count; i++)
        {
          IDataRecord     record;

          // The destination gets clones, so later edits in one section do not affect the other.
          record     = inRecords[i].Clone() as IDataRecord;

          outRecords.Add(record);
        }

        // раздел найден. дублируем на него данные
        if (_records.ContainsKey(destinationSectionId))
        {
          // An existing destination section is replaced, not merged.
          _records[destinationSectionId]  = outRecords;
        }
        else
        {
          // не нашли, создаём раздел
          _records.Add(destinationSectionId, outRecords);
        }
      }

    }
  }

}

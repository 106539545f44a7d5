using System;
using System.Collections.Generic;
using System.IO;
using AutoCad;
using telrara.Buses;
using telrara.Common;
using telrara.Executors;
using telrara.Objects;
using telrara.Utils;
using rsk.Data;
using rsk.Objects;

namespace rsk.Helpers
{
  public static class PFUtils
  {

    // К ОДНОЙ ПФ может быть несколько файлов Параметров
    public static bool IsAllInOne(string pfFile, out List<string> occupantPositionFiles)
    {

      string paramFilePrefix = Path.GetFileNameWithoutExtension(pfFile) + "_occupant_";

      string directoryName = Path.GetDirectoryName(pfFile);

      DirectoryInfo directoryInfo = new DirectoryInfo(directoryName);
      IEnumerable<FileInfo> info = directoryInfo.EnumerateFiles();

      occupantPositionFiles = new List<string>();
      foreach (FileInfo fileInfo in info)
      {
        // Any .json file is skipped, even if it starts with the prefix. Other extensions are kept.
        if (Path.GetExtension(fileInfo.FullName).ToLower() == ".json")
          continue;
        if (fileInfo.Name.StartsWith(paramFilePrefix))
        {
          occupantPositionFiles.Add(fileInfo.FullName);
        }
      }

      // The comparison is exact and case-sensitive, and the path is joined with a backslash. A
      // params file whose name differs only in case stays in the list.
      var idx = occupantPositionFiles.IndexOf(directoryName + "\\" + Path.GetFileNameWithoutExtension(pfFile) + "_occupant_params.csv");
      if (idx != -1) // Удаляем из списка без индекса
      {
        occupantPositionFiles.RemoveAt(idx);
      }


      // время модификации файлов с параметрами
      DateTime lastWriteTimeParams = DateTime.MinValue;

      foreach (string occupantPositionFile in occupantPositionFiles)
      {
        DateTime writeTime = new FileInfo(occupantPositionFile).LastWriteTime;
        if (writeTime > lastWriteTimeParams)
        {
          lastWriteTimeParams = writeTime;  // запоминаем время последний записи
        }
      }

      // Расширенные результаты
      string fullPathFile = Path.GetDirectoryName(pfFile) + "\\" + Path.GetFileNameWithoutExtension(pfFile) + "_occupants_detailed.csv";

      // Если дата записи файла 'Параметров' позже даты записи 'Полной информации', то это признак 'Нескольких файлов полной информации'
      return File.Exists(fullPathFile) && new FileInfo(fullPathFile).LastWriteTime > lastWriteTimeParams;

    }


    /// <summary>
    /// Возвращает путь к файлу EXE программы PathFinderResults.exe (в одной папке с программой, открывающей файлы .pth)
    /// Возвращает пустую строку, если запись не нашлась
    /// 
    /// </summary>
    public static string DefaultPathfinderResultsEXE_Path
    {
      get
      {
        string exePath = string.Empty;
        try
        {
          // If no program is registered for ".pth", or the lookup throws, the exception is
          // swallowed and an empty string is returned.
          exePath = Path.Combine(Path.GetDirectoryName(RegistryUtils.GetProgramByExtension(".pth")), "PathfinderResults.exe");
        }
        catch
        {
        }

        return exePath;
      }
    }


    /// <summary>
    /// Получить маску 'имени файла скриншота' для объекта типа 'Сценарий' (полное имя, например для 1-го этажа: "26=qqqqq 1 027a t=" )
    /// </summary>
    public static string GetScreenshotFileName(IScenario scenario, string floorName)
    {
      string pfFile = Path.GetFileNameWithoutExtension(scenario.PfFileName);
      string floor = AutoCad.Utils.MakeAcceptableName(floorName);
      // The hash of the id is the same in every run. It is formatted as at least four hex digits;
      // a negative hash gives eight digits, so the name length can vary.
      int hash = 17;
      foreach (char c in scenario.getId()) hash = unchecked(hash * 31 + c);
      // The name ends with "t=", which acts as a prefix mask for the screenshot file name.
      string fileName = $"{pfFile} {floor} {hash:X4} t=";
      return fileName;
    }
    public static string GetScreenshotFolder(IScenario scenario)
    {
      string pfFile = Path.GetFileNameWithoutExtension(scenario.PfFileName);
      return pfFile + "_screenshots";
    }

    /// <summary>
    /// возвращает параметры путей людских потоков для создания пути эвакуации (параметры по умолчанию)
    /// </summary>
    /// <returns></returns>
    public static List<PFEvacuationPathSetting> GetPFEvacuationPathSettings()
    {
      string settingsPath = CCommonFunctions.getFullFileNameFromCommonApp("PFEvacuationPathSettings.json");
      PFEvacuationPathSettings settings = new PFEvacuationPathSettings() ;
      // Exactly one default setting is returned. The settings file path is resolved but never
      // read.
      settings.Settings.Add(new PFEvacuationPathSetting());
      if (settings!=null)
        return settings.Settings;
      else
        return new List<PFEvacuationPathSetting>();
    }

    private class PFEvacuationPathSettings
    {
      [Newtonsoft.Json.JsonPropertyAttribute("PFEvacuationPathSettings")]
      public List<PFEvacuationPathSetting> Settings { get; set; } = new List<PFEvacuationPathSetting>();
    }

    /// <summary>
    /// Параметры, которые регулируют создания потоков эвакуации
    /// </summary>
    // Поля не создавать! Иначе диалог с параметрами ...
    public class PFEvacuationPathSetting
    {
      // максимальный угол для аппроксимации множества точек отрезком  
      public double AngleAsLine { get; set; } = 5;
      // максимальная длина для отрезка
      public double MaxLineLength { get; set; } = 10;
      //во всем пути
      public int MaxPathPoints { get; set; } = 1000;
      // расстояние, начиная с которого игнорируем близлежащие точки
      public double NearPointDist { get; set; } = 0.6;
      // минимальное расстояние для анализа конечной и начальной точек 
      public double NearStartEndDist { get; set; } = 5;
      // размещаем точки не чаще 
      public double ShotPathPointDist { get; set; } = 0.5;
     /// <summary>
     /// Name and Description have no defaults and stay null unless they are set.
     /// </summary>
     public string Name { get; set; }
      public string Description { get; set; }
    }

    public static SortedDictionary<string, string> MobilityGroup_Match_MobilityGroupPF(IScenario scenario)
    {

      CQuery query = new CQuery(4152);
      MessageBus.sendQuery(query);
      List<MobilityGroupRecord> mobilityGroupRecords = query.getParameter("GroupRecords", new List<MobilityGroupRecord>());

      List<MobilityGroupRecord> mobilityGroupRecordsPF = new List<MobilityGroupRecord>();

      // Создаем список групп только из профилей, которые есть на уровне, по которому формируется сценарий (это только  по аналогии с моими данными)
      List<IPFPeople> pfPeopleList = scenario.getChildCast<IPFPeopleManager>().getChildsCast<IPFPeople>();

      List<IPFProfile> pfProfiles = new List<IPFProfile>();
      scenario.getAllChildsCast<IPFProfile>(pfProfiles);

      foreach (IPFProfile profile in pfProfiles)
      {
        string group = profile.PFName;

        int pfIndex = pfPeopleList.FindIndex((o) => { return @group == o.ProfileName; });
        if (pfIndex >= 0)
        {
          double square = pfPeopleList[pfIndex].Square;
          double Velocity = pfPeopleList[pfIndex].Velocity;
          // Despite the name, this is the diameter of a circle with the given area, d =
          // 2·sqrt(S/π). For example, S = 0.125 gives d ≈ 0.399. The records are later matched on
          // this value.
          double perimeter = 2 * Math.Sqrt(square / Math.PI);
          // Only square and velocity come from the profile. The other constructor arguments are
          // fixed values.
          mobilityGroupRecordsPF.Add(new MobilityGroupRecord(group, square, 0.55, Velocity, 0.37, 0.52,  0.51, 1.1) { IsCreateFromProfile = true, Diameter = perimeter });
        }
      }


      // Справочник имя группы мобильности - имя группы в ПФ
      SortedDictionary<string, string> matchResult;

      //Точность - 0,0001
      Double maxDiff = 0.0001;

      //если не могут сопоставить, выбираем летнюю группу М0-3
      matchResult = new SortedDictionary<string, string>();

      foreach (var pfPeop in mobilityGroupRecordsPF)
      {
        // A group matches only when both diameter and maximum velocity differ by less than
        // maxDiff. When several match, the first in the list returned by the query wins.
        var queryLST = mobilityGroupRecords.FindAll(
          (mg) => { return Math.Abs(mg.Diameter - pfPeop.Diameter) < maxDiff && Math.Abs(mg.MaxVelocity - pfPeop.MaxVelocity) < maxDiff; }
        );

        string key;
        if (queryLST.Count == 0)
        {
          key = "М0-3 (летн)";
        }
        else
        {
          key = queryLST[0].GroupName;
        }
        // Several profiles can match the same group, or several can fall back to "М0-3 (летн)"; for a
        // repeated key the first profile is kept. Keys are mobility-group
        // names and values are profile names.
        if (!matchResult.ContainsKey(key))
          matchResult.Add(key, pfPeop.GroupName);
      }
      return matchResult;
    }
  }
}

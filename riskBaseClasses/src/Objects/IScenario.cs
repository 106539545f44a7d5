namespace rsk.Objects
{
    using System.Collections.Generic;
    using telrara.Objects;
    using rsk.Info;
    using PathFinderToDXF;
    using telrara.Controls;

    /// <summary>
    /// Contract for one fire scenario: risk calculation, protection-system coefficients, linked
    /// simulation files and door data. The implementation is not shown, so only signatures are
    /// fixed here.
    /// </summary>
    public interface IScenario : IObject, IOrderedObject
    {
        void calculateRiskValue();
        /// <summary>
        /// Overload takes the evacuation probability as an argument and returns the risk instead of
        /// storing it, so alternative probabilities can be tried without changing IndividualRisk.
        /// </summary>
        double calculateRiskValue(double evacuationPossibility);
        void calculateRiskValueF11();
        /// <summary>
        /// Same split as calculateRiskValue, for the F11 variant: the parameterless form stores,
        /// the overload returns.
        /// </summary>
        double calculateRiskValueF11(double evacuationPossibility);
        double getKpz();
        string getIndividualRiskString();
        string getIndividualRiskStringShortFormat();
        string getEvacuationPossibilityString();
        int GetDataImportVersion();

        /// <summary>
        /// Удаление связанных с сценарием помещений
        /// </summary>
        /// <param name="room">Помещение</param>
        void removeRoom(IScenarioRoom room);

        string[] getLinkedPFRoomsNames();
        string FdsFileName { get; set; }
        string FdsRelativeFileName { get; set; }
        string FDSFileResourcePath { get; set; }
        string SMVFileResourcePath { get; set; }
        string PFGeometryFileResourcePath { get; set; }
        string PfFileName { get; set; }
        string PfRelativeFileName { get; set; }
        double WaitingTime { get; set; }
        double EvacuationPossibility { get; set; }
        /// <summary>
        /// Pair of a string key and a double value; the key's meaning is set by implementations.
        /// </summary>
        KeyValuePair<string, double> Qp { get; set; }
        /// <summary>
        /// Coefficient settings are held as string-keyed object maps, so callers must cast values
        /// to the type the implementation stored.
        /// </summary>
        Dictionary<string, object> Kap { get; set; }
        double Ppr { get; set; }
        Dictionary<string, object> Kobn { get; set; }
        Dictionary<string, object> Ksoue { get; set; }
        Dictionary<string, object> Kpdz { get; set; }
        double IndividualRisk { get; set; }
        void updateDoorCache();
        void clearDoorCache();
        /// <summary>
        /// Door lookups should follow updateDoorCache; after clearDoorCache the cache must be
        /// rebuilt before lookup.
        /// </summary>
        IPFDoor getDoorByName(string doorName);
        bool IsExitsExists { get; set; }
        double Qj { get; set; }
        double KapIndustry { get; set; }
        double KpdzIndustry { get; set; }
        double KsoueIndustry { get; set; }
        double KplanIndustry { get; set; }
        double KdrIndustry { get; set; }
        double Square { get; set; }
        double VELBELIACalculationTime { get; set; }
        bool IsUseRiskField { get; set; }
        bool IsAddToReport { get; set; }
        IRoom LinkedFireRoom { get; set; }
        bool IsConsiderSOUE { get; set; }
        bool IsConsiderAUPT { get; set; }
        int TotalPeopleCount { get; set; }
        int NonEvacuatedPeopleCount { get; set; }
        int NonEvacuatedJamPeopleCount { get; set; }
        double Psp { get; set; }
        Dictionary<string, object> Kfps { get; set; }
        Dictionary<string, object> Kf { get; set; }
        Dictionary<string, object> Kev { get; set; }
        int PFFileVersion { get; set; }
        string PFVersion { get; set; }
        string FDSVersion { get; set; }
        string PyrosimVersion { get; set; }

        /// <summary>
        /// Где просчитаны ОФП (в Pathfinder или FDS).
        /// </summary>
        string VELBELIACalculationProgram { get; set; }

        bool IsPointsInColumns { get; set; }

        /// <summary>
        /// Класс функциональной пожарной опасности.
        /// </summary>
        string ClassFPO { get; set; }

        /// <summary>
        /// Относится ли версии PathFinder 2019.3.1210 или новее.
        /// </summary>
        /// <returns></returns>
        bool PFVersion_2019_3_1210_or_Newer();

        /// <summary>
        /// Метод, возвращающий значение вероятности эвакуации в сценарии
        /// </summary>
        /// <returns>Вероятность эвакуации. Нормализуется в диапазоне значений [0;1], т.е. например в Password программы число 0,97 будет записано как 97% и выведена строка: "Рассчетное значение Ри = 97%"</returns>
        double getKap();

        /// <summary>
        /// Метод, возвращающий строку для отображения в режиме Password программы
        /// </summary>
        /// <returns>Строка для отображения в Password режиме программы. Например: "Рассчетный коэффициент, К<sub>ап</sub> = 0,97"</returns>
        string getKapString();

        double getKobn();
        string getKobnString();
        double getKsoue();
        string getKsoueString();
        double getKpdz();
        string getKpdzString();

        double getKapIndustrial();

        double getKpdzIndustrial();

        double getKsoueIndustrial();

        double getKplanIndustrial();

        double getKdrIndustrial();
        double getKfps();
        string getKfpsString();
        double getKf();
        string getKfString();
        double getKev();
        string getKevString();
        /// <summary>
        ///  Метод для очистки всех внутренних переменных сценария
        /// </summary>
        void clear();

        /// <summary>
        /// Установка свойства Visible контролов сценария в соответствии с методикой KRIS
        /// </summary>
        void setPropertiesVisibleByMethodic(CalculationMethodic methodic);

        /// <summary>
        /// Метод, рассчитывающий вероятность работы устройств и объектов противопожарной защиты
        /// </summary>
        /// <returns>Метод, рассчитывающий вероятность работы устройств и объектов противопожарной защиты</returns>
        double getDevicesWorkPossibility();

        /// <summary>
        /// Метод, рассчитывающий вероятность работы устройств и объектов противопожарной защиты
        /// </summary>
        /// <returns>Метод, рассчитывающий вероятность работы устройств и объектов противопожарной защиты</returns>
        double getPdv();

        void updatePeopleCount();

        /// <summary>
        /// First argument is any IPFObject, second must be an IPFDoor, so distances can run from
        /// non-door objects to doors.
        /// </summary>
        void AddDoorDistanceValue(IPFObject door1, IPFDoor door2, double distance);
        void ClearDoorDistancesData();
        /// <summary>
        /// Fills DoorDistances; ClearDoorDistancesData should precede a recalculation so old pairs
        /// are not kept.
        /// </summary>
        void CalcDoorDistances();

        /// <summary>
        /// Get-only: the list is filled through AddDoorDistanceValue and CalcDoorDistances, not
        /// replaced.
        /// </summary>
        List<TDoorDistance> DoorDistances { get; }
        List<TEvacuationPaths> EvacuationPaths { get; set; }

        /// <summary>
        /// Both image calls take a progress helper, so they are meant for long-running work shown
        /// in the UI.
        /// </summary>
        PathFinderImages GetPathFinderImages(ProgressBarHelper progressBarHelper);

        void ClearPathFinderImages(ProgressBarHelper progressBarHelper);

        bool IsFormula_6();

        bool IsTrainedStaff { get; set; }

        bool IsWorstCaseScenario { get; set; }

        /// <summary>
        /// Read-only, so it is derived by the implementation rather than set.
        /// </summary>
        bool IsOtherScenario { get; }
    }
}

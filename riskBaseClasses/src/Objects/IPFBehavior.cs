using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    //Тип: Интерфейс IPFBehavior(поведение в системе PathFinder)
    //
    // Функции:
    //    -Интерфейс для для получения полностью готового объекта с файла 
    //группы людей.
    public interface IPFBehavior : telrara.Objects.IObject, ICloneable, IPFObject, IDataSource
    {
        /// <summary>
        /// Counts, distance and time ranges given as min and max pairs. SafetyZones is a list of
        /// ints.
        /// </summary>
        int PeopleCount { get; set; }
        double MinDistance { get; set; }
        double MaxDistance { get; set; }
        double MinTime { get; set; }
        double MaxTime { get; set; }
        int BehaviorIndex { get; set; }
        List<int> SafetyZones { get; set; }
    }
}

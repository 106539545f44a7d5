using telrara.Data;
using telrara.Objects;
using System;

namespace rsk.Objects
{
    // НАЗНАЧЕНИЕ: 
    // Базовый интерфейс для всех PF объектов в проекте
    public interface IPFObject : IObject, ICloneable, IDataSource
    {
        /// <summary>
        /// Base interface of the PathFinder objects. PFName holds the PathFinder name.
        /// </summary>
        string PFName { get; set; }

        /// <summary>
        /// The floor is given both by index and by name.
        /// </summary>
        int FloorIndex { get; set; }
        string FloorName { get; set; }

        double FirstPeopleTime { get; set; }    // Время прибытия первого человека, секунды
        double LastPeopleTime { get; set; }     // Время выхода последнего человека, секунды

        /// <summary>
        /// Flow rate in persons per second.
        /// </summary>
        double MeanFlowRate { get; set; }       // Средняя интенсивность потока людей, чел./с.
        int TotalPeopleCount { get; set; }           // Количество человек в помещении ( ранее totalOccupancyDuration_p )
        double EvacuationTime { get; set; }          // Расчетное время эвакуации в секундах, таймауты на экзит и на помещение
        double StartEvacuationTime { get; set; }     // Время начала эвакуации
        double StartEvacuationTimePeopleTime { get; set; }     // Время начала эвакуации по times человека
    }
}

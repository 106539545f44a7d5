/*
 * Declares a detector-based estimate of evacuation start time. It works from a linked FDS surface
 * or device and a detector type, and gives the time a threshold value is reached and the resulting
 * evacuation start time. Threshold, Tinert, detector spacing and control-zone radius are exposed
 * as IProperty objects so they can be shown or hidden per methodic. Several getters return times
 * in seconds or as formatted strings.
 */
using telrara.Objects;
using rsk.Info;
using rsk.Objects;
using System;
using System.Drawing;

namespace rsk.Objects
{
    public interface IEvacuationStartTimeDetect : IObject, ICloneable
    {
        bool BuildingIsEquippedAPS_SOUE { get; set; }

        IFDSSurface FDSSurface { get; set; }
        IFDSDevice FDSDevice { get; set; }

        double TimeReachThresholdValue { get; set; }                        // расчетное время достижения порогового значении
        double EvacuationStartTime { get; set; }

        string DetectorType { get; set; }

        bool IsArea { get; }

        Image SourceImage { get; }

        double RadiusControlZone { get; set; }     //Радиус зоны контроля для омического извещателя

        // Выполнение всех пересчетов зависимых от свойств
        void CalculateTimeReachThresholdValue();

        double GetF();
        double GetThresholdValue();
        IProperty GetThresholdValueProperty();
        IProperty GetMaximumDistanceBetweenFireDetectors_FieldAreaProperty();
        IProperty GetTinertProperty();

        void SetThresholdDefaultTemperatureValue(double Tmax);
        bool CheckClassFPO();
        double GetTneSeconds();
        double GetTneSeconds(double result);
        double GetTneSecondsFull();
        String GetTimeFormatted(double seconds);
        String getTimeReachThresholdValueStringAutoUnit();
        double CalcF(double L);

        void setPropertiesVisibleByMethodic(CalculationMethodic methodic);

        /// <summary>
        /// Follows the try pattern: the bool return tells whether a value was found for the given
        /// class, and the value itself comes back through result.
        /// </summary>
        bool GetTneForClassFPO(string ClassFPO, out double result);

        double GetRadiusControlZonePropertyValue();
        IProperty GetRadiusControlZoneProperty();

        double GetTthrSeconds();
    }
}

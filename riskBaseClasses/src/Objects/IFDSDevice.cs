using telrara.Objects;
using System;
using telrara.Data;

namespace rsk.Objects
{
    /// <summary>
    /// An FDS DEVC device with setpoint, block time, position and bounds. It is also an
    /// IDataSource.
    /// </summary>
    public interface IFDSDevice : IFDSObject, IObject, ICloneable, IDataSource
    {
        // код устройства SMV (HEAT, STMOKE, SPRINKLER...)
        string Quantity { get; set; }

        // уникальный код устройства
        string SpecId { get; set; }

        // флаг, что ИПП сработали
        bool USE_SETPOINT { get; set; }

        // использовать ручное значение для максимального значения параметра
        bool IsOverrideMaxParameterValue { get; set; }

        // максимальное значение параметра
        double MaxParameterValue { get; set; }

        // значение критерия активации ИПП
        double SETPOINT { get; set; }

        // инвертировать ИПП
        bool IsInverse { get; set; }
        // время блокировки системы противопожарной защиты при срабатывании ИПП
        double BlockTime { get; set; }

        /// <summary>
        /// Held beside BlockTime. ICalculationPoint carries the same pair.
        /// </summary>
        double CalculationTime { get; set; }

        // координаты ИПП
        string XYZ { get; set; }

        /// <summary>
        /// Coordinates exist both as the XYZ string and as the numbers X, Y and Z.
        /// </summary>
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }

        // границы ИПП
        double XMin { get; set; }
        /// <summary>
        /// The XMin to ZMax box is separate from the X, Y, Z point.
        /// </summary>
        double YMin { get; set; }
        double ZMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double ZMax { get; set; }

        // Дополнительная переменная для хранения, сальтному файлу userAxisY
        string UserAxisYName { get; set; }

        // Пользовательское устройство
        bool IsUserCreated { get; set; }

        // Получить нормализованную величину: [0.0; 1.0], с линейной интерполяцией по SETPOINT [0.0, MaxParamValue]
        string getNormalizedQuantity();

        // Получить время срабатывания
        string getBlockTimeString();

        // Получить время срабатывания в минутах
        string getBlockTimeMinutesString();

        /// <summary>
        /// Has no arguments. It works on the device's current Quantity.
        /// </summary>
        void updateQuantityMeasureUnit();
    }
}

using telrara.Objects;
using rsk.Info;
using System;

namespace rsk.Objects
{
    public interface IPointManager : IOrderedObject, IObject, ICloneable
    {
        void setPropertiesVisibleByMethodic(CalculationMethodic methodic);

        /// <summary>
        /// The same pair of visibility-distance properties as on ICalculationPoint.
        /// </summary>
        bool AutoMaxVisibilityDistance { get; set; }
        double MaxVisibilityDistance { get; set; }
        IRoom LinkedRoom { get; set; }

        //флаг, для ускорения загрузки проекта
        bool IsLockUpdateAllViews { get; set; }

        // Будет ли расчет идти по лестницам, в колонку.
        bool IsPointsInColumns { get; set; }
    }
}

/// Тип: интерфейс IPeopleGroup
///
/// Функции: -интерфейс объекта групп мобильности (группа людей, имеющих одинаковую скорость движения в условиях дыма)
/// </summary>

using System;
using telrara.Objects;

namespace rsk.Objects
{
    public interface IPeopleGroup : IObject, ICloneable, IOrderedObject
    {
        //коэффициент скорости
        double Rm { get; set; }

        /// <summary>
        /// Full and short string forms of Rm.
        /// </summary>
        string getRmString();

        string getRmStringShort();
    }
}

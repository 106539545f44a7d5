/// Тип: интерфейс IPeopleDistribution
///
/// Функции: -интерфейс объекта распределения людей по группам мобильности
/// </summary>

using System;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// Ties one mobility group to its Rm and qnm. IPeopleGroup also has its own Rm.
    /// </summary>
    public interface IPeopleDistribution : IOrderedObject, IObject, ICloneable
    {
        IPeopleGroup PeopleGroup { get; set; }

        // rm
        double Rm { get; set; }
        // нормированный быстроходный поток
        double qnm { get; set; }

        string getRimString();

        string get_qnmString();
    }
}

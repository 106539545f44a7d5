using System;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    //Тип: Интерфейс IPFFloor (геометрическая фигура в системе PathFinder)
    //
    // Функции:
    //    -Интерфейс для для получения полностью готового объекта с файла немного другой сложности
    //    -обеспечивает получение полигона фигуры, её названия, позиции по Z.
    public interface IPFFloor : IObject, ICloneable, IPFObject, IDataSource
    {
        /// <summary>
        /// Adds only Z and the report flag. Everything else comes from the inherited interfaces.
        /// </summary>
        double Z { get; set; }
        bool IsAddToReport { get; set; }
    }
}

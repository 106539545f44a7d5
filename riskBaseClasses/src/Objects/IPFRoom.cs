using System;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    //Тип: Интерфейс IPFRoom(объект комната в системе PathFinder)
    //
    // Функции:
    //    -интерфейс для  самостоятельной обработки данных загруженных из ПФ 
    //полностью готового объекта с файла 
    public interface IPFRoom : telrara.Objects.IObject, ICloneable, IPFObject, IDataSource
    {
        /// <summary>
        /// The only member added to IPFObject.
        /// </summary>
        double Area { get; set; }
    }
}

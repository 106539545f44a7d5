using System;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    //Тип: Интерфейс IPFStair(лестница в системе PathFinder)
    //
    // Функции:
    //    -Интерфейс для для получения полностью готового объекта с файла немного другой сложности
    //  IPFStair состоит из того же что и комната 
    public interface IPFStair : telrara.Objects.IObject, ICloneable, IPFObject, IDataSource
    {
        /// <summary>
        /// Two door links and a position, the same members as IPFRamp.
        /// </summary>
        IPFDoor LinkedDoor1 { get; set; }
        IPFDoor LinkedDoor2 { get; set; }
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }
}

using System;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    //Тип: Интерфейс IPFRamp(пандус в системе PathFinder)
    //
    // Функции:
    //    -Интерфейс для для получения полностью готового объекта с файла 
    //  IPFRamp  состоит из того же что и лестница
    public interface IPFRamp : telrara.Objects.IObject, ICloneable, IPFObject, IDataSource
    {
        /// <summary>
        /// Two door links and a position, the same members as IPFStair.
        /// </summary>
        IPFDoor LinkedDoor1 { get; set; }
        IPFDoor LinkedDoor2 { get; set; }
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }
}

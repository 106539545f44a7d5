using System;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    //Тип: Интерфейс IPFDoor (дверь в системе PathFinder)
    //
    // Функции:
    //    -Интерфейс для для получения полностью готового объекта с файла немного другой сложности
    //  IPFRoom выделяем из него так как содержит только 1 parameter
    public interface IPFDoor : telrara.Objects.IObject, ICloneable, IPFObject, IDataSource
    {
        /// <summary>
        /// A door joins two PathFinder objects. Names and object links are kept as separate pairs.
        /// </summary>
        string LinkedRoomName1 { get; set; }
        string LinkedRoomName2 { get; set; }
        IPFObject LinkedObject1 { get; set; }
        IPFObject LinkedObject2 { get; set; }

        /// <summary>
        /// Has no setter. Quantity below is read-only as well.
        /// </summary>
        bool IsExit { get; }

        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
        double Width { get; set; }

        double JamTimeExit { get; set; }

        string ChartName { get; set; }
        string Quantity { get; }

        /// <summary>
        /// A settable flag that sits beside IsExit.
        /// </summary>
        bool IsVirtual { get; set; }
    }
}

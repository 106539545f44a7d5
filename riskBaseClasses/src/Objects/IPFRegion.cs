using telrara.Data;
using telrara.Objects;
using rsk.Data;
using System;

namespace rsk.Objects
{
    //Тип: Интерфейс IPFRegion(регион в системе PathFinder)
    //
    // Функции:
    //    -это по сути пользовательская фигура. Она создается в люике просмотра пафа ,вика,в проект
    // 
    public interface IPFRegion : IObject, ICloneable, IDataSource
		{
		/// <summary>
		/// Series visibility is switched on and off and queried by string id.
		/// </summary>
		void SetVisibleSeries(string id);
		void SetInvisibleSeries(string id);

		bool IsVisibleSeries(string id);

		string PFName { get; set; }
		/// <summary>
		/// Holds its own name, time, box and floor fields rather than inheriting IPFObject.
		/// </summary>
		double EvacuationTime { get; set; }
		double MinX { get; set; }
		double MinY { get; set; }
		double MinZ { get; set; }
		double MaxX { get; set; }
		double MaxY { get; set; }
		double MaxZ { get; set; }
        int FloorIndex { get; set;}
        string FloorName { get; set; }
    }
}

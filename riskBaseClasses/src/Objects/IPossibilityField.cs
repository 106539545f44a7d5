using telrara.Data;
using telrara.Objects;

namespace rsk.Objects
{
    // Поле вероятности эвакуации
    public interface IPossibilityField : IFDSSurface // код:SURF (объект:SURFЯ GRID (сетка), SF_FILE (имя файла) 
    {
        /// <summary>
        /// A single evacuation possibility value on top of the surface settings.
        /// </summary>
        double EvacuationPossibility { get; set; }
    }
}

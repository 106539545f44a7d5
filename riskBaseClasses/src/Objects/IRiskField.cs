using telrara.Data;
using telrara.Objects;

namespace rsk.Objects
{
    // Поле индивидуального риска
    public interface IRiskField : IFDSSurface // код:SURF (объект:SURFЯ GRID (сетка), SF_FILE (имя файла) 
    {
        /// <summary>
        /// Carries an evacuation possibility as well as the individual risk.
        /// </summary>
        double EvacuationPossibility { get; set; }
        double IndividualRisk { get; set; }
    }
}

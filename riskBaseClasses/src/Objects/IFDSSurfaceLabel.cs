using telrara.Objects;

namespace rsk.Objects
{
    /*
	Метка связанная с установкой ИПП. Используется только для срезов.
	&DEVC   XYZ=4.25, 1.0, 2.5,                               
	    PROP_ID='Detector Red' //IsShowLabels (если есть или нет)    
	    ID='ID=H-1.2.1.1.2_SMOKEDETECTOR_R, НД, Rc=7.65 м, R=6.50 м, t=48 с, СВ' //Text В метку Id при экпорт указываем отдельный id все остальное в комментарии     
	    STATISTICS='MEAN' //InitialUnit="index"     
	    RGB=255,0,0     
	    SPATIAL_STATISTIC=SLICE_AVERAGE     
	    SPEC_ID='SPRINKLER'    
	    QUANTITY='TEMPERATURE SLICE'     
	    TEMPORAL_STATISTIC=TIME_MIN 
	    &TAIL 
	    //Инициатор выбранности = Highlight
    */
    public interface IFDSSurfaceLabel
    {
        double X { get; set; }                   // Координата Х для поверхности
        double Y { get; set; }                  // Координата Y для поверхности
        double Z { get; set; }                // Координата Z для поверхности

        string Text { get; set; }                 // Текст метки

        /// <summary>
        /// Colour parts are doubles, while the sample DEVC block above writes RGB as integers from
        /// 0 to 255.
        /// </summary>
        double R { get; set; }                    // Красный цвет
        double G { get; set; }                    // Зелёный цвет
        double B { get; set; }                    // Синий цвет

        double StartTime { get; set; }                    // Время отображения метки на графике
        double EndTime { get; set; }            // Время отображения метки на графике

        /// <summary>
        /// Separate from the StartTime to EndTime window.
        /// </summary>
        bool IsShowAlways { get; set; }
        /// <summary>
        /// When set, the label is drawn on a background colour.
        /// </summary>
        bool IsUseBackgroundColor { get; set; } // Использовать фоновый цвет
    }
}

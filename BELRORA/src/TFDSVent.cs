namespace BELRORA
{
  using System;

  /// <summary>
  /// Класс - описание вентиляции.
  /// </summary>
  public class TFDSVent : TFDSObject
  {
    /// <summary>
    /// Описание поверхности вент. элемента.
    /// </summary>
    public TFDSSurface surf;

    /// <summary>
    /// ID поверхности горения.
    /// </summary>
    public string SURF_ID = string.Empty;

    /// <summary>
    /// Координаты в пространстве ( в метрах ).
    /// </summary>
    public double[] XB = new double[6];

    /// <summary>
    /// SPREAD_RATE - скорость распространения поверхности пожара (if > 0)
    /// </summary>
    public double SPREAD_RATE;

    /// <summary>
    /// Начало пожара.
    /// </summary>
    public double[] XYZ = new double[3];

    /// <summary>
    /// Инициализация объекта по умолчанию.
    /// </summary>
    public TFDSVent()
    {
      ID = "FDSVent";

      // surf stays null until it is linked elsewhere. TFire copies this reference as it stands.
      surf = null;

      SPREAD_RATE = 0.0;
    }

    /// <summary>
    /// Возвращает true, если строка относится к данному классу.
    /// </summary>
    /// <param name="str"> Строка описания FDS </param>
    public override bool LoadFromString(string str)
    {
      int paramnum = FindStringParam("SURF_ID", str, out SURF_ID);

      // The array overload fills XB in place.
      paramnum += FindFloatParam("XB", str, XB) ? 1 : 0;

      // XYZ is read only together with SPREAD_RATE. Otherwise it keeps its zero initial values.
      if (FindFloatParam("SPREAD_RATE", str, out SPREAD_RATE))
      {
        ++paramnum;
        paramnum += FindFloatParam("XYZ", str, XYZ) ? 1 : 0;
      }

      // Every string is accepted, whatever was found in it.
      return true;
    }

    /// <summary>
    /// Печать параметров класса.
    /// </summary>
    public override void PrintOut()
    {
      Log().Add($"VENT XB={XB[0]};{XB[1]};{XB[2]};{XB[3]};{XB[4]};{XB[5]}");
      Log().Add("; SURF_ID=" + SURF_ID);

      // A spread rate is printed only when positive.
      if (SPREAD_RATE > 0.0)
      {
        Log().Add($"; SPREAD_RATE={SPREAD_RATE}");
      }

      Log().Add(Environment.NewLine);
    }
  }
}

namespace BELRORA
{
  using System;

  /// <summary>
  /// Класс очага пожара
  /// </summary>
  public class TFire
  {
    /// <summary>
    /// Ссылка на класс Surface
    /// </summary>
    private TFDSSurface surf;

    /// <summary>
    /// Ссылка на класс Reaction
    /// </summary>
    private TFDSReac reaction;

    /// <summary>
    /// Координаты положения пожара
    /// </summary>
    private double[] XB = new double[6];

    /// <summary>
    /// SPREAD_RATE - скорость распространения поверхности пожара (if > 0)
    /// </summary>
    private double SPREAD_RATE;

    /// <summary>
    /// Начало пожара
    /// </summary>
    private double[] XYZ = new double[3];

    /// <summary>
    /// Конструктор класса: по GPU-вентиляции
    /// </summary>
    /// <param name="vent"> Ссылка на GPU-вентиляцию </param>
    /// <param name="reac"> Ссылка на описание реакции </param>
    public TFire(TFDSVent vent, TFDSReac reac)
    {
      // The coordinate arrays are copied, so later edits to the vent do not move the fire. surf
      // and reac are shared by reference.
      Array.Copy(vent.XB, XB, XB.Length);
      SPREAD_RATE = vent.SPREAD_RATE;
      Array.Copy(vent.XYZ, XYZ, XYZ.Length);

      surf = vent.surf;
      reaction = reac;
    }

    /// <summary>
    /// Конструктор класса: по препятствию
    /// </summary>
    /// <param name="obst"> Ссылка на GPU-препятствие </param>
    /// <param name="i"> Номер грани препятствия </param>
    /// <param name="reac"> Ссылка на описание реакции </param>
    public TFire(TFDSObstruction obst, int i, TFDSReac reac)
    {
      // Face i flattens the box onto one plane. An even i sets max = min, and an odd i sets min =
      // max. Example: XB={0,2,0,3,0,1} with i=5 gives the plane z=1. Any other i leaves a full
      // box, which getFireSquare treats as area 0.
      System.Array.Copy(obst.XB, XB, XB.Length);

      switch (i)
      {
        case 0:
        case 2:
        case 4:
          XB[i + 1] = XB[i];
          break;
        case 1:
        case 3:
        case 5:
          XB[i - 1] = XB[i];
          break;
      }

      // Obstacle faces never spread, so their whole face area burns.
      SPREAD_RATE = 0;

      surf = obst.surf[i];
      reaction = reac;
    }

    /// <summary>
    /// Поиск пло0щади пожара 
    /// </summary>
    /// <param name="T"> Момент времени </param>
    /// <returns> Возвращает площадь пожара </returns>
    public double getFireSquare(double T)
    {
      if (SPREAD_RATE > 0.0)
      {
        // The burning radius grows linearly with time, for example 0.01 m/s at T=100 s gives dist
        // = 1 m.
        double dist = SPREAD_RATE * T;

        // Если группа YZ
        if (XB[0] == XB[1])
        {
          return CCommonFunctions.GetSquare(XB[2], XB[3], XB[4], XB[5], XYZ[1], XYZ[2], dist);
        }

        // Если группа XZ
        if (XB[2] == XB[3])
        {
          return CCommonFunctions.GetSquare(XB[0], XB[1], XB[4], XB[5], XYZ[0], XYZ[2], dist);
        }

        // Если группа XY
        if (XB[4] == XB[5])
        {
          return CCommonFunctions.GetSquare(XB[0], XB[1], XB[2], XB[3], XYZ[0], XYZ[1], dist);
        }
      }
      else
      {
        // Fixed area is the product of the two in-plane extents, for example XB={0,2,0,3,1,1}
        // gives 2·3 = 6.
        if (XB[0] == XB[1]) // Если группа YZ
        {
          return Math.Abs(XB[2] - XB[3]) * Math.Abs(XB[4] - XB[5]);
        }

        if (XB[2] == XB[3]) // Если группа XZ
        {
          return Math.Abs(XB[0] - XB[1]) * Math.Abs(XB[4] - XB[5]);
        }

        if (XB[4] == XB[5]) // Если группа XY
        {
          return Math.Abs(XB[0] - XB[1]) * Math.Abs(XB[2] - XB[3]);
        }
      }

      // A box flat in no direction has no fire area.
      return 0.0;
    }

    /// <summary>
    /// Поиск S( dQ/dS )
    /// </summary>
    /// <param name="T"> Момент времени </param>
    /// <returns> Возвращает мощность очага пожара </returns>
    public double getQ( double T )
    {
      // UpdateFraction must run before Fraction is read. It mutates the surface shared with other
      // fires.
      surf.UpdateFraction( T );

      if( surf.HRRPUA > 0.0 )
      {  
        // Example: area 6, Fraction 0.5, HRRPUA 200 give 6·0.5·200·1000 = 600000.
        return getFireSquare( T ) * surf.Fraction * surf.HRRPUA * 1000.0;
      }
      else
      {
        return getFireSquare( T ) * surf.Fraction * surf.MLRPUA * reaction.HEAT_OF_COMBUSTION * 1000.0;
      }
    }

    /// <summary>
    /// The species outputs use the mass burning rate per area: MLRPUA when positive, otherwise
    /// HRRPUA/HEAT_OF_COMBUSTION. For example, 200/20 = 10. The species yield multiplies this, with
    /// no factor of 1000.
    /// </summary>
    public double getLCO(double T)
    {
      double MLR = surf.MLRPUA > 0 ? surf.MLRPUA : surf.HRRPUA / reaction.HEAT_OF_COMBUSTION;
      surf.UpdateFraction(T);
      return getFireSquare(T) * surf.Fraction * MLR * reaction.YCO;
    }

    public double getLCO2(double T)
    {
      double MLR = surf.MLRPUA > 0 ? surf.MLRPUA : surf.HRRPUA / reaction.HEAT_OF_COMBUSTION;
      surf.UpdateFraction(T);
      return getFireSquare(T) * surf.Fraction * MLR * reaction.YCO2;
    }

    public double getLHCl(double T)
    {
      double MLR = surf.MLRPUA > 0 ? surf.MLRPUA : surf.HRRPUA / reaction.HEAT_OF_COMBUSTION;
      surf.UpdateFraction(T);
      return getFireSquare(T) * surf.Fraction * MLR * reaction.YHCl;
    }

    public double getLO2(double T)
    {
      double MLR = surf.MLRPUA > 0 ? surf.MLRPUA : surf.HRRPUA / reaction.HEAT_OF_COMBUSTION;
      surf.UpdateFraction(T);
      return getFireSquare(T) * surf.Fraction * MLR * reaction.YO2;
    }

    public double getLSm(double T)
    {
      double MLR = surf.MLRPUA > 0 ? surf.MLRPUA : surf.HRRPUA / reaction.HEAT_OF_COMBUSTION;
      surf.UpdateFraction(T);
      return getFireSquare(T) * surf.Fraction * MLR * reaction.YSm;
    }

    /// <summary>
    /// Печать параметров класса
    /// </summary>
    public void PrintOut()
    {
      CCommonFunctions.Log().Add($"   Поверхность пожара: XB={XB[0]};{XB[1]};{XB[2]};{XB[3]};{XB[4]};{XB[5]}{Environment.NewLine}");
    }

    /// <summary>
    /// Печать параметров класса
    /// </summary>
    public void PrintOutProps(double T)
    {
    }
  }
}

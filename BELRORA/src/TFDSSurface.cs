namespace BELRORA
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Класс - описание поверхности.
  /// </summary>
  public class TFDSSurface : TFDSObject
  {
    /// <summary>
    /// Доля поверхности, которая горит.
    /// </summary>
    public double Fraction;

    /// <summary>
    /// Линейная плотность скорости тепловыделения ( W/m² ).
    /// </summary>
    public double HRRPUA;

    /// <summary>
    /// Линейная плотность скорости выгорания ( kg/(m²s) ).
    /// </summary>
    public double MLRPUA;

    /// <summary>
    /// Линейная скорость ( m/s ).
    /// </summary>
    public double VEL;

    /// <summary>
    /// Линейный объёмный расход ( m³/s ).
    /// </summary>
    public double VOLUME_FLOW;

    /// <summary>
    /// Линейный массовый расход ( kg/s ).
    /// </summary>
    public double MASS_FLUX_TOTAL;

    /// <summary>
    /// Тип описания относительно времени.
    /// </summary>
    public TRelationType RelationType;

    /// <summary>
    /// Время достижения полной интенсивности ( s ).
    /// </summary>
    public double TAU;

    /// <summary>
    /// Имя Ramp-файла
    /// </summary>
    public string RAMP_ID;

    /// <summary>
    /// Ссылка на Ramp
    /// </summary>
    public TFDSRamp ramp;

    /// <summary>
    /// Инициализация объекта по умолчанию.
    /// </summary>
    public TFDSSurface()
    {
      ID = "FDSSurface";

      Fraction = 0.0;
      // HRRPUA and MLRPUA start at -1 so that "not given" tests as not positive. PrintOut and
      // TFire test "> 0.0" to decide which of the two is in use.
      HRRPUA = -1.0;
      MLRPUA = -1.0;

      VEL = VOLUME_FLOW = MASS_FLUX_TOTAL = 0.0;
      RelationType = TRelationType.RT_Const;

      ramp = null;
    }



    /// <summary>
    /// Возвращает true, если строка относится к данному классу.
    /// </summary>
    /// <param name="str"> Строка описания FDS </param>
    public override bool LoadFromString(string str)
    {
      // FindStringParam returns a count, which seeds paramnum. The float lookups return bool and
      // add one each.
      int paramnum = FindStringParam("ID", str, out ID);

      // HRRPUA takes precedence. MLRPUA is looked up only when HRRPUA is absent, so a record with
      // both uses HRRPUA.
      bool heatFound = FindFloatParam("HRRPUA", str, out HRRPUA);
      if (!heatFound)
      {
        heatFound = FindFloatParam("MLRPUA", str, out MLRPUA);
      }

      if (heatFound)
      {
        ++paramnum;

        // TAU_Q wins over RAMP_Q. RAMP_Q is searched only when no TAU_Q is present.
        if (FindFloatParam("TAU_Q", str, out TAU))
        {
          RelationType = TRelationType.RT_TAU;
          ++paramnum;
        }
        else
        {
          int res = FindStringParam("RAMP_Q", str, out RAMP_ID);
          paramnum += res;
          if (res != 0)
          {
            RelationType = TRelationType.RT_RAMP;
          }
        }
      }

      // Flow keys are tried in the order VEL, VOLUME_FLOW, MASS_FLUX_TOTAL, and the first one
      // found stops the search.
      bool flowFound = FindFloatParam("VEL", str, out VEL);
      if (!flowFound)
      {
        flowFound = FindFloatParam("VOLUME_FLOW", str, out VOLUME_FLOW);
      }
      if (!flowFound)
      {
        flowFound = FindFloatParam("MASS_FLUX_TOTAL", str, out MASS_FLUX_TOTAL);
      }

      if (flowFound)
      {
        ++paramnum;

        // The flow keys write into the same TAU, RAMP_ID and RelationType as the heat keys.
        // Because they are parsed later, TAU_V or RAMP_V overrides TAU_Q or RAMP_Q when a record
        // has both.
        double tauV;
        if (FindFloatParam("TAU_V", str, out tauV))
        {
          TAU = tauV;
          RelationType = TRelationType.RT_TAU;
        }
        else
        {
          string rampV;
          int res = FindStringParam("RAMP_V", str, out rampV);
          if (res != 0)
          {
            RAMP_ID = rampV;
            RelationType = TRelationType.RT_RAMP;
          }
        }
      }

      // True when the ID or any heat or flow quantity was found.
      return (paramnum > 0) ? true : false;
    }

    /// <summary>
    /// Печать параметров класса.
    /// </summary>
    public override void PrintOut()
    {
      Log().Add("SURF ID=" + ID);

      // Only positive heat values are printed, with HRRPUA preferred as in parsing.
      if (HRRPUA > 0.0 || MLRPUA > 0.0)
      {
        if (HRRPUA > 0.0)
        {
          Log().Add($" HRRPUA={HRRPUA}");
        }
        else
        {
          if (MLRPUA > 0.0)
          {
            Log().Add($" MLRPUA={MLRPUA}");
          }
        }

        switch (RelationType)
        {
          case TRelationType.RT_Const:
            Log().Add(" const");
            break;
          case TRelationType.RT_TAU:
            Log().Add($" TAU_Q={TAU}");
            break;
          case TRelationType.RT_RAMP:
            Log().Add(" RAMP_Q=" + RAMP_ID);
            break;
          default:
            break;
        }
      }

      // Flow values are printed when nonzero, so negative flows appear too.
      if (VEL != 0.0 || VOLUME_FLOW != 0.0 || MASS_FLUX_TOTAL != 0.0)
      {
        if (VEL != 0.0)
        {
          Log().Add($" VEL={VEL}");
        }
        else
        {
          if (VOLUME_FLOW != 0.0)
          {
            Log().Add($" VOLUME_FLOW={VOLUME_FLOW}");
          }
          else
          {
            Log().Add($" MASS_FLUX_TOTAL={MASS_FLUX_TOTAL}");
          }
        }

        // The same RelationType is printed again under the _V names, because one field serves both
        // heat and flow.
        switch (RelationType)
        {
          case TRelationType.RT_Const:
            Log().Add(" const");
            break;
          case TRelationType.RT_TAU:
            Log().Add($" TAU_V={TAU}");
            break;
          case TRelationType.RT_RAMP:
            Log().Add(" RAMP_V=" + RAMP_ID);
            break;
          default:
            break;
        }
      }

      Log().Add(Environment.NewLine);
    }

    /// <summary>
    /// Привязка RAMP-кривой к описанию поверхности
    /// </summary>
    /// <param name="ramps"> Список рамповых кривых </param>
    public void LinkRamp(List<TFDSRamp> ramps)
    {
      // This must run, with a list that contains RAMP_ID, before UpdateFraction on an RT_RAMP
      // surface, because UpdateFraction dereferences ramp. The first ramp with a matching ID is
      // used.
      if (RelationType == TRelationType.RT_RAMP)
      {
        foreach (TFDSRamp r in ramps)
        {
          if (r.ID == RAMP_ID)
          {
            ramp = r;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Обновление <b>fraction</b> для данного момента времени
    /// </summary>
    public void UpdateFraction(double T)
    {
      // The default case leaves Fraction unchanged.
      switch (RelationType)
      {
        case TRelationType.RT_Const:
          Fraction = 1.0;
          break;
        case TRelationType.RT_TAU:
          // Positive TAU gives a tanh ramp, for example TAU=10, T=5 gives tanh(1.5)≈0.905.
          // Negative TAU gives quadratic growth, for example TAU=-10, T=5 gives 0.25. From |T/TAU|
          // ≥ 1 on, the fraction is 1. With TAU=0, any T>0 gives an infinite ratio and therefore
          // 1.
          double RelativeT = T / TAU;
          if ((RelativeT <= -1.0) || (RelativeT >= 1.0))
          {
            Fraction = 1.0;
          }
          else if (TAU < 0.0)
          {
            Fraction = RelativeT * RelativeT;
          }
          else
          {
            Fraction = Math.Tanh(3 * RelativeT);
          }
          break;
        case TRelationType.RT_RAMP:
          Fraction = ramp.GetF(T);
          break;
        default:
          break;
      }
    }
  }
}

namespace BELRORA
{
  /// <summary>
  /// FDS-класс "Время выполнения расчёта".
  /// </summary>
  public class TFDSTime : TFDSObject
  {
    /// <summary>
    /// Время выполнения расчёта t_end [с].
    /// </summary>
    public double t_end;

    /// <summary>
    /// Инициализация объекта по умолчанию.
    /// </summary>
    public TFDSTime()
    {
      ID = "FDSTime";
      t_end = 0.0;
    }

    /// <summary>
    /// Возвращает true, если строка относится к данному классу.
    /// </summary>
    /// <param name="str"> Строка описания FDS </param>
    public override bool LoadFromString(string str)
    {
      // The record is recognised only by the presence of T_END.
      return FindFloatParam("T_END", str, out t_end);
    }
  }
}

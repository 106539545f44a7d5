/*
 * Holds a fixed set of reasons for running a calculation; Values returns the one shared list, so a
 * caller that edits it changes it for all others.
 */
using System.Collections.Generic;

namespace rsk.Data
{
  public static class DataReasonForCalculation
  {
    public static List<string> Values
    {
      get
      {
        return _values;
      }
    }

    #region Данные причин расчетов

    private static readonly List<string> _values = new List<string>()
    {
      "разработка декларации пожарной безопасности",
      "наличие отступлений от требований нормативных документов",
      "отсутствие нормативных требований",
      "подтверждения эффективности мероприятий в рамках СТУ"
    };

    #endregion
  }
}

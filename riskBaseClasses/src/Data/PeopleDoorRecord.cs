namespace rsk.Data
{
  /// <summary>
  /// Используется для чтения режима эвакуации при печати
  /// </summary>
  public class PeopleDoorRecord
  {
    /// <summary>
    /// Door IDs are strings, while people IDs are integers.
    /// </summary>
    public string DoorID { get; set; }
    public string DoorName { get; set; }

    public int PeopleID { get; set; }
    public string PeopleName { get; set; }

    public double RelativeTime { get; set; }
  }

}

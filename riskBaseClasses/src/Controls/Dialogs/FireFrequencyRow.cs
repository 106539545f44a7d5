namespace rsk.Controls.Dialogs
{
    /// <summary>
    /// A row of a fire-frequency table: Qj = A * S^B for a room of area S.
    /// </summary>
    public class FireFrequencyRow
    {
        public string Name { get; set; }
        public double A { get; set; }
        public double B { get; set; }
    }
}

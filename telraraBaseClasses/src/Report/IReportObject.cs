using System;



namespace telrara.Report
{
    /// <summary>
    /// Item that is put into a Word document in place of a key text.
    /// </summary>
    public interface IReportObject : IDisposable // необходимо для устранения лишних объектов из энума и добавление по типу в документ
    {
        String ReplaceKey { get; set; }
        String Header { get; set; }
    }
}

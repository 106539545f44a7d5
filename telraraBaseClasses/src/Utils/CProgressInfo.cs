using System;

namespace telrara.Utils
{
    /// <summary>
    /// Progress state sent with the SHOW_PROGRESS message.
    /// </summary>
    public class CProgressInfo : IProgressInfo
    {
        public String Title { get; set; }
        public String Message { get; set; }
        public int Procent { get; set; }
        public int Timeout { get; set; }
    }
}

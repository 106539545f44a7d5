/*
 * Declares progress state: a title, a message, an int Procent value and an int Timeout.
 */
using System;


namespace telrara.Utils
{
    public interface IProgressInfo
    {
        String Title { get; set; }
        String Message { get; set; }
        int Procent { get; set; }
        int Timeout{ get; set; }
    }
}

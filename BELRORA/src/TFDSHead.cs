/*
 * Holds the task name of an FDS header record; loading succeeds only when FindStringParam returns
 * 1 for CHID.
 */
namespace BELRORA
{
    /// <summary>
    /// FDS-класс "Заголовок": имя задачи CHID.
    /// </summary>
    public class TFDSHead : TFDSObject
    {
        public string CHID = string.Empty;

        public TFDSHead()
        {
            ID = "FDSHead";
        }

        public override bool LoadFromString(string str)
        {
            return FindStringParam("CHID", str, out CHID) == 1;
        }
    }
}

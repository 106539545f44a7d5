namespace Parser.PF.Interfaces
{
    /// <summary>
    /// An object read from a Pathfinder file
    /// </summary>
    public interface IPFObject
    {
    }
}

/*
 * Door summary holding only the common summary fields.
 */
namespace Parser.PF.Objects
{
    public class CPFDoorSummaryResult: CSummaryResult
    {
    }
}

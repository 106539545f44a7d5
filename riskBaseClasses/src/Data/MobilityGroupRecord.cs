/*
 * Plain record for a named group: its Square, Diameter and velocity limits, with separate minimum
 * velocities for stairs and ramps, up and down.
 */
namespace rsk.Data
{
  public class MobilityGroupRecord
  {
    public MobilityGroupRecord()
    {
    }

    /// <summary>
    /// Parameters are positional, with square second and maxVelocity fourth, ahead of the stair and
    /// ramp minimums. Diameter and IsCreateFromProfile are not set here and stay 0 and false.
    /// </summary>
    public MobilityGroupRecord(
      string name,
      double square, 
      double minVelocity, 
      double maxVelocity, 
      double minVelocityStairUp, 
      double minVelocityStairDown, 
      double minVelocityRampUp, 
      double minVelocityRampDown)
    {
      GroupName = name;
      MinVelocity = minVelocity;
      MinVelocityStairUp = minVelocityStairUp;
      MinVelocityStairDown = minVelocityStairDown;
      MinVelocityRampUp = minVelocityRampUp;
      MinVelocityRampDown = minVelocityRampDown;
      MaxVelocity = maxVelocity;
      Square = square;
    }

    public string GroupName { get; set; }

    public double Diameter { get; set; }

    public double Square { get; set; }

    public double MaxVelocity { get; set; }

    public double MinVelocity { get; set; }

    public double MinVelocityStairUp { get; set; }

    public double MinVelocityStairDown { get; set; }

    public double MinVelocityRampUp { get; set; }

    public double MinVelocityRampDown { get; set; }

    public bool IsCreateFromProfile { get; set; }
  }

}

/*
 * Models a rectangular wall opening between two zones, spanning Level to Level+H vertically and
 * Width horizontally. Either zone may be the atmosphere, in which case FDSRoom is null.
 * CalcHoleTrans sets W12 and W21 from the pressure difference at Zone1's mid-height and the
 * density difference between the zones. Where densities differ, it integrates the orifice velocity
 * profile above and below the neutral plane. K scales every flow.
 */
using System;

namespace BELRORA.IntModel
{
    /// <summary>
    /// Отверстие в стене. Между двумя помещениями или между помещением и атмосферой.
    /// </summary>
    public class TWallHole : TZoneLink
    {
        // высота проёма
        public double H;

        // ширина
        public double Width;

        public TWallHole()
            : base()
        {
            Level = H = Width = 0;
        }




        /// <summary>
        /// Расчёт объёмного расхода через отверстие.
        /// </summary>
        public override void CalcHoleTrans()
        {
            W12 = W21 = 0;
            // dro is the difference in hydrostatic gradient per metre; dP_ is Zone1 minus Zone2
            // pressure at Zone1's centre height.
            double dro = (Zone2.Ro - Zone1.Ro) * 9.81;
            double dP_ = Zone1.P - Zone2.Get_P_at_Level(Zone1.HalfHLevel);
            if (Math.Abs(dro) > 1e-10)
            {
                // уровень нейтральной плоскости
                double ZLevel = Zone1.HalfHLevel - dP_ / dro;
                // ZLevel is where the pressure difference dP_ + dro*(z - HalfHLevel) is zero.
                // TrueLevel clamps it into the opening. Example: Level 0 and H 2 with ZLevel 3
                // give TrueLevel 2.
                double TrueLevel;
                if (ZLevel > Level + H)
                    TrueLevel = Level + H;
                else if (ZLevel < Level)
                    TrueLevel = Level;
                else
                    TrueLevel = ZLevel;

                // With Zone2 denser, Zone1 pushes out above the plane and Zone2 pushes in below
                // it. Integrating sqrt(2*dro*(z-ZLevel)/Ro) gives the 2/3 and 1.5 powers. Example:
                // Level 0, H 2 and ZLevel 1 give the bracket 1 for both directions.
                if (dro > 0)
                {
                    if (ZLevel > Level + H)
                        W12 = 0;
                    else
                        W12 = 2.0 / 3.0 * Math.Sqrt(2.0 * dro / Zone1.Ro)*
                            (Math.Pow(Level + H - ZLevel, 1.5) - Math.Pow(TrueLevel - ZLevel, 1.5)) * Width * K;
                    if (ZLevel < Level)
                        W21 = 0;
                    else
                        W21 = 2.0 / 3.0 * Math.Sqrt(2.0 * dro / Zone2.Ro) *
                            (Math.Pow(ZLevel - Level, 1.5) - Math.Pow(ZLevel - TrueLevel, 1.5)) * Width * K;
                }
                else
                {
                    // Mirror case: Zone1 is denser, so the flow from 1 to 2 runs below the plane
                    // and the flow from 2 to 1 above it.
                    if (ZLevel < Level)
                        W12 = 0;
                    else
                        W12 = 2.0 / 3.0 * Math.Sqrt(-2.0 * dro / Zone1.Ro) *
                            (Math.Pow(ZLevel - Level, 1.5) - Math.Pow(ZLevel - TrueLevel, 1.5)) * Width * K;
                    if (ZLevel > Level + H)
                        W21 = 0;
                    else
                        W21 = 2.0 / 3.0 * Math.Sqrt(-2.0 * dro / Zone2.Ro) *
                            (Math.Pow(Level + H - ZLevel, 1.5) - Math.Pow(TrueLevel - ZLevel, 1.5)) * Width * K;
                }
            }
            else
            {
                // Equal densities give a uniform pressure difference, so the whole area carries
                // flow one way at the source zone's velocity; dP_ of 0 leaves both flows 0.
                if (dP_ > 0)
                {
                    W12 = Math.Sqrt(2 * dP_ / Zone1.Ro) * H * Width * K;
                    W21 = 0;
                }
                else
                {
                    W21 = Math.Sqrt(-2 * dP_ / Zone2.Ro) * H * Width * K;
                    W12 = 0;
                }
            }			
        }

        /// <summary>
        /// Prints "atmosphere" for a side without a room, then the geometry; the base class appends
        /// the link-type and flow line.
        /// </summary>
        public override void PrintOut()
        {
            Log().Add("Отверстие в стене: ");
            if (Zone1.FDSRoom != null)
                Log().Add(Zone1.FDSRoom.ID);
            else
                Log().Add("Атмосфера");
            Log().Add("--");
            if (Zone2.FDSRoom != null)
                Log().Add(Zone2.FDSRoom.ID);
            else
                Log().Add("Атмосфера");

            Log().Add(String.Format(" Уровень={0} Высота={1} Ширина={2}", Level, H, Width));
            base.PrintOut();
        }

        /// <summary>
        /// Geometric area, not reduced by the openness fraction K.
        /// </summary>
        public override double GetSquare()
        {
            return H * Width;
        }
    }
}

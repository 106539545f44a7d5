using System;

namespace BELRORA.IntModel
{
    /// <summary>
    /// Отверстие в потолке (перекрытии) на уровне Level площадью Square: между зоной под ним и
    /// зоной над ним или атмосферой.
    /// </summary>
    public class TCeilingHole : TZoneLink
    {
        public double Square;

        /// <summary>
        /// Расход через горизонтальное отверстие по разности давлений зон на его уровне: газ идёт
        /// туда, где давление ниже.
        /// </summary>
        public override void CalcHoleTrans()
        {
            W12 = W21 = 0;
            double dP = Zone1.Get_P_at_Level(Level) - Zone2.Get_P_at_Level(Level);
            if (dP > 0)
                W12 = Math.Sqrt(2 * dP / Zone1.Ro) * Square * K;
            else
                W21 = Math.Sqrt(-2 * dP / Zone2.Ro) * Square * K;
        }

        public override void PrintOut()
        {
            Log().Add("Отверстие в перекрытии: ");
            Log().Add(Zone1.FDSRoom != null ? Zone1.FDSRoom.ID : "Атмосфера");
            Log().Add("--");
            Log().Add(Zone2.FDSRoom != null ? Zone2.FDSRoom.ID : "Атмосфера");
            Log().Add(String.Format(" Уровень={0} Площадь={1}", Level, Square));
            base.PrintOut();
        }

        public override double GetSquare()
        {
            return Square;
        }
    }
}

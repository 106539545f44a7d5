using System;
using System.Collections.Generic;

namespace BELRORA.IntModel
{
	/// <summary>
	/// A connection between two zones; W12 and W21 are volume flows, kept non-negative by the shown
	/// calculations.
	/// </summary>
	public abstract class TZoneLink
	{
		public enum TLinkType 
		{
			ltHole,				// отверстие
            ltVirtualHole,      // виртуальный проём между зонами
			ltFlow12			// "Поток" вентиль (он же "расчётный" воздуховод)
		};
		

		public TZone Zone1;								// первая смежная зона
		public TZone Zone2;								// вторая смежная зона
		public TLinkType LinkType;						// ТИП СВЯЗИ!!

		public double W12;								// объёмный расход через связь из первой зоны во вторую
		public double W21;								// объёмный расход через связь из второй зоны в первую

		public TFDSVent vent = null;					// ссылочка на ДВ, чтобы при расчёте двигать задвижки и вытаскивать изменения параметров поверхности
		public double K;								// доля "открытости" (сечения)
		public double Level;							// уровень расположения

		/// <summary>
		/// Возвращает площадь сечения отверстия или воздуховода.
		/// Должна вызываться перед CalcFlowTrans().
		/// </summary>
		/// <returns></returns>
		public abstract double GetSquare();

		/// <summary>
		/// Массив параметров (координаты сторон вертикального сечения отверстия)
		/// в порядке:
		/// верх право 
		/// верх лево
		/// право верх
		/// право низ
		/// низ право
		/// низ лево
		/// </summary>
		public double[] XB = new double[6];

		/// <summary>
		/// Вычисление перетока газов между помещениями через открытое отверстие
		/// </summary>
		public abstract void CalcHoleTrans();

		/// <summary>
		/// Расчёт перетока газов через отверстие
		/// </summary>
		public void CalcTrans()
		{
			switch (LinkType)
			{
				case TZoneLink.TLinkType.ltHole :
					{
						CalcHoleTrans();
						break;
					}
                // Virtual openings are computed in the same way as real holes.
                case TZoneLink.TLinkType.ltVirtualHole:
                    {
                        CalcHoleTrans();
                        break;
                    }
				case TZoneLink.TLinkType.ltFlow12 :
					{
						CalcFlowTrans();
						break;
					}
			}
		}

		/// <summary>
		/// Вычисление через поток в ответвлении
		/// </summary>
		private void CalcFlowTrans()
		{
			// Fan flow is one-way; its sign picks the direction.
			W12 = W21 = 0;

			double mul;
			// Priority is velocity, then volume flow, then mass flux; only the first non-zero one
			// is used.
			if (vent.surf.VEL != 0)
			{
                mul = GetSquare() * Math.Abs(vent.surf.VEL) * vent.surf.Fraction * K;

                if (vent.surf.VEL > 0)
					W12 = mul;
				else
					W21 = mul;
			}
			else if (vent.surf.VOLUME_FLOW != 0)
			{
				mul = Math.Abs(vent.surf.VOLUME_FLOW) * vent.surf.Fraction * K;
				if (vent.surf.VOLUME_FLOW > 0)
					W12 = mul;
				else
					W21 = mul;
			}
			else if (vent.surf.MASS_FLUX_TOTAL != 0)
			{
				TZone z;
				if (vent.surf.MASS_FLUX_TOTAL > 0)			// массы движутся из 1-й зоны во вторую
					z = Zone1;
				else										// массы движутся из второй в первую
					z = Zone2;
                // Mass flux is turned into volume flow with the density of the upstream zone.
                mul = (GetSquare() * vent.surf.Fraction * K) * Math.Abs(vent.surf.MASS_FLUX_TOTAL) / z.Ro;

                if (vent.surf.MASS_FLUX_TOTAL > 0)
					W12 = mul;
				else
					W21 = mul;
			}


		}



        public static CLogController Log()
        {
            return CLogController.GetInstance();
        }


        /// <summary>
        /// Печатает сведения о связи между двумя зонами.
        /// </summary>
        public virtual void PrintOut()
        {
            if (this.LinkType == TLinkType.ltVirtualHole)
                Log().Add(" Виртуальный");
            else
                if (this.LinkType == TLinkType.ltFlow12)
                {
                    // Repeats the CalcFlowTrans logic for logging and does not change W12 or W21.
                    double W;
                    if (this.vent.surf.VEL != 0)
                    {
                        W = GetSquare() * Math.Abs(this.vent.surf.VEL) * this.vent.surf.Fraction * this.K;
                        if (this.vent.surf.VEL > 0)
                            Log().Add(" W12=" + String.Format("{0}", W));
                        else
                            Log().Add(" W21=" + String.Format("{0}", W));
                    }
                    else
                        if (this.vent.surf.VOLUME_FLOW != 0)
                        {
                            W = Math.Abs(this.vent.surf.VOLUME_FLOW) * this.vent.surf.Fraction * this.K;
                            if (this.vent.surf.VOLUME_FLOW > 0)
                                Log().Add(" W12=" + String.Format("{0}", W));
                            else
                                Log().Add(" W21=" + String.Format("{0}", W));
                        }
                        else
                            if (this.vent.surf.MASS_FLUX_TOTAL != 0)
                            {
                                TZone z;
                                if (this.vent.surf.MASS_FLUX_TOTAL > 0)			// массы движутся из 1-й зоны во вторую
                                    z = this.Zone1;
                                else										// массы движутся из второй в первую
                                    z = this.Zone2;
                                W = (GetSquare() * this.vent.surf.Fraction * this.K) * Math.Abs(this.vent.surf.MASS_FLUX_TOTAL) / z.Ro;

                                if (this.vent.surf.MASS_FLUX_TOTAL > 0)
                                    Log().Add(" W12=" + String.Format("{0}", W));
                                else
                                    Log().Add(" W21=" + String.Format("{0}", W));
                            }
                }
            Log().Add(Environment.NewLine);
        }

        public override string ToString()
        {
            string res = string.Empty;
            // A null zone or one without a room is shown as OUTSIDE.
            if (this.Zone1 != null && this.Zone1.FDSRoom != null)
                res = this.Zone1.FDSRoom.ID + " to ";
            else
                res = "OUTSIDE to ";
            if (this.Zone2 != null && this.Zone2.FDSRoom != null)
                res += this.Zone2.FDSRoom.ID;
            else
                res += "OUTSIDE";
            return res;
        }

        public Dictionary<int, int> Fractions = new Dictionary<int, int>();
	}
}

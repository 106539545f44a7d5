using telrara.Buses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELRORA.IntModel
{
	/// <summary>
	/// Вертикальная зона (слой) внутри помещения.
	/// </summary>
	public class TZone
	{
		public TFDSRoom FDSRoom;					// помещение к которому привязана зона	
		public double Level; // уровень низа
		public double H;// высота
		public double HalfHLevel; // уровень центра
		public double Vol;// объём

		// среднеинтегральные значения параметров
		public double Q0; // поступающий тепловой поток
		public double T; // температура
		public double P; // давление
		public double Ro; // плотность
		public double RoCO; // плотность угарного газа
		public double RoCO2; // углекислого газа
		public double RoHCl; // хлор водорода
		public double RoO2; // кислорода
		public double dRo, dRoCO, dRoCO2, dRoHCl, dRoO2; // производные
		public double Sm, dSm; // оптическая плотность дыма

		// температуры ограждающих конструкций
		public double Tw, Tc, Tf, dTw, dTc, dTf;
		// площади ограждающих конструкций
		public double Fw, Fc, Ff;
		// теплоёмкости материалов
		public double Cw, Cc, Cf;
		// плотности материалов
		public double Row, Roc, Rof;
		// толщины материалов
		public double Sw, Sc, Sf;
		// тепловые потоки
		public double Qw, Qc, Qf;

		public double Tm_0;
		public double eK;//
		public double Kprn_prv;// вспомогательный коэффициент 
		public double Eta;//степень полноты сгорания
		public double PsiNorm;//нормативная массовая скорость выгорания горючего
		public double PsiFact;
		public double Kpsi;// коэффициент участия горючей нагрузки в пожаре

		// все присутствующие в помещении очаги горения
		public List<TFire> Fires = new List<TFire>();
		/// <summary>
		/// One heat release value is appended per PushResults call.
		/// </summary>
		public List<float> HRR = new List<float>();

		// накопленные суммарные о выделении продуктов горения
		public double SumQ, SumLCO, SumLCO2, SumLHCl, SumLO2, SumLSm;


        /// <summary>
        /// Делегат для функции решающей уравнение массо- или энергобаланса
        /// </summary>
        private delegate double PBalanceFunc();

		public List<TZoneLink> Links = new List<TZoneLink>();// связи с другими зонами


		// последнее известное значение давления
		public double LastP;

		// находится ли в очереди на расчёт давления
		public bool IsInQueue;

		// временный флаг
		public bool WorkFlag;

		public bool isHermetic;// является ли зона герметичной, т.е. объемом с постоянной массой

		public TZone()
		{
			FDSRoom = null;		// помещением нет
			Level = 0;			// уровень = 0
			H = 1000;			// высота 1000 мм
			HalfHLevel = 0;		// центр находится на нулевом уровне!
			// Defaults describe the outside atmosphere: no room, huge volume and room-temperature
			// air.
			Vol = 1e10;			// объём рекордный

			Q0 = 0;

			T = 293;
			P = 101300;
			LastP = 101300;

			Ro = 1.2026246283870046;

			// Oxygen mass fraction of air is 0.23.
			RoO2 = Ro * 0.23;

			RoCO = RoCO2 = RoHCl = Sm = 0;
			dRo = dRoCO = dRoCO2 = dRoHCl = dRoO2 = dSm = 0;

			Tw = Tc = Tf = T;
			dTw = dTc = dTf = Fw = Fc = Ff = Cw = Cc = Cf = Row = Roc = Rof = Sw = Sc = Sf = 0;
			Qw = Qc = Qf = 0;

			// The 1L literals just give 1.0 as doubles.
			eK = 1L;
			Kprn_prv = 1L;
			Eta = 1L;

			PsiNorm = PsiFact = 0;
			Kpsi = 1L;

			SumQ = SumLCO = SumLCO2 = SumLHCl = SumLO2 = SumLSm = 0;
			IsInQueue = false;
			isHermetic = false;
		}



        /// <summary>
        /// Расчёт текущих объёмов выделения продуктов горения и тепла
        /// </summary>
        /// <param name="T">время</param>
        public void ProcessFire(double T)
        {
            // Totals are rebuilt from zero each call, so calling twice for the same time gives the
            // same result.
            SumQ = SumLCO = SumLCO2 = SumLHCl = SumLO2 = SumLSm = 0;
            foreach (TFire Fire in this.Fires)
            {
                this.SumQ += Fire.getQ(T);
                this.SumLCO += Fire.getLCO(T);
                this.SumLCO2 += Fire.getLCO2(T);
                this.SumLHCl += Fire.getLHCl(T);
                this.SumLO2 += Fire.getLO2(T);
                this.SumLSm += Fire.getLSm(T);
            }
        }

        public void AddLink(TZoneLink ZL)
        {
            this.Links.Add(ZL);
        }
       



		/// <summary>
		/// Расчёт притока и оттока массы газов и дыма через связи зоны
		/// </summary>
		/// <param name="Param"></param>
		/// <param name="XIn"></param>
		/// <param name="XOut"></param>
		public void GetXInXOut(int Param, out double XIn, out double XOut)
		{
			double w12, w21;
			XIn = XOut = 0;
			foreach (TZoneLink L in Links)
			{
				w21 = L.W21;
				w12 = L.W12;
				switch (Param)
				{
					case 1:
						// Each stream carries the density of the zone it leaves.
						w21 *= L.Zone2.Ro;
						w12 *= L.Zone1.Ro;
						break;
					case 2:
						w21 *= L.Zone2.RoCO;
						w12 *= L.Zone1.RoCO;
						break;
					case 3:
						w21 *= L.Zone2.RoCO2;
						w12 *= L.Zone1.RoCO2;
						break;
					case 4:
						w21 *= L.Zone2.RoHCl;
						w12 *= L.Zone1.RoHCl;
						break;
					case 5:
						w21 *= L.Zone2.RoO2;
						w12 *= L.Zone1.RoO2;
						break;
					case 6:
						w21 *= L.Zone2.Sm;
						w12 *= L.Zone1.Sm;
						break;
				}
				// Links store flow as Zone1-to-Zone2; when this zone is Zone2 the directions are
				// swapped so XIn is always inflow to this zone.
				if (this == L.Zone2)
				{
					double t = w21;
					w21 = w12;
					w12 = t;
				}
				XIn += w21;
				XOut += w12;
			}
			return;
		}

		/// <summary>
		/// Уравнение массобаланса
		/// </summary>
		/// <returns></returns>
		public double MassEq()
		{
			// Flows depend on the current P, so they are recalculated before every balance
			// evaluation.
			foreach (TZoneLink ZL in Links)
				ZL.CalcTrans();
			
			double XIn = 0;
			double XOut = 0;
			GetXInXOut(1, out XIn, out XOut);

			return XIn - XOut;
		}

		/// <summary>
		/// Уравнение энергобаланса
		/// </summary>
		/// <returns></returns>
		public double EnergyEq()
		{
			foreach (TZoneLink ZL in Links)
				ZL.CalcTrans();
			
			double XIn = 0;
			double XOut = 0;
			GetXInXOut(0, out XIn, out XOut);

			// Q0+ Cp*(XIn-XOut)+Eta*Q*Kpsi-Qw-Qc-Qf

			return Q0 + 354550.00000000006 * (XIn - XOut) + Eta * SumQ * Kpsi - Qw - Qc - Qf;
		}

		/// <summary>
		/// Решение уравнения масс- или энергобаланса методом секущих
		/// </summary>
		/// <param name="Epsilon"></param>
		/// <param name="Init"></param>
		/// <returns></returns>
		public bool Secant(double Epsilon, bool Init = false)
		{
			// A hermetic zone keeps its pressure and is reported converged.
			if (isHermetic)
				return true;

			double Fx0, Fx1, X0, X2;

			int i = 0;
			PBalanceFunc BFunc;

			if (Init)
				BFunc = new PBalanceFunc(MassEq);
			else
				BFunc = new PBalanceFunc(EnergyEq);
							
			// Fx1 = Fx0 forces the first pass to take a fixed 0.1 Pa probe step, since a secant
			// needs two points.
			Fx1 = Fx0 = BFunc();
			X0 = P;

			if (Math.Abs(Fx0) > Epsilon)
			{
				do
				{
					// Equal values would divide by zero in the secant formula, so a 0.1 Pa step is
					// taken instead.
					if (Fx0 == Fx1)
					{
						if (Fx0 > 0)
							X2 = P + 0.1;
						else
							X2 = P - 0.1;
						P = X2;
						Fx0 = BFunc();
					}
					else
					{
						X2 = P - (P - X0) * Fx0 / (Fx0 - Fx1);
						X0 = P;
						P = X2;
						Fx1 = Fx0;
						Fx0 = BFunc();
					}
					i++;
				} while (Math.Abs(Fx0) > Epsilon && i < 30);
				// False means the balance was not met on entry, even if the loop reached Epsilon;
				// true means no iteration was needed.
				return false;
			}
			else
				return true;
		}



		/// <summary>
		/// Обновление характеристик состояния среды для пересчета на следующем шаге.
		/// Производится после шага интегрирования.
		/// </summary>
		public void UpdateState()
		{
            // шаг интегрирования (секунд)
            const double Torient = 0.05;

            // Explicit Euler step of fixed 0.05 s; the Calc_Diffs derivatives must be current
            // before this.
            Ro += dRo * Torient;				// продвигаем состояние
            RoCO += dRoCO * Torient;
            RoCO2 += dRoCO2 * Torient;
            RoHCl += dRoHCl * Torient;
            RoO2 += dRoO2 * Torient;
            Sm += dSm * Torient;
            // Temperature comes from the ideal gas law using a mixture molar mass built from
            // species fractions.
            T = P * (0.004 * RoO2 / Ro + 0.016 * RoCO2 / Ro + 0.008 * RoHCl / Ro + 0.028) / (Ro * 8.314);

			Tw += dTw * Torient;
			Tc += dTc * Torient;
			Tf += dTf * Torient;

			// Heat flows use the new T, and Psi/Eta use the new densities, so this order is kept.
			UpdateHeatTransfer();			// пересчитываем передачу тепла
			Calc_Psi_Eta();					// пересчитываем коэффициенты и концентрацию
		}

		/// <summary>
		/// Пересчет теплового баланса
		/// </summary>
		public void UpdateHeatTransfer()
		{
			double nu = (1.0005 + 0.00011904 * (T - 273)) * 1000;			// кинематическая вязкость
			double lam = 0.0244 * Math.Pow(T / 273, 0.82);				// теплопроводность
			double alf = 1.717e-5 * Math.Pow(T / 273, 0.683) / Ro;		// температуропроводность
			double Pr = lam / (nu * Ro);								// число Прандтла
			double Paz = alf / Pr;
			double CoT = 1 / T;
			// Divides by total enclosure area; all three areas zero gives infinity or NaN.
			double CoQ = 0.3 * Eta * SumQ * Kpsi / (Fw + Fc + Ff);
			double Nu;
			double h;

			// Convection is only counted while gas is hotter than the surface; otherwise the
			// surface is set equal to gas temperature and loss is zero.
			if (T > Tw && Fw > 0)
			{
				h = this.H;
				double Gr = 9.81 * CoT * (T - Tw) * h * h * h / (alf * Pr);
				Nu = Math.Pow(0.825 + 0.387 * Math.Pow(Gr, 1.0 / 6.0) /
					Math.Pow(1 + Math.Pow(0.492 / Paz, 9.0 / 16.0), 8.0 / 27.0), 2);//верти.
				Qw = Nu * lam * Fw * (T - Tw) / h;
				Qw += CoQ * Fw;
			}
			else
			{
				Tw = T;
				Qw = 0;
			}

			if (T > Tc && Fc > 0)
			{
				// Ceiling and floor use the square root of their area as length scale.
				h = Math.Pow(Fc, 0.5);
				double Gr = 9.81 * CoT * (T - Tc) * h * h * h / (alf * Pr);
				Nu = 0.16 * Math.Pow(Gr, 1.0 / 3.0);
				Qc = Nu * lam * Fc * (T - Tc) / h;
				Qc += CoQ * Fc;
			}
			else
			{
				Tc = T;
				Qc = 0;
			}

			if (T > Tf && Ff > 0)
			{
				h = Math.Pow(Ff, 0.5);
				double Gr = 9.81 * CoT * (T - Tf) * h * h * h / (alf * Pr);
				Nu = 0.13 * Math.Pow(Gr, 1.0 / 3.0);
				Qf = Nu * lam * Ff * (T - Tf) / h;
				Qf += CoQ * Ff;
			}
			else
			{
				Tf = T;
				Qf = 0;
			}
		}

		/// <summary>
		/// Расчёт степени участия
		/// горючих материалов в пожаре.
		/// </summary>
		public void Calc_Psi_Eta()
		{
			// The exponent b is 1/(1-0.5217...)^2, about 4.84.
			double b = 0.5217391304347826;
			b = Math.Pow(1 - b, -2.0);
			
			Kprn_prv = RoO2 / Ro;
			Kprn_prv = (Kprn_prv - 0) / 0.23;
			// Oxygen factor is normalised to ambient 0.23; at ambient it equals 1, lower oxygen
			// makes it smaller.
			Kprn_prv = Math.Pow(Kprn_prv, b) * Math.Exp(b * (1 - Kprn_prv));
				  
			// No heat release means no fire; coefficients return to neutral and product rates are
			// cleared.
			if (SumQ == 0)  //'отутствует огневой сценарий (pожаp находится в состоянии "Стоп")
			{
				PsiNorm = PsiFact = 0;
				Kpsi = 1;
				Eta = 1;
				SumLCO = SumLCO2 = SumLHCl = SumLO2 = SumLSm = 0;//для отладки (визуализация пожара)
			}
			else
			{
				double XIn = 0;
				double XOut = 0;
				GetXInXOut(5, out XIn, out XOut);

				if (SumLO2 > 0)
					PsiFact = PsiNorm * Kprn_prv + (1 - Kprn_prv) * XIn / SumLO2;
				// Actual burning rate is kept between 0 and the normative rate, so Kpsi stays in
				// 0..1.
				if (PsiFact < 0)
					PsiFact = 0;
				else if (PsiFact > PsiNorm)
					PsiFact = PsiNorm;

				if (PsiNorm > 0)
					Kpsi = PsiFact / PsiNorm;
				else
					Kpsi = 1;
			}
		}

		/// <summary>
		/// Расчёт приращений параметров пожара 
		/// для текущего состояния расчётных параметров.
		/// Результаты вычислений сохраняются в переменных 
		/// dRo, dRoCO, dRoCO2, dRoHCl, dRoO2, dSm, dTw, dTc, dTf.
		/// </summary>
		public void Calc_Diffs()
		{
			double XIn_1;
			double XOut_1;
			GetXInXOut(1, out XIn_1, out XOut_1);
			double XIn_2;
			double XOut_2;
			GetXInXOut(2, out XIn_2, out XOut_2);
			double XIn_3;
			double XOut_3;
			GetXInXOut(3, out XIn_3, out XOut_3);
			double XIn_4;
			double XOut_4;
			GetXInXOut(4, out XIn_4, out XOut_4);
			double XIn_5;
			double XOut_5;
			GetXInXOut(5, out XIn_5, out XOut_5);
			double XIn_6;
			double XOut_6;
			GetXInXOut(6, out XIn_6, out XOut_6);

			// Mass rate includes PsiFact as burnt fuel plus net gas inflow, per unit volume.
			dRo = (PsiFact + XIn_1 - XOut_1) / Vol;
			dRoCO = (XIn_2 - XOut_2 + Eta * SumLCO * Kpsi) / Vol;
			dRoCO2 = (XIn_3 - XOut_3 + Eta*SumLCO2*Kpsi) / Vol;
			dRoHCl = (XIn_4 - XOut_4 + Eta * SumLHCl * Kpsi) / Vol;
			// Oxygen is consumed by the fire, hence the minus sign.
			dRoO2 = (XIn_5 - XOut_5 - Eta * SumLO2 * Kpsi) / Vol;
			dSm = (XIn_6 - XOut_6 + SumLSm * Kpsi) / Vol;

			double S;

			S = Cw * Row * Fw * Sw;
			// Zero heat capacity leaves the previous derivative unchanged.
			if (S != 0)
				dTw = Qw / S;

			S = Cc * Roc * Fc * Sc;
			if (S != 0)
				dTc = Qc / S;

			S = Cf * Rof * Ff * Sf;
			if (S != 0)
				dTf = Qf / S;
		}

		/// <summary>
		/// Загрузка данных ДКФ в ДУ
		/// </summary>
		public void PushResults()
		{
			// в помещении может быть несколько устройств одного типа, но расположенных на разных уровнях, то есть сходимость надо применять ко всему множеству
            foreach (var dvc in FDSRoom.devcs)
            {
                // это устройство привязано к проверяемой зоне?
                if (dvc.XYZ[2] >= Level && dvc.XYZ[2] <= Level + H)
                {
                    // Unrecognised QUANTITY values record 0.
                    double Result = 0;
                    // проверяем тип заданного в ДУ параметра
                    if (dvc.QUANTITY == "TEMPERATURE")
                    {
                        // температура
                        Result = T - 273;
                    }
                    else if (dvc.QUANTITY == "DENSITY")
                    {
                        // концентрация
                        if (dvc.SPEC_ID == "CARBON DIOXIDE") Result = RoCO2;											// углексилый газ
                        else if (dvc.SPEC_ID == "CARBON MONOXIDE") Result = RoCO;											//угарный газ
                        else if (dvc.SPEC_ID == "HYDROGEN CHLORIDE") Result = RoHCl;										// хлороводород
                        else if (dvc.SPEC_ID == "OXYGEN") Result = RoO2;													// кислород
                    }
                    else if (dvc.QUANTITY == "VISIBILITY")
                    {
                        // дымность
                        Result = Sm;
                    }
                    else if (dvc.QUANTITY == "RADIATIVE HEAT FLUX GAS")
                    {
                        Result = 0;
                    }

					// корректируем значение по высоте, если модель не зонная
					if (!ParameterBus.getParameter<bool>("ZonnedModel", false))
					{
						// вычисляем коэффициент влияния пристенной зоны
						double min;
						// Height correction scales the rise above a baseline: the first recorded
						// value, or the current value when none exists yet, so the first reading
						// is unchanged.
						if (dvc.QUANTITY == "VISIBILITY")
							min = 0;
						else if (dvc.values.Count == 0)
							min = Result;
						else
							min = dvc.values.First();

                        // HNorm is 0 at zone bottom and 1 at top; at the top the correction is
                        // e^1.4, about 4.06.
                        double HNorm = (dvc.XYZ[2] - Level) / H;
                        double Correction = HNorm * Math.Exp(1.4 * HNorm);
                        Result = (Result - min) * Correction + min;
					}
                    
                    // по виду ДУ вид его вычисления тоже разный
					if (dvc.QUANTITY == "VISIBILITY")
						if (Result > 2.38 * this.eK / 30)              //пересчитываем Sm
							Result = 2.38 * this.eK / Result;
						else
							Result = 30;
					dvc.values.Add((float)Result);                   //записываем получившееся значение
                }
            }

			HRR.Add((float)(Eta * SumQ * Kpsi));
		}

		/// <summary>
		/// Расчет давления на произвольной высоте
		/// </summary>
		/// <param name="L"></param>
		/// <returns></returns>
		public double Get_P_at_Level(double L)
		{
			// Hydrostatic pressure: higher levels have lower pressure in proportion to density.
			return P - Ro * 9.81 * (L - HalfHLevel);
		}

		/// <summary>
		/// Определение дымности в начале пожара
		/// </summary>
		/// <param name="E"></param>
		public void SetE(double E)
		{
			// eK is linear below 10 and logarithmic from 10 up.
			if (E < 10)
				this.eK = 0.0415 * E;
			else
				this.eK = Math.Log(0.315 * E) / Math.Log(15.75);
		}

		/// <summary>
		/// Инициализация теплофизических характеристик материалов ограждающих конструкций
		/// </summary>
		public void InitConductionProps()
		{
			Cw = 1000;					// теплоемкость
			Row = 2200;					// плотность
			Sw = 0.15;					// толщина
			Cc = 1000;
			Roc = 2200;
			Sc = 0.15;
			Cf = 1000;
			Rof = 2200;
			Sf = 0.15;
		}

        /// <summary>
        /// Установка площадей стен, потолка и пола зоны
        /// </summary>
        public void UpdateEnclosureSquare()
        {
            double Sq = this.FDSRoom.GetSquare();
            this.Fc = Sq;
            this.Ff = Sq;
            // Wall area is perimeter times zone height, less wall openings.
            this.Fw = this.FDSRoom.GetPerimeter() * this.H;

            foreach (TZoneLink link in this.Links)
            {
                // если это отверстие в стене, то надо отнять его площадь от площади стен
                TWallHole wallhole = link as TWallHole;
                if (wallhole!=null)
                    this.Fw = this.Fw - wallhole.Width * wallhole.H;
                else if (link is TCeilingHole)
                {
                    // если оно в потолке или полу, то надо вычесть t.Square из площади соответственно потолка и пола
                    TCeilingHole t = (TCeilingHole)link;
                    // Ceiling holes above the zone centre are taken off the ceiling, others off
                    // the floor.
                    if (t.Level > this.HalfHLevel)
                        this.Fc = this.Fc - t.Square;
                    else
                        this.Ff = this.Ff - t.Square;
                }				
            }
        }

        /// <summary>
        /// Печать сведений о зоне
        /// </summary>
        public void PrintOut()
        {
            if (FDSRoom == null)
                Log().Add("Атмосфера" + ": ");
            else
                Log().Add(FDSRoom.ID + ": ");
            // печатает уровень, высоту, объём и температуру
            Log().Add(String.Format("Уровень={0} Высота={1} Объём={2} T={3}{4}", this.Level, this.H, this.Vol, this.T, Environment.NewLine));

            // печатает сведения об очагах пожара
            foreach (TFire Fire in this.Fires)
                Fire.PrintOut();
        }



        /// <summary>
        /// Поиск соседних зон
        /// </summary>
        /// <param name="Neighbours">Список, в который происходит добавление соседей</param>
        /// <param name="Recursive">Выполнять ли поиск рекурсивно, пока не закончатся все связанные зоны</param>
        /// <param name="ByWindowsOnly">Перемещаться ли только по отверстиям типа TWallHole</param>
        public void GetNeighbours(List<TZone> Neighbours, bool Recursive, bool ByWindowsOnly)
        {
            // WorkFlag marks visited zones during recursion and is never cleared here; callers
            // must reset it before another recursive search.
            if (Recursive)
                this.WorkFlag = true;
            foreach(TZoneLink link in this.Links){
                if (!ByWindowsOnly || link is TWallHole)
                {
                    TZone neighbour = new TZone();
                    if (this == link.Zone1)
                        neighbour = link.Zone2;
                    else
                        neighbour = link.Zone1;
                    // The outside atmosphere is never returned as a neighbour.
                    if (neighbour.FDSRoom != null)
                    {
                        if (!Recursive)
                            Neighbours.Add(neighbour);
                        else if (!neighbour.WorkFlag)
                        {
                            Neighbours.Add(neighbour);
                            neighbour.GetNeighbours(Neighbours, Recursive, ByWindowsOnly);
                        }
                    }
                }
            }
        }

        public static CLogController Log()
        {
            return CLogController.GetInstance();
        }
	}
}

/*
 * Reads a reaction line and works out mass yields of products and the heat of combustion. The
 * fuel's C, H, O and N atom counts come from a FORMULA string, from separate C, H, O and N values,
 * or from the formula of the species named by FUEL. That species must already be in specs when
 * LoadFromString runs. With no atom counts, parsing falls back to the SPEC_ID_NU and NU lists.
 * CalcStoichiometry turns either form into yields; in the list form it reads product fractions
 * from the species flagged IsProducts, which DetectFuelAirProducts sets, so that call comes first.
 */
using System;
using System.Collections.Generic;
using BELRORA.Helpers;

namespace BELRORA
{
    public class TFDSReac : TFDSObject
    {
        /// <summary>
        /// определяет что задана новая версия с формулой
        /// </summary>
        private bool _is_new_format = false;

        /// <summary>
        /// Выход монооксида углерода (безразмерный)
        /// </summary>
        public double YCO;

        /// <summary>
        /// Выход двуокиси углерода (безразмерный)
        /// </summary>
        public double YCO2;

        /// <summary>
        /// Выход хлористого водорода (безразмерный)
        /// </summary>
        public double YHCl;

        /// <summary>
        /// Выход кислорода (безразмерный)
        /// </summary>
        public double YO2;

        /// <summary>
        /// Выход сажи (безразмерный)
        /// </summary>
        public double YSm;

        public double HEAT_OF_COMBUSTION;

        /// <summary>
        /// Молекулярный вес горящего вещества
        /// </summary>
        public double Mw;

        public double C;
        public double H;
        public double O;
        public double N;
        public double CO_YIELD;
        public double SOOT_YIELD;
        public double EPUMO2;

        public string FUEL = string.Empty;

        public List<TFDSSpec> specs = new List<TFDSSpec>();

        /// <summary>
        /// Coefficients in the same order as SPEC_ID_NU; both arrays are created only when no atom
        /// counts were given.
        /// </summary>
        public double[] NU;

        public string[] SPEC_ID_NU;

        public TFDSReac()
        {
            YCO = YCO2 = YHCl = YO2 = YSm = HEAT_OF_COMBUSTION = 0.0;
        }

        public override bool LoadFromString(string str)
        {
            int n = FindStringParam("ID", str, out this.ID);
            // Atom counts are reset on each parse because ParseFORMULA adds to these fields rather
            // than assigning them.
            C = H = O = N = CO_YIELD = SOOT_YIELD = 0.0;

            //new params BELRORA 5.7.0
            string formula = string.Empty;
            int _lst_cnt = FindStringParam("FORMULA", str, out formula);
            n += _lst_cnt;
            if (_lst_cnt != 0)
            {
                // A bad formula ends loading with false, after ParseFORMULA has logged the error
                // and cancelled the calculation.
                if (!ParseFORMULA(formula, ref C, ref H, ref O, ref N))
                    return false;
            }
            else
            {
                //old params
                n += (FindFloatParam("C", str, out C)) ? 1 : 0;
                n += (FindFloatParam("H", str, out H)) ? 1 : 0;
                n += (FindFloatParam("O", str, out O)) ? 1 : 0;
                n += (FindFloatParam("N", str, out N)) ? 1 : 0;
            }

            //new format
            FindStringParam("FUEL", str, out this.FUEL);
            // Fills the atom counts from the FUEL species only when none were given above.
            DetectFormulaFromSPEC();

            //устаревший формат
            if (C + H + O + N == 0)
            {
                int specs_cnt = GetParamsCount("SPEC_ID_NU", str);
                int nu_cnt = GetParamsCount("NU", str);
                SPEC_ID_NU = new string[specs_cnt];
                n += FindStringParam("SPEC_ID_NU", str, SPEC_ID_NU);
                NU = new double[nu_cnt];
                Array.Clear(NU, 0, NU.Length);
                n += FindFloatParam("NU", str, NU) ? 1 : 0;
                // Moves FUEL towards the front, together with its NU coefficient, because
                // CalcStoichiometry takes the fuel molecular weight from SPEC_ID_NU[0].
                for (int k = Array.IndexOf(SPEC_ID_NU, this.FUEL); k > 0; k--)
                {
                    // Each step moves the fuel one place towards index 0. With SPEC_ID_NU AIR,
                    // PROPANE, PRODUCTS and FUEL PROPANE, one swap gives PROPANE, AIR, PRODUCTS
                    // and swaps NU[0] with NU[1]. A FUEL not in the list gives index -1, so
                    // nothing moves.
                    string id_tmp = SPEC_ID_NU[k];
                    SPEC_ID_NU[k] = SPEC_ID_NU[k - 1];
                    SPEC_ID_NU[k - 1] = id_tmp;
                    // NU may be shorter than SPEC_ID_NU, so coefficients are swapped only where
                    // both exist.
                    if (k < NU.Length)
                    {
                        double nu_tmp = NU[k];
                        NU[k] = NU[k - 1];
                        NU[k - 1] = nu_tmp;
                    }
                }
            }
            else
            {
                // CO and soot yields are read only together with atom counts.
                n += (FindFloatParam("CO_YIELD", str, out CO_YIELD)) ? 1 : 0;
                n += (FindFloatParam("SOOT_YIELD", str, out SOOT_YIELD)) ? 1 : 0;
            }


            // Without HEAT_OF_COMBUSTION it is EPUMO2 times YO2, with EPUMO2 defaulting to 13100.
            // It is computed again once CalcStoichiometry has set YO2.
            if (!FindFloatParam("HEAT_OF_COMBUSTION", str, out HEAT_OF_COMBUSTION))
            {
                if (!FindFloatParam("EPUMO2", str, out this.EPUMO2))
                {
                    EPUMO2 = 13100;
                }
                else
                {
                    n++;
                }
                HEAT_OF_COMBUSTION = EPUMO2 * YO2;
            }
            else
            {
                // An explicit heat counts as a found parameter. EPUMO2 is not read here and stays
                // 0 on a new object, so CalcStoichiometry keeps the given value.
                n++;
            }
            return n > 0;
        }

        /// <summary>
        /// Scans the formula as element letters, each followed by an optional number, and adds each
        /// count into the C, H, O and N fields, so repeated elements add up: CH3CH3 gives C 2 and H
        /// 6. Any other letter, a number that does not parse, or a count below 1 outside the new
        /// format logs a message, sets CProgressCalculation.CancelCalculation and returns false.
        /// </summary>
        private bool ParseFORMULA(string formula, ref double c, ref double h, ref double o, ref double n)
        {
            char[] elements = "CHON".ToCharArray();
            char prev_element = '\0';

            for (int i = 0; i < formula.Length; )
            {
                if (prev_element == '\0')
                {
                    prev_element = formula[i];
                    if (Array.IndexOf(elements, prev_element) == -1)
                    {
                        Log().Add(string.Format("В простой реакции могут быть только элементы {0}, исправьте или задайте сложную реакцию", new string(elements)));
                        CProgressCalculation.CancelCalculation = true;
                        return false;
                    }
                    i++;
                    // An element at the end, or directly before another element, counts once, as C
                    // does in CH4.
                    if (i == formula.Length || Array.IndexOf(elements, formula[i]) != -1)
                    {
                        double d = 1;
                        switch (prev_element)
                        {
                            case 'C':
                                C += d;
                                break;
                            case 'H':
                                this.H += d;
                                break;
                            case 'O':
                                this.O += d;
                                break;
                            case 'N':
                                this.N += d;
                                break;
                        }
                        prev_element = '\0';
                    }
                }
                else
                {
                    // The number runs up to the next element letter or to the end of the string.
                    int index = formula.IndexOfAny(elements, i);
                    if (index == -1)
                    {
                        index = formula.Length;
                    }
                    double count;
                    string sub = formula.Substring(i, index - i);
                    if (!CCommonFunctions.TryStrToDouble(sub, out count))
                    {
                        Log().Add(sub + " не число, исправьте реакцию");
                        CProgressCalculation.CancelCalculation = true;
                        return false;
                    }
                    // Fractional counts such as 0.5 pass only for a formula taken from the fuel
                    // species.
                    if (!_is_new_format && count < 1)
                    {
                        Log().Add(string.Format("{0} не допустимое число, исправьте реакцию", count));
                        CProgressCalculation.CancelCalculation = true;
                        return false;
                    }
                    switch (prev_element)
                    {
                        case 'C':
                            C += count;
                            break;
                        case 'H':
                            this.H += count;
                            break;
                        case 'O':
                            this.O += count;
                            break;
                        case 'N':
                            this.N += count;
                            break;
                    }
                    i = index;
                    prev_element = '\0';
                }
            }
            return true;
        }

        /// <summary>
        /// Fills YCO, YCO2, YO2 and YSm, and YHCl in the list form, then recomputes the heat of
        /// combustion when EPUMO2 is set.
        /// </summary>
        public void CalcStoichiometry()
        {
            //new params
            if (C + H + O + N != 0)
            {
                // Molecular weight from C=12, H=1, O=16, N=14. For C3H8: 36+8 =
                // 44.
                Mw = 12 * C + H + 16 * O + 14 * N;
                this.YCO = CO_YIELD;
                // Carbon not bound in CO or soot goes to CO2. For C3H8 with no CO or soot yield,
                // YCO2 = 44 · 3 / 44 = 3 and YO2 = 18 · 8 / 88 − 1 + 3 ≈ 3.64.
                this.YCO2 = 44 * (C / Mw - this.CO_YIELD / 28.0101 - this.SOOT_YIELD / 12.0107);
                this.YO2 = 18 * H / (2 * Mw) - 1 + YCO2 + YCO + SOOT_YIELD;
                this.YSm = SOOT_YIELD * 8700.0;
            }
            else
            {
                double cco, cco2, chcl, csoot;
                chcl = csoot = cco2 = cco = 0;
                // The fuel's molecular weight comes from the species named first in SPEC_ID_NU. If
                // none matches, Mw keeps its earlier value, and while it is 0 no yields are
                // computed.
                foreach (TFDSSpec s in specs)
                {
                    if (s.ID == SPEC_ID_NU[0])
                    {
                        Mw = s.Mw;
                        break;
                    }
                }
                if (this.Mw > 0)
                {
                    // Takes the first species flagged IsProducts and reads its CO, CO2, HCl and
                    // soot fractions by name; without such a species they all stay 0.
                    TFDSSpec prod = null;
                    foreach (TFDSSpec s in specs)
                    {
                        if (s.IsProducts)
                        {
                            prod = s;
                            break;
                        }
                    }
                    if (prod != null)
                    {
                        foreach (KeyValuePair<string, double> pair in prod.fractions)
                        {
                            if (pair.Key == "CARBON MONOXIDE")
                            {
                                cco = pair.Value;
                            }
                            else if (pair.Key == "CARBON DIOXIDE")
                            {
                                cco2 = pair.Value;
                            }
                            else if (pair.Key == "HYDROGEN CHLORIDE")
                            {
                                chcl = pair.Value;
                            }
                            else if (pair.Key == "SOOT")
                            {
                                csoot = pair.Value;
                            }
                        }
                    }

                    // Oxygen use comes from the negated coefficient at index 1, so NU must hold at
                    // least two values. Each yield is a fraction times a fixed factor divided by
                    // Mw.
                    double cfuel = -this.NU[1];
                    this.YCO = cco * 28.0101 / this.Mw;
                    this.YCO2 = cco2 * 44.0 / this.Mw;
                    this.YHCl = chcl * 36.4609 / this.Mw;
                    this.YO2 = cfuel * 32.0 / this.Mw;
                    this.YSm = csoot * 12.0107 * 8700 / this.Mw;
                }
            }
            // Without an explicit HEAT_OF_COMBUSTION it follows from EPUMO2 and the oxygen yield.
            if (EPUMO2 != 0)
            {
                HEAT_OF_COMBUSTION = EPUMO2 * YO2;
            }
        }

        /// <summary>
        /// Only the first three entries of SPEC_ID_NU count: for them val is the absolute NU value
        /// and the result is true, otherwise val is 0 and the result is false. SPEC_ID_NU must be
        /// set.
        /// </summary>
        public bool GetNuValue(string ID, out double val)
        {
            int index = Array.IndexOf(SPEC_ID_NU, ID);
            val = 0.0;
            if (index >= 0 && index <= 2)
            {
                val = Math.Abs(this.NU[index]);
            }
            return index >= 0 && index <= 2;
        }

        /// <summary>
        /// Keeps the order of specs, not of SPEC_ID_NU, and DetectFuelAirProducts relies on these
        /// positions.
        /// </summary>
        public List<TFDSSpec> GetNuSpecs()
        {
            List<TFDSSpec> specs = new List<TFDSSpec>();
            foreach (TFDSSpec spec in this.specs)
            {
                if (Array.IndexOf(SPEC_ID_NU, spec.ID) != -1)
                {
                    specs.Add(spec);
                }
            }
            return specs;
        }

        public void DetectFuelAirProducts()
        {
            //устаревший
            if (SPEC_ID_NU == null)
                return;

            // Flags species by their position in GetNuSpecs, counting only positions 0 to 2. The
            // FUEL species is flagged as fuel, and each species with a SOOT fraction as products.
            List<TFDSSpec> nuspecs = GetNuSpecs();
            int fuel_idx = nuspecs.FindIndex(x => x.ID == this.FUEL);
            if (fuel_idx >= 0 && fuel_idx <= 2)
            {
                nuspecs[fuel_idx].IsFuel = true;
            }
            int products_idx = -1;
            foreach (TFDSSpec nuspec in nuspecs)
            {
                if (nuspec.fractions.ContainsKey("SOOT"))
                {
                    products_idx = nuspecs.IndexOf(nuspec);
                    if (products_idx >= 0 && products_idx <= 2)
                    {
                        nuspec.IsProducts = true;
                    }
                }
            }

            //для перестраховки
            int air_idx = -1;
            // Air is the first species that is neither the fuel nor the last SOOT holder. It is
            // flagged only when that SOOT holder lies in the first three.
            for (int i = 0; i < nuspecs.Count; i++)
            {
                if (i != fuel_idx && i != products_idx)
                {
                    air_idx = i;
                    if (products_idx >= 0 && products_idx <= 2)
                    {
                        nuspecs[air_idx].IsAir = true;
                    }
                    break;
                }
            }
        }

        public override void PrintOut()
        {
            Log().Add("REAC ID=" + ID);
            Log().Add(string.Format(" YCO={0} YCO2={1} YHCl={2} YO2={3} YSm={4} HEAT_OF_COMBUSTION={5}",
                                YCO, YCO2, YHCl, YO2, YSm, HEAT_OF_COMBUSTION));
            Log().Add(System.Environment.NewLine);
        }


        /// <summary>
        /// Преобразует формат новый к старому
        /// </summary>
        private void DetectFormulaFromSPEC()
        {
            //если в новом формате задано FUEL - то в этом веществе указана формула, берем ее
            //такое сочетание может быть в новом формате - записывать формулу в реакции, а не в веществе
            if (C + H + O + N == 0)
            {
                // Needs specs filled before LoadFromString. The species formula is parsed with
                // _is_new_format set, so fractional counts are accepted.
                if (!string.IsNullOrEmpty(this.FUEL))
                {
                    TFDSSpec fuel_spec = specs.Find(x => { return x.ID == this.FUEL; });
                    if (fuel_spec != null && !string.IsNullOrEmpty(fuel_spec.FORMULA))
                    {
                        _is_new_format = true;
                        ParseFORMULA(fuel_spec.FORMULA, ref C, ref H, ref O, ref N);
                    }
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;


using System.Drawing;
using System.Drawing.Imaging;

using Aldenex.Configurator;

namespace Aldenex.ChillerSelector
{
    public static partial class Calculator
    {
        /// <summary>
        /// Effettua i calcoli addizionali delle perdite del circuito di acqua da impianto
        /// secondo le prescrizioni della normativa
        /// </summary>
        /// <param name="coolCapacity">Capacità in raffrescamento del chiller</param>
        /// <param name="recCapacity">Capacità in recupero del chiller</param>
        /// <param name="recPower">Potenza totale assorbita (solo per AQUAPACK, VITAPACK, MAGIS PRO)</param>
        /// <param name="cool_water_flow">Portata in raffrescamento</param>
        /// <param name="cool_water_drops">Perdite di carico dello scambiatore in raffrescamento, in kPa</param>
        /// <param name="cool_water_heads">Prevalenza utile della pompa in kPa</param>
        /// <param name="rec_water_flow">Portata in recupero</param>
        /// <param name="rec_water_drops">Perdite di carico dello scambiatore in recupero, in kPa</param>
        /// <param name="rec_water_heads">Prevalenza utile della pompa in kPa</param>
        /// <param name="cool_pump_kit">Lista impianto lato evaporatore (solo per AQUAPACK, VITAPACK, MAGIS PRO). null o Count=0 se non presente</param>
        /// <param name="rec_pump_kit">Lista impianto lato condensatore/booster. null o Count=0 se non presente</param>
        /// <param name="rule">Versione della norma utilizzata per il calcolo</param>
        public static void CalculateEN14511(ref double coolCapacity, ref double recCapacity, ref double recPower, double cool_water_flow, double cool_water_drops, double cool_water_heads, double rec_water_flow, double rec_water_drops, double rec_water_heads, List<pumpData> cool_pump_kit, List<pumpData> rec_pump_kit, CalculationRules rule)
        {
            if (rec_pump_kit == null)
                rec_pump_kit = new List<pumpData>();
            if (cool_pump_kit == null)
                cool_pump_kit = new List<pumpData>();
            // Correzione dei valori di potenzialità
            double Pump_Contribution = 0;
            double PumpCirc_Contribution = 0;
            double circulatorHeat = 0;
            double totalHeat = 0;
            bool hasPumpKit = false;
            bool hasCirculator = false;

            switch (rule)
            {
                case CalculationRules.EN14511_2004:
                    // Lato Recupero
                    if (rec_pump_kit.Count > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2004(rec_water_flow, rec_water_heads);
                        PumpCirc_Contribution = 0;
                        totalHeat = 0;
                        // A circulator puts half of its absorbed power back into the water as
                        // heat; other pumps put in none. Every pump's power goes into totalHeat.
                        foreach (pumpData p in rec_pump_kit)
                        {
                            if (p.IsCirculator)
                                circulatorHeat = 0.5;
                            else
                                circulatorHeat = 0;
                            PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                            totalHeat += p.AbsorbedPower;
                        }
                        // On the recovery side, the standard pump power is removed and the
                        // circulator heat is added back.
                        recCapacity += (PumpCirc_Contribution - Pump_Contribution);
                        recPower += (totalHeat - Pump_Contribution);
                    }
                    else
                    {
                        Pump_Contribution = CalculatePumpContrib_2004(rec_water_flow, rec_water_drops);
                        recCapacity += Pump_Contribution;
                        recPower += Pump_Contribution;
                    }

                    // Lato Evaporatore
                    if (cool_pump_kit.Count > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2004(cool_water_flow, cool_water_heads);
                        PumpCirc_Contribution = 0;
                        totalHeat = 0;
                        foreach (pumpData p in cool_pump_kit)
                        {
                            if (p.IsCirculator)
                                circulatorHeat = 0.5;
                            else
                                circulatorHeat = 0;
                            PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                            totalHeat += p.AbsorbedPower;
                        }
                        // On the evaporator side, the circulator heat is a load that lowers the
                        // cooling capacity, while the standard pump power is credited back.
                        coolCapacity += (Pump_Contribution - PumpCirc_Contribution);
                        recPower += (totalHeat - Pump_Contribution);
                    }
                    else
                    {
                        Pump_Contribution = CalculatePumpContrib_2004(cool_water_flow, cool_water_drops);
                        coolCapacity -= Pump_Contribution;
                        recPower += Pump_Contribution;
                    }
                    break;
                case CalculationRules.EN14511_2011:
                    // Lato Recupero
                    if (rec_pump_kit.Count > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2011(rec_water_flow, rec_water_heads);
                        PumpCirc_Contribution = 0;
                        totalHeat = 0;
                        foreach (pumpData p in rec_pump_kit)
                        {
                            if (p.IsCirculator)
                                circulatorHeat = 0.5;
                            else
                                circulatorHeat = 0;
                            PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                            totalHeat += p.AbsorbedPower;
                        }
                        recCapacity += (PumpCirc_Contribution - Pump_Contribution);
                        recPower += (totalHeat - Pump_Contribution);
                    }
                    else
                    {
                        Pump_Contribution = CalculatePumpContrib_2011(rec_water_flow, rec_water_drops);
                        recCapacity += Pump_Contribution;
                        recPower += Pump_Contribution;
                    }

                    // Lato Evaporatore
                    if (cool_pump_kit.Count > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2011(cool_water_flow, cool_water_heads);
                        PumpCirc_Contribution = 0;
                        totalHeat = 0;
                        foreach (pumpData p in cool_pump_kit)
                        {
                            if (p.IsCirculator)
                                circulatorHeat = 0.5;
                            else
                                circulatorHeat = 0;
                            PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                            totalHeat += p.AbsorbedPower;
                        }
                        coolCapacity += (Pump_Contribution - PumpCirc_Contribution);
                        recPower += (totalHeat - Pump_Contribution);
                    }
                    else
                    {
                        Pump_Contribution = CalculatePumpContrib_2011(cool_water_flow, cool_water_drops);
                        coolCapacity -= Pump_Contribution;
                        recPower += Pump_Contribution;
                    }
                    break;
                case CalculationRules.EN14511_2013:
                    // Lato Recupero
                    if (rec_pump_kit.Count > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2013(rec_water_flow, rec_water_heads);
                        PumpCirc_Contribution = 0;
                        totalHeat = 0;
                        foreach (pumpData p in rec_pump_kit)
                        {
                            if (p.IsCirculator)
                                circulatorHeat = 0.5;
                            else
                                circulatorHeat = 0;
                            PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                            totalHeat += p.AbsorbedPower;
                        }
                        recCapacity += (PumpCirc_Contribution - Pump_Contribution);
                        recPower += (totalHeat - Pump_Contribution);
                    }
                    else
                    {
                        Pump_Contribution = CalculatePumpContrib_2013(rec_water_flow, rec_water_drops);
                        recCapacity += Pump_Contribution;
                        recPower += Pump_Contribution;
                    }

                    // Lato Evaporatore
                    if (cool_pump_kit.Count > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2013(cool_water_flow, cool_water_heads);
                        PumpCirc_Contribution = 0;
                        totalHeat = 0;
                        foreach (pumpData p in cool_pump_kit)
                        {
                            if (p.IsCirculator)
                                circulatorHeat = 0.5;
                            else
                                circulatorHeat = 0;
                            PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                            totalHeat += p.AbsorbedPower;
                        }
                        coolCapacity += (Pump_Contribution - PumpCirc_Contribution);
                        recPower += (totalHeat - Pump_Contribution);
                    }
                    else
                    {
                        Pump_Contribution = CalculatePumpContrib_2013(cool_water_flow, cool_water_drops);
                        coolCapacity -= Pump_Contribution;
                        recPower += Pump_Contribution;
                    }
                    break;
                case CalculationRules.EN14511_2018:
                case CalculationRules.EN14511_2022:
                    // Lato Recupero
                    double lowestPumpEfficiency = 100;
                    // lowestPumpEfficiency ends as the lowest Efficiency in the kit, or stays 100 when the kit is
                    // empty. Any circulator in the kit sets hasCirculator, and any pump at all sets
                    // hasPumpKit.
                    foreach (pumpData p in rec_pump_kit)
                    {
                        recPower += p.AbsorbedPower;
                        if (p.Efficiency < lowestPumpEfficiency)
                            lowestPumpEfficiency = p.Efficiency;
                        hasCirculator |= p.IsCirculator;
                        hasPumpKit = true;
                    }

                    // With a kit the pump head is used, and without one the exchanger pressure
                    // drop. hasPumpKit then decides whether the correction is subtracted or added.
                    Pump_Contribution = CalculatePumpContrib_capacity_2018(rec_water_flow, rec_pump_kit.Count > 0 ? rec_water_heads : rec_water_drops, lowestPumpEfficiency, hasCirculator, hasPumpKit);
                    recCapacity += Pump_Contribution * (hasPumpKit ? -1 : 1);

                    Pump_Contribution = CalculatePumpContrib_absorbed_2018(rec_water_flow, rec_pump_kit.Count > 0 ? rec_water_heads : rec_water_drops, hasCirculator, hasPumpKit);
                    recPower += Pump_Contribution * (hasPumpKit ? -1 : 1);

                    // Lato Evaporatore
                    lowestPumpEfficiency = 100;
                    hasCirculator = false;
                    hasPumpKit = false;
                    foreach (pumpData p in cool_pump_kit)
                    {
                        recPower += p.AbsorbedPower;
                        if (p.Efficiency < lowestPumpEfficiency)
                            lowestPumpEfficiency = p.Efficiency;
                        hasCirculator |= p.IsCirculator;
                        hasPumpKit = true;
                    }

                    Pump_Contribution = CalculatePumpContrib_capacity_2018(cool_water_flow, cool_pump_kit.Count > 0 ? cool_water_heads : cool_water_drops, lowestPumpEfficiency, hasCirculator, hasPumpKit);
                    // On the evaporator side the sign is the reverse of the recovery side: with a
                    // kit the correction is added to cooling capacity.
                    coolCapacity += Pump_Contribution * (hasPumpKit ? 1 : -1);

                    Pump_Contribution = CalculatePumpContrib_absorbed_2018(cool_water_flow, cool_pump_kit.Count > 0 ? cool_water_heads : cool_water_drops, hasCirculator, hasPumpKit);
                    recPower += Pump_Contribution * (hasPumpKit ? -1 : 1);
                    break;
            }

            // Outputs are rounded to whole units only after every side has been corrected, so
            // partial sums keep their full precision.
            recCapacity = Math.Round(recCapacity, 0);
            coolCapacity = Math.Round(coolCapacity, 0);
            recPower = Math.Round(recPower, 0);
        }

        /// <summary>
        /// Effettua i calcoli addizionali delle perdite del circuito di acqua da impianto
        /// secondo le prescrizioni della normativa
        /// </summary>
        /// <param name="coolCapacity">Capacità in raffrescamento del chiller</param>
        /// <param name="recCapacity">Capacità in recupero del chiller</param>
        /// <param name="boostCapacity">Capacità in booster del chiller</param>
        /// <param name="cool_water_flow">Portata in raffrescamento</param>
        /// <param name="cool_water_drops">Perdite di carico dello scambiatore in raffrescamento, in kPa</param>
        /// <param name="cool_water_heads">Prevalenza utile della pompa in kPa</param>
        /// <param name="rec_water_flow">Portata in recupero</param>
        /// <param name="rec_water_drops">Perdite di carico dello scambiatore in recupero, in kPa</param>
        /// <param name="rec_water_heads">Prevalenza utile della pompa in kPa</param>
        /// <param name="boost_water_flow">Portata lato booster</param>
        /// <param name="boost_water_drops">Perdite di carico dello scambiatore booster, in kPa</param>
        /// <param name="cool_pump_kit">Lista impianto lato evaporatore (solo per AQUAPACK, VITAPACK, MAGIS PRO). null o Count=0 se non presente</param>
        /// <param name="rec_pump_kit">Lista impianto lato condensatore/booster. null o Count=0 se non presente</param>
        /// <param name="rule">Versione della norma utilizzata per il calcolo</param>
        public static void CalculateEN14511(ref double coolCapacity, ref double recCapacity, ref double boostCapacity, ref double totalPower, double cool_water_flow, double cool_water_drops, double cool_water_heads, double rec_water_flow, double rec_water_drops, double rec_water_heads, double boost_water_flow, double boost_water_drops, List<pumpData> cool_pump_kit, List<pumpData> rec_pump_kit, CalculationRules rule)
        {
            if (rec_pump_kit == null)
                rec_pump_kit = new List<pumpData>();
            if (cool_pump_kit == null)
                cool_pump_kit = new List<pumpData>();
            // Correzione dei valori di potenzialità
            double Pump_Contribution = 0;
            double PumpCirc_Contribution = 0;
            double circulatorHeat = 0;
            double totalHeat = 0;
            bool hasPumpKit = false;
            bool hasCirculator = false;

            switch (rule)
            {
                case CalculationRules.EN14511_2004:
                    // Each side is corrected only when its capacity is positive, so a unit that
                    // lacks a recovery or booster side leaves that value and totalPower untouched.
                    if (coolCapacity > 0)
                    {
                        // Lato Evaporatore
                        if (cool_pump_kit.Count > 0)
                        {
                            Pump_Contribution = CalculatePumpContrib_2004(cool_water_flow, cool_water_heads);
                            PumpCirc_Contribution = 0;
                            totalHeat = 0;
                            foreach (pumpData p in cool_pump_kit)
                            {
                                if (p.IsCirculator)
                                    circulatorHeat = 0.5;
                                else
                                    circulatorHeat = 0;
                                PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                                totalHeat += p.AbsorbedPower;
                            }
                            coolCapacity += (Pump_Contribution - PumpCirc_Contribution);
                            totalPower += (totalHeat - Pump_Contribution);
                        }
                        else
                        {
                            Pump_Contribution = CalculatePumpContrib_2004(cool_water_flow, cool_water_drops);
                            coolCapacity -= Pump_Contribution;
                            totalPower += Pump_Contribution;
                        }
                    }

                    if (recCapacity > 0)
                    {
                        // Lato Recupero
                        if (rec_pump_kit.Count > 0)
                        {
                            Pump_Contribution = CalculatePumpContrib_2004(rec_water_flow, rec_water_heads);
                            PumpCirc_Contribution = 0;
                            totalHeat = 0;
                            foreach (pumpData p in rec_pump_kit)
                            {
                                if (p.IsCirculator)
                                    circulatorHeat = 0.5;
                                else
                                    circulatorHeat = 0;
                                PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                                totalHeat += p.AbsorbedPower;
                            }
                            recCapacity += (PumpCirc_Contribution - Pump_Contribution);
                            totalPower += (totalHeat - Pump_Contribution);
                        }
                        else
                        {
                            Pump_Contribution = CalculatePumpContrib_2004(rec_water_flow, rec_water_drops);
                            recCapacity += Pump_Contribution;
                            totalPower += Pump_Contribution;
                        }
                    }

                    // Lato Booster
                    if (boostCapacity > 0)
                    {
                        // The booster side has no pump kit, so only the exchanger pressure drop is
                        // used and the result is always added.
                        Pump_Contribution = CalculatePumpContrib_2004(boost_water_flow, boost_water_drops);
                        boostCapacity += Pump_Contribution;
                        totalPower += Pump_Contribution;
                    }
                    break;
                case CalculationRules.EN14511_2011:
                    if (coolCapacity > 0)
                    {
                        // Lato Evaporatore
                        if (cool_pump_kit.Count > 0)
                        {
                            Pump_Contribution = CalculatePumpContrib_2011(cool_water_flow, cool_water_heads);
                            PumpCirc_Contribution = 0;
                            totalHeat = 0;
                            foreach (pumpData p in cool_pump_kit)
                            {
                                if (p.IsCirculator)
                                    circulatorHeat = 0.5;
                                else
                                    circulatorHeat = 0;
                                PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                                totalHeat += p.AbsorbedPower;
                            }
                            coolCapacity += (Pump_Contribution - PumpCirc_Contribution);
                            totalPower += (totalHeat - Pump_Contribution);
                        }
                        else
                        {
                            Pump_Contribution = CalculatePumpContrib_2011(cool_water_flow, cool_water_drops);
                            coolCapacity -= Pump_Contribution;
                            totalPower += Pump_Contribution;
                        }
                    }

                    if (recCapacity > 0)
                    {
                        // Lato Recupero
                        if (rec_pump_kit.Count > 0)
                        {
                            Pump_Contribution = CalculatePumpContrib_2011(rec_water_flow, rec_water_heads);
                            PumpCirc_Contribution = 0;
                            totalHeat = 0;
                            foreach (pumpData p in rec_pump_kit)
                            {
                                if (p.IsCirculator)
                                    circulatorHeat = 0.5;
                                else
                                    circulatorHeat = 0;
                                PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                                totalHeat += p.AbsorbedPower;
                            }
                            recCapacity += (PumpCirc_Contribution - Pump_Contribution);
                            totalPower += (totalHeat - Pump_Contribution);
                        }
                        else
                        {
                            Pump_Contribution = CalculatePumpContrib_2011(rec_water_flow, rec_water_drops);
                            recCapacity += Pump_Contribution;
                            totalPower += Pump_Contribution;
                        }
                    }

                    // Lato Booster
                    if (boostCapacity > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2011(boost_water_flow, boost_water_drops);
                        boostCapacity += Pump_Contribution;
                        totalPower += Pump_Contribution;
                    }
                    break;
                case CalculationRules.EN14511_2013:
                    if (coolCapacity > 0)
                    {
                        // Lato Evaporatore
                        if (cool_pump_kit.Count > 0)
                        {
                            Pump_Contribution = CalculatePumpContrib_2013(cool_water_flow, cool_water_heads);
                            PumpCirc_Contribution = 0;
                            totalHeat = 0;
                            foreach (pumpData p in cool_pump_kit)
                            {
                                if (p.IsCirculator)
                                    circulatorHeat = 0.5;
                                else
                                    circulatorHeat = 0;
                                PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                                totalHeat += p.AbsorbedPower;
                            }
                            coolCapacity += (Pump_Contribution - PumpCirc_Contribution);
                            totalPower += (totalHeat - Pump_Contribution);
                        }
                        else
                        {
                            Pump_Contribution = CalculatePumpContrib_2013(cool_water_flow, cool_water_drops);
                            coolCapacity -= Pump_Contribution;
                            totalPower += Pump_Contribution;
                        }
                    }

                    if (recCapacity > 0)
                    {
                        // Lato Recupero
                        if (rec_pump_kit.Count > 0)
                        {
                            Pump_Contribution = CalculatePumpContrib_2013(rec_water_flow, rec_water_heads);
                            PumpCirc_Contribution = 0;
                            totalHeat = 0;
                            foreach (pumpData p in rec_pump_kit)
                            {
                                if (p.IsCirculator)
                                    circulatorHeat = 0.5;
                                else
                                    circulatorHeat = 0;
                                PumpCirc_Contribution += circulatorHeat * p.AbsorbedPower;
                                totalHeat += p.AbsorbedPower;
                            }
                            recCapacity += (PumpCirc_Contribution - Pump_Contribution);
                            totalPower += (totalHeat - Pump_Contribution);
                        }
                        else
                        {
                            Pump_Contribution = CalculatePumpContrib_2013(rec_water_flow, rec_water_drops);
                            recCapacity += Pump_Contribution;
                            totalPower += Pump_Contribution;
                        }
                    }

                    // Lato Booster
                    if (boostCapacity > 0)
                    {
                        Pump_Contribution = CalculatePumpContrib_2013(boost_water_flow, boost_water_drops);
                        boostCapacity += Pump_Contribution;
                        totalPower += Pump_Contribution;
                    }
                    break;
                case CalculationRules.EN14511_2018:
                case CalculationRules.EN14511_2022:
                    if (coolCapacity > 0)
                    {
                        // Lato Evaporatore
                        double lowestPumpEfficiency = 100;
                        // Flags are reset here because the recovery block below reuses them.
                        hasCirculator = false;
                        hasPumpKit = false;
                        foreach (pumpData p in cool_pump_kit)
                        {
                            totalPower += p.AbsorbedPower;
                            if (p.Efficiency < lowestPumpEfficiency)
                                lowestPumpEfficiency = p.Efficiency;
                            hasCirculator |= p.IsCirculator;
                            hasPumpKit = true;
                        }

                        Pump_Contribution = CalculatePumpContrib_capacity_2018(cool_water_flow, cool_pump_kit.Count > 0 ? cool_water_heads : cool_water_drops, lowestPumpEfficiency, hasCirculator, hasPumpKit);
                        coolCapacity += Pump_Contribution * (hasPumpKit ? 1 : -1);

                        Pump_Contribution = CalculatePumpContrib_absorbed_2018(cool_water_flow, cool_pump_kit.Count > 0 ? cool_water_heads : cool_water_drops, hasCirculator, hasPumpKit);
                        totalPower += Pump_Contribution * (hasPumpKit ? -1 : 1);
                    }
                    
                    if (recCapacity > 0)
                    {
                        // Lato Recupero
                        double lowestPumpEfficiency = 100;
                        hasCirculator = false;
                        hasPumpKit = false;
                        foreach (pumpData p in rec_pump_kit)
                        {
                            totalPower += p.AbsorbedPower;
                            if (p.Efficiency < lowestPumpEfficiency)
                                lowestPumpEfficiency = p.Efficiency;
                            hasCirculator |= p.IsCirculator;
                            hasPumpKit = true;
                        }

                        Pump_Contribution = CalculatePumpContrib_capacity_2018(rec_water_flow, rec_pump_kit.Count > 0 ? rec_water_heads : rec_water_drops, lowestPumpEfficiency, hasCirculator, hasPumpKit);
                        recCapacity += Pump_Contribution * (hasPumpKit ? -1 : 1);

                        Pump_Contribution = CalculatePumpContrib_absorbed_2018(rec_water_flow, rec_pump_kit.Count > 0 ? rec_water_heads : rec_water_drops, hasCirculator, hasPumpKit);
                        totalPower += Pump_Contribution * (hasPumpKit ? -1 : 1);
                    }

                    if (boostCapacity > 0)
                    {
                        // Lato Booster
                        Pump_Contribution = CalculatePumpContrib_capacity_2018(boost_water_flow, boost_water_drops, 100, false, false);
                        boostCapacity += Pump_Contribution;

                        Pump_Contribution = CalculatePumpContrib_absorbed_2018(boost_water_flow, boost_water_drops, false, false);
                        totalPower += Pump_Contribution;
                    }
                    break;
            }

            // Each value is rounded to a whole unit after all corrections.
            coolCapacity = Math.Round(coolCapacity, 0);
            recCapacity = Math.Round(recCapacity, 0);
            boostCapacity = Math.Round(boostCapacity, 0);
            totalPower = Math.Round(totalPower, 0);
        }

        #region Normativa 14511-2004

        private static double CalculateFanContrib_2004(double fanFlow, double fanHeads)
        {
            return fanFlow / 3600 * fanHeads / 0.3;
        }

        /// <summary>
        /// Returns 0 when either input is zero, so a side with no flow or no pressure data adds
        /// nothing to the capacity. Example: 3600 flow and 30 kPa give 3600 / 3600 * 30 / 0.3 =
        /// 100.
        /// </summary>
        private static double CalculatePumpContrib_2004(double waterFlow, double exchOut)
        {
            if (waterFlow == 0 | exchOut == 0)
                return 0;

            return waterFlow / 3600 * exchOut / 0.3;
        }

        #endregion

        #region Normativa 14511-2011

        private static double CalculateFanContrib_2011(double fanFlow, double fanHeads)
        {
            return fanFlow / 3600 * fanHeads / .3;
        }

        /// <summary>
        /// Same body as CalculatePumpContrib_2013: the Qw/Pi pump-power formula, with the exponent
        /// law up to 500 and the logarithm law above.
        /// </summary>
        private static double CalculatePumpContrib_2011(double waterFlow, double exchOut)
        {
            double Qw = 0;
            double Pi = 0;

            if (waterFlow == 0 | exchOut == 0)
                return 0;

            // trasformo la portata in kg/s e le perdite di carico da kPa a Pa
            Qw = waterFlow / 3600 / 1000 * exchOut * 1000;

            // calcolo Pi
            if (Qw < 500)
                Pi = 0.0721f * Math.Pow(Qw, 0.3183f);
            else
                Pi = 0.0920f * Math.Log(Qw) - 0.0403f;

            // Example: Qw = 50 gives Pi = 0.0721 * 50^0.3183, about 0.2505, so the result is about
            // 199.6.
            return Qw / Pi;
        }
        #endregion

        #region Normativa 14511-2013

        private static double CalculateFanContrib_2013(double fanFlow, double fanHeads)
        {
            // Only the part of fanHeads above 30 counts, so heads below 30 give a negative
            // contribution.
            return fanFlow / 3600 * (fanHeads - 30) / .62;
        }

        /// <summary>
        /// Kept separate from the 2011 version so each edition of the rule can change on its own.
        /// The maths is identical today.
        /// </summary>
        private static double CalculatePumpContrib_2013(double waterFlow, double exchOut)
        {
            double Qw = 0;
            double Pi = 0;

            if (waterFlow == 0 | exchOut == 0)
                return 0;

            // trasformo la portata in kg/s e le perdite di carico da kPa a Pa
            Qw = waterFlow / 3600 / 1000 * exchOut * 1000;

            // calcolo Pi
            if (Qw < 500)
                Pi = 0.0721f * Math.Pow(Qw, 0.3183f);
            else
                Pi = 0.0920f * Math.Log(Qw) - 0.0403f;

            return Qw / Pi;
        }
        #endregion

        #region Normativa 14511-2018

        /// <summary>
        /// Unlike the older editions, the fan efficiency comes from the caller instead of a fixed
        /// divisor.
        /// </summary>
        private static double CalculateFanContrib_2018(double fanFlow, double fanHeads, double fanEfficiency)
        {
            return fanFlow / 3600 * fanHeads / fanEfficiency;
        }

        /// <summary>
        /// Returns an efficiency rather than a power. It is 0 when either input is 0, and callers
        /// divide by this value.
        /// </summary>
        private static double CalculatePumpContrib_efficiency_2018(double waterFlow, double exchOut, bool isCirculator, bool isPumpInside)
        {
            double Assorbed_Power = 0;
            double eIE = 0;

            if (waterFlow == 0 | exchOut == 0)
                return 0;

            // The callers pass flow and pressure already scaled (flow / 3.6, pressure / 1000), so
            // this product equals their Assorbed_Power.
            Assorbed_Power = waterFlow * exchOut;

            // Circulators, and pumps outside the unit up to 300, use the exponential law. Larger
            // values use the exponent law up to 500 and the logarithm law above it.
            if (isCirculator || (!isPumpInside & Assorbed_Power <= 300))
                eIE = ((0.35844 * Assorbed_Power) / (1.7 * Assorbed_Power + 17 * (1 - Math.Exp(-0.3 * Assorbed_Power)))) * 2.1304347826086953;
            else if (Assorbed_Power <= 500)
                eIE = 0.0721 * Math.Pow(Assorbed_Power, 0.3183);
            else
                eIE = 0.092 * Math.Log(Assorbed_Power) - 0.0403;

            return eIE;
        }

        /// <summary>
        /// Returns the capacity correction P * (eIE - eta) / eta, where eta comes from
        /// CalculatePumpContrib_efficiency_2018 and P is the scaled flow times pressure.
        /// </summary>
        private static double CalculatePumpContrib_capacity_2018(double waterFlow, double exchOut, double pumpIE, bool isCirculator, bool isPumpInside)
        {
            double Assorbed_Power = 0;
            double Qw_Pi = 0;
            double eIE = 0;

            if (waterFlow == 0 | exchOut == 0)
                return 0;

            // Scales the flow by 1 / 3.6 and the pressure by 1 / 1000 before taking the product.
            // Example: 36 and 50 give 10 * 0.05 = 0.5.
            waterFlow = waterFlow / 3.6;
            exchOut = exchOut / 1000;
            Assorbed_Power = waterFlow * exchOut;

            Qw_Pi = CalculatePumpContrib_efficiency_2018(waterFlow, exchOut, isCirculator, isPumpInside);

            // Inside the unit, a circulator uses 1 and other pumps use the lowest kit efficiency.
            // Outside, 1 is used up to 300 and 0.88 above.
            if (isPumpInside)
            {
                if (isCirculator)
                    eIE = 1;
                else
                    eIE = pumpIE;
            }
            else
            {
                if (Assorbed_Power <= 300)
                    eIE = 1;
                else
                    eIE = 0.88;
            }

            return (Assorbed_Power * (eIE - Qw_Pi)) / Qw_Pi;
        }

        /// <summary>
        /// Returns the absorbed power P / eta, with the same scaling and the same efficiency as the
        /// capacity correction.
        /// </summary>
        private static double CalculatePumpContrib_absorbed_2018(double waterFlow, double exchOut, bool isCirculator, bool isPumpInside)
        {
            double Assorbed_Power = 0;
            double Qw_Pi = 0;

            if (waterFlow == 0 | exchOut == 0)
                return 0;

            waterFlow = waterFlow / 3.6;
            exchOut = exchOut / 1000;
            Assorbed_Power = waterFlow * exchOut;

            Qw_Pi = CalculatePumpContrib_efficiency_2018(waterFlow, exchOut, isCirculator, isPumpInside);
            return Assorbed_Power / Qw_Pi;
        }

        #endregion


        #region Calcolo EGR
        /// <summary>
        /// Restiruisce i codici degli EGR validi per la unità inserita.
        /// I codici sono stringhe nel formato EGRbase# e EGRfull#
        /// dove # è il numero di compressori del circuito del chiller.
        /// </summary>
        /// <param name="unitCode"></param>
        /// <returns></returns>
        public static List<string> GetAvailableEGRs(string unitCode, zentaVio.Generic.IndexNumbers priceListType)
        {
            // An empty list means no EGR is offered. It is returned for OOP units, for price lists
            // other than Italy, for non-European catalogs, and for users who are not Funzionario,
            // Agente or Sat.
            List<string> EGR_Codes = new List<string>();

            if (zentaVio.Generic.IsOOP(unitCode))
                return EGR_Codes;

            if (priceListType != zentaVio.Generic.IndexNumbers.Italy)
                return EGR_Codes;

            if (!(zentaVio.Generic.CountryInfo.IsEuropeanCatalog(null)))
                return EGR_Codes;

            if (!(zentaVio.MySession.Current.User.IsFunzionario() || zentaVio.MySession.Current.User.IsAgente() || zentaVio.MySession.Current.User.IsSat()))
                return EGR_Codes;

            // Any exception here makes the method return the codes collected so far.
            try {
                unitCode = Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode);
                double[] EGRunit = (double[])Aldenex.Configurator.ConfigHelpers.GetPriceMultiplier(Aldenex.Configurator.ConfigHelpers.PriceType.EGRunit, unitCode);
                // An all-zero row from the price table means the unit is not listed.
                if (EGRunit[0] == 0 & EGRunit[1] == 0 & EGRunit[2] == 0)
                    return EGR_Codes;  // non sono previsti EGR per questa unità
                // The third field of the unit row holds the compressor count. Codes run from 1 to
                // that count, two per count. Example: 2 gives EGRbase1, EGRfull1, EGRbase2,
                // EGRfull2.
                int CompressorCount = (int)EGRunit[2];
                // NOTA: parte da uno perché il compressore di riferimento è il primo.
                for (int n = 1; n <= CompressorCount; n++)
                {
                    EGR_Codes.Add("EGRbase" + n.ToString());
                    EGR_Codes.Add("EGRfull" + n.ToString());
                }
            } catch { } // codice sbagliato?

            return EGR_Codes;
        }
        /// <summary>
        /// Per dati codice unità, prezzo unità (canonical IT AC o IT HP), numero di compressori attivi e codice EGR,
        /// restituisce il prezzo del pezzo.
        /// 
        /// Il prezzo dell'unità qui serve solo ad evitare che il prezzo si generare se unitRate è zero, ovvero se il chiller non esiste.
        /// </summary>
        /// <param name="unitCode">Codice unità</param>
        /// <param name="unitRate">prezzo del chiller (solo per calcolo "prezzo unità" sotto).</param>
        /// <param name="compressorNumber">Numero di compressori del circuito del chiller</param>
        /// <param name="EGRcode">Tipologia di EGR richiesta ( "none" oppure "EGRbase#" oppure "EGRfull#").
        /// # è il numero di compressori nel circuito.</param>
        /// <returns></returns>
        public static double GetEGRprice(string unitCode, double unitRate, int compressorNumber, string EGRcode)
        {
            double EGRrate = 0;

            // A zero unitRate means the chiller does not exist, so no price is produced.
            if (EGRcode == "none" | unitRate == 0)
                return EGRrate;

            // restituiamo solo il prezzo per chiller IT, ma per tutti tutti i listini
            if (zentaVio.Generic.CountryInfo.CountryIsoCode != "IT")
                return EGRrate;

            if (!(zentaVio.MySession.Current.User.IsFunzionario() || zentaVio.MySession.Current.User.IsAgente() || zentaVio.MySession.Current.User.IsSat()))
                return EGRrate;

            // se non si verificano errori da qui in poi possiamo calcolare quanto richiede
            try {
                unitCode = Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(unitCode);
                // Only the last character is parsed as the type, so the code format supports types
                // 1 to 9.
                int EGRtype = int.Parse(EGRcode.Substring(EGRcode.Length - 1));   // tipo: 1,2,3...
                double installer1 = (double)Aldenex.Configurator.ConfigHelpers.GetPriceMultiplier(Aldenex.Configurator.ConfigHelpers.PriceType.EuroInstallatore, (string)null);
                double[] EGRmain = (double[])Aldenex.Configurator.ConfigHelpers.GetPriceMultiplier(Aldenex.Configurator.ConfigHelpers.PriceType.EGRmain, (string)null);
                double[] EGRunit = (double[])Aldenex.Configurator.ConfigHelpers.GetPriceMultiplier(Aldenex.Configurator.ConfigHelpers.PriceType.EGRunit, unitCode);

                // A zero multiplier or zero compressors gives a price of 0 rather than a
                // misleading partial value.
                if (installer1 == 0 || compressorNumber == 0)
                    return EGRrate;

                if (EGRmain[0] == 0 & EGRmain[1] == 0 & EGRmain[2] == 0)
                    return EGRrate;  // codice EGR sbagliato, oppure EGR non disponibile in quel listino!!

                // se non trova l'unità in elenco restituisce 0 e calcolo non viene neanche fatto da qui in poi
                if (EGRunit[0] == 0 & EGRunit[1] == 0 & EGRunit[2] == 0)
                    return EGRrate;  // codice EGR sbagliato, oppure EGR non disponibile in quel listino!!


                // Iniziamo a calcolare.
                double TotRate = unitRate * installer1; // applicazione moltiplicatore installatore
                                                     // calcolo percentuale del listino unità
                double EGR_unit = TotRate * EGRunit[1] / 100;

                // The per-circuit price is the main rate times the unit factor times the
                // compressor count. Single-compressor units get the extra fixed term.
                double EGR_circuits = EGRmain[1] * EGRunit[0]  *   (double)compressorNumber;

                if (compressorNumber == 1)
                    EGR_circuits += EGRmain[2]; // se il chiller ha un solo compressore, va aggiunto questo parametro.

                // attenzione, prezzo intero non divisio per compressore!!
                double EGR_full = TotRate * EGRmain[0] / 100;

                // prezzo minimo
                EGRrate = EGR_unit + EGR_circuits;
                // se richiesto prezzo completo
                if (EGRcode.Contains("full"))
                    EGRrate += EGR_full;

                // prezzo EGR per tipo
                EGRrate *= (double)EGRtype;
            } catch {}

            return Math.Round(EGRrate, 2);
        }
        #endregion


        #region Calcolo Conto Termico 2.0

        /// <summary>
        /// Elaborazione dei dati secondo la formula del Conto Termico 2.0 standard (WTW-ATW)
        /// Calcola i seguenti russultati: Itot, IaTot
        /// </summary>
        public static bool SimulateContoTermico20(SimulazioneContoTermico20 data)
        {
            // Returns false without filling any result when a required input is missing. Results
            // are written into data itself.
            if (data == null)
                return false;
            if (data.IdProvincia == 0 || data.IdComune == 0)
                return false;
            if (data.Pn <= 0.0 || data.COP <= 0.0 || String.IsNullOrEmpty(data.ZonaClimatica))
                return false;
            if (data.ZonaClimatica.Length != 1)
                return false;

            // Ci depends on the unit type and on whether Pn is at most 35. An unmatched type
            // leaves Ci as it was.
            switch (data.UnitType)
            {
                case SimulazioneContoTermico20.HeatPumpTypes.WaterToWater:
                    if (data.Pn <= 35)
                        data.Ci = 0.16;
                    else
                        data.Ci = 0.055;
                    break;
                case SimulazioneContoTermico20.HeatPumpTypes.AirToWater:
                    if (data.Pn <= 35)
                        data.Ci = 0.11;
                    else
                        data.Ci = 0.045;
                    break;
                case SimulazioneContoTermico20.HeatPumpTypes.AirToAir_Split:
                    if (data.Pn <= 35)
                        data.Ci = 0.06;
                    else
                        data.Ci = 0.045;
                    break;
                case SimulazioneContoTermico20.HeatPumpTypes.AirToAir:
                    if (data.Pn <= 35)
                        data.Ci = 0.12;
                    else
                        data.Ci = 0.045;
                    break;
            }

            // The climate zone letter indexes the table from 'A' (600) to 'F' (1800). Any other
            // single character, lowercase included, falls outside the array and throws.
            data.Quf = new int[] { 600, 850, 1100, 1400, 1700, 1800 }[Convert.ToChar(data.ZonaClimatica) - 65];
            // Pn is rounded to one decimal and COP to two before use. Example: Pn 10, COP 4, zone
            // C give Qu 11000 and Ei 8250. Air-to-water Ci 0.11 gives IaTot 907.5 and Itot 1815
            // over 2 years.
            data.Qu = Math.Round(data.Pn, 1) * data.Quf;
            data.Ei = data.Qu * (1 - 1 / Math.Round(data.COP, 2));
            data.IaTot = data.Ei * data.Ci;

            // Units up to 35 are paid over 2 years, larger ones over 5.
            if (data.Pn <= 35)
                data.Years = 2;
            else
                data.Years = 5;

            data.Itot = data.IaTot * data.Years;

            return true;
        }

        /// <summary>
        /// Elaborazione dei dati secondo la formula del Conto Termico 3.0 standard (WTW-ATW)
        /// Calcola i seguenti russultati: Itot, IaTot
        /// </summary>
        public static bool SimulateContoTermico30(SimulazioneContoTermico30 data)
        {
            if (data == null)
                return false;
            if (data.IdProvincia == 0 || data.IdComune == 0)
                return false;
            if (data.Prated <= 0.0 || data.SCOP <= 0.0 || String.IsNullOrEmpty(data.ZonaClimatica))
                return false;
            if (data.ZonaClimatica.Length != 1)
                return false;

            switch (data.UnitType)
            {
                case SimulazioneContoTermico30.HeatPumpTypes.WaterToWater:
                    if (data.Prated <= 35)
                        data.Ci = 0.16;
                    else
                        data.Ci = 0.06;
                    break;
                case SimulazioneContoTermico30.HeatPumpTypes.AirToWater:
                    if (data.Prated <= 35)
                        data.Ci = 0.15;
                    else
                        data.Ci = 0.06;
                    break;
                case SimulazioneContoTermico30.HeatPumpTypes.AirToAir_Split:
                    // Split air-to-air units above 12 get Ci 0, so their incentive is 0 even
                    // though the method returns true.
                    if (data.Prated <= 12)
                        data.Ci = 0.07;
                    else
                        data.Ci = 0;
                    break;
                case SimulazioneContoTermico30.HeatPumpTypes.AirToAir:
                    if (data.Prated <= 35)
                        data.Ci = 0.15;
                    else
                        data.Ci = 0.055;
                    break;
            }

            data.Quf = new int[] { 600, 850, 1100, 1400, 1700, 1800 }[Convert.ToChar(data.ZonaClimatica) - 65];
            // Unlike 2.0, Prated and SCOP are not rounded here.
            data.Qu = data.Prated * data.Quf;
            // kp scales the energy by the ratio of ETAS to its minimum. Example: ETAS 150 with
            // ETAS_min 125 gives 1.2.
            data.kp = data.ETAS / data.ETAS_min;
            data.Ei = data.Qu * (1 - 1 / data.SCOP) * data.kp;
            data.IaTot = data.Ei * data.Ci;

            if (data.Prated <= 35)
                data.Years = 2;
            else
                data.Years = 5;

            data.Itot = data.IaTot * data.Years;

            return true;
        }

        #endregion


        #region Perdite di carico impianto idraulico

        /// <summary>
        /// Calcola le perdite di carico dell'impianto idraulico installato nello chiller.
        /// 
        /// Il chiamante crea la lista pumpKit e la passa integralmente.
        /// Il chiamante dovrebbe invocare questa funzione solo se l'unità è di tipo idronico;
        /// se pumpKit è vuota la funzione restituisce false e i valori restano a 0.
        /// </summary>
        /// <param name="pumpKit">Lista delle pompe da calcolare; ogni elemento viene reimpostato e ricalcolato.</param>
        /// <param name="availablePressure">Pressione disponibile comune a tutte e le pompe, espresso in kPa</param>
        /// <param name="inputCurrent">Corrente di input delle pompe totale espresso in ampere</param>
        /// <param name="waterFlow">Portata lato utenza presente verso destinazione impianto idraulico</param>
        /// <param name="waterInTemp">Qualsiasi temperatura dell'acqua utile per determinare sia la densità sia la temperatura per effettuare il calcolo</param>
        /// <param name="glycolType">Tipo di glicole presente nell'impianto idraulico</param>
        /// <param name="glycolPercentage">percentuale di Glicole</param>
        /// <param name="calculation_where">Gruppo di informazione dove l'errore è stata riscontrato (Cooling, Heating, Pump/WorkingPressureRange, Pump/SummerUA...)</param>
        /// <param name="_msg">Ricevitore a lista degli errori eventualmente riscontrati dall'algoritmo</param>
        public static bool Calculate_PlumbingKit(List<pumpData> pumpKit, out double availablePressure, out double inputCurrent, int waterFlow, double waterInTemp, glycolData.GlycolType glycolType, int glycolPercentage,
                zentaVio.Generic.eCalcWhere calculation_where,
                List<zentaVio.Generic.CalculationMessage> _msg = null, bool SkipPumpChangesByExcessiveGlycol = false)
        {
            // Every pump is reset and recalculated with the same flow. The kit reports the lowest
            // available head and the sum of input currents.
            double[] pressures = new double[pumpKit.Count];
            availablePressure = 0;
            inputCurrent = 0;
            bool res = true;

            if (pumpKit.Count == 0)
                return false;

            // A null list is replaced by a local one, so in that case the caller never sees the
            // messages.
            if (_msg == null)
                _msg = new List<zentaVio.Generic.CalculationMessage>();

            for (int i = 0; i < pumpKit.Count; i++)
            {
                pumpKit[i].ResetValues();
                pumpKit[i].UnitFlow = waterFlow;

                // A failing pump marks the result false but the loop goes on, so every pump still
                // contributes its head and current.
                if (!pumpKit[i].Calculate(glycolType, glycolPercentage, waterInTemp, SkipPumpChangesByExcessiveGlycol))
                {
                    res = false;
                    _msg.Add(new zentaVio.Generic.CalculationMessage() { where = calculation_where, message = pumpKit[i].ErrorType });
                }

                pressures[i] = pumpKit[i].AvailableHeads;
                inputCurrent += pumpKit[i].InputCurrent;
            }

            // Starting from the first pump, the minimum is taken because the kit can deliver only
            // the smallest head among its pumps.
            availablePressure = pressures[0];

            for (int i = 0; i < pressures.Length; i++)
                availablePressure = Math.Min(availablePressure, pressures[i]);

            return res;
        }

        #endregion

        #region Polinomial manager


        /// <summary>
        /// Controlla, per dati x, y, che rientrino nell'inviluppo definito dai punti di dataBounds.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="dataBounds">Un elemento in pos 0 è l'asisssa x, elemento 1 è l'asisssa y</param>
        /// <returns></returns>
        public static bool CheckEnvelope(double x, double y, double[,] dataBounds)
        {
            // dataBounds is read as two rows, x in row 0 and y in row 1, with one column per
            // point.
            Envelope e = new Envelope();

            // i punti con almeno una coordinata NaN vengono ignorati
            for (int i = 0; i <= dataBounds.GetUpperBound(1); i++)
                if (!double.IsNaN(dataBounds[0, i]) & !double.IsNaN(dataBounds[1, i]))
                    e.Add((float)dataBounds[0, i], (float)dataBounds[1, i]);

            // Coordinates are narrowed to float to match the Envelope and PointF types.
            return CheckEnvelope((float)x, (float)y, e);
        }

        /// <summary>
        /// Controlla, per dati x e y, coordinate di interesse, se rientrano nell'Envelope passato.
        /// </summary>
        /// <param name="x">asse x</param>
        /// <param name="y">asse y</param>
        /// <param name="dataBounds">Envelope da interrogare</param>
        /// <returns>true se la coordinata è contenuta nell'Envelope, false altrimenti o se dataBounds è null</returns>
        public static bool CheckEnvelope(float x, float y, Envelope dataBounds)
        {
            if (dataBounds == null)
                return false;

            return dataBounds.Contains(new PointF(x, y));
        }

        /// <summary>
        /// Controlla, per dati x e y, coordinate di interesse, se rientrano nelle boundingBox degli elementi passati.
        /// </summary>
        /// <param name="x">asse x</param>
        /// <param name="y">asse y</param>
        /// <param name="dataBounds">Lista di Envelopes da interrogare</param>
        /// <returns>l'indice nella lista del primo Envelope in cui la coordinata è trovata, -1 se non trovata</returns>
        public static int CheckEnvelope(float x, float y, List<Envelope> dataBounds)
        {
            // Returns the first matching index, so the order of the list decides which envelope
            // wins when envelopes overlap.
            for (int i = 0; i < dataBounds.Count; i++)
                if (dataBounds[i].Contains(new PointF(x, y)))
                    return i;

            return -1;
        }


        /// <summary>
        /// Full bivariate cubic with ten coefficients in the order 1, x, y, x², xy, y², x³, x²y,
        /// xy², y³. A shorter array throws.
        /// </summary>
        public static double CalculatePolynomial(double x, double y, double[] pd)
        {
            if (pd == null) // parametri non gestiti
                return 0;

            return pd[0] +
                pd[1] * x +
                pd[2] * y +
                pd[3] * Math.Pow(x, 2) +
                pd[4] * x * y +
                pd[5] * Math.Pow(y, 2) +
                pd[6] * Math.Pow(x, 3) +
                pd[7] * y * Math.Pow(x, 2) +
                pd[8] * x * Math.Pow(y, 2) +
                pd[9] * Math.Pow(y, 3);
        }

        /// <summary>
        /// Calcola il polinomio per i dati x, y; restituisce 1 se coincidono con il punto nominale
        /// </summary>
        public static double CalculatePolynomial(double NominalX, double NominalY, double x, double y, double[] pd)
        {
            // Comparing at five decimals avoids floating-point noise, so the nominal point gives
            // exactly 1 whatever the polynomial returns.
            if (Math.Round(NominalX, 5) == Math.Round(x, 5) & Math.Round(NominalY, 5) == Math.Round(y, 5))
                return 1;

            return CalculatePolynomial(x, y, pd);
        }

        /// <summary>
        /// Calcola corrente assorbita in relazione a caduta di tensione.
        /// Convertire le tensioni in modo corretto prima di usare questa funzione, specie se le tensioni non sono identiche,
        /// ma ad esempio si vuole mapparne una su un'altra (va quindi usato anche MapTo).
        /// </summary>
        /// <param name="workPAss">Tensione di lavoro dell'unità, preferibilmente mappata rispetto a nomPAss, ovvero tensione di riferimento per corrente assorbita</param>
        /// <param name="nomPAss">Tensione di riferimento per valore di corrente, in Volts</param>
        /// <param name="nomCurr">Corrente di riferimento</param>
        /// <returns></returns>
        public static double CalculateCurrent(int workPAss, int nomPAss, double nomCurr)
        {
            // The current scales linearly with the voltage ratio. Example: 400 over 380 with 10 A
            // gives about 10.53 A.
            double voltageRatio = (double)workPAss / (double)nomPAss;

            return nomCurr * voltageRatio;
        }


        public static double CalculateCurrent(int workPAss, int nomPAss, double nomCurr, int MapTo, int nomVolts)
        {
            double voltageRatio = (double)workPAss / (double)nomPAss;

            // devo riportarmi a "nominale" per poterla poi rimappare a theoricalVoltages
            if (MapTo > 0 & MapTo != nomVolts) // 0 e' usato in alcuni casi; devo evitare di dividere per 0.
                voltageRatio *= (double)nomVolts / (double)MapTo;            

            return nomCurr * voltageRatio;
        }


        /// <summary>
        /// Rimappa da un valore di tensione a un altro il valore di corrente fornito
        /// </summary>
        /// <param name="current"></param>
        /// <param name="fromVolts"></param>
        /// <param name="toVolts"></param>
        /// <returns></returns>
        public static double RemapCurrent(double current, int fromVolts, int toVolts)
        {
            // The ratio is fromVolts / toVolts. Example: 10 A from 400 to 230 gives about 17.39.
            return current * ((double)fromVolts / (double)toVolts);
        }

        public static double CalculateWetBulbAirTemperature(double dryBulbAirTemperature)
        {
            // Piecewise linear approximation. Example: 30 gives 30 * 0.6414 + 1.5931 = 20.835, and
            // 0 gives -1.
            if (dryBulbAirTemperature > 20)
                return (dryBulbAirTemperature * 0.6414) + 1.5931;
            else if (dryBulbAirTemperature > 12)
                return (dryBulbAirTemperature * 0.34) + 6.95;
            else if (dryBulbAirTemperature >= -10)
                return dryBulbAirTemperature - 1;
            else
                return dryBulbAirTemperature + (-0.09 * dryBulbAirTemperature - 1.9);
        }

        public static Tuple<double, double> CalculateAltitudeFactor(double heightASL)
        {            
            // Item1 is the capacity factor, falling to 0.965 at 2000. Item2 is the current factor,
            // rising to 1.035. Example: 610 gives 0.99 and 1.01.
            double[] x = new double[] { 0, 610, 1220, 1830, 2000 }; // ascisse
            double[] y = new double[] { 1, 0.990, 0.980, 0.97, 0.965 }; // ordinate potenza
            double[] y2 = new double[] { 1, 1.010, 1.020, 1.03, 1.035 }; // ordinate corrente

            return Tuple.Create(InterpolazioneLineare(x, y, (heightASL)), InterpolazioneLineare(x, y2, (heightASL)));
        }

        public static double CalculateAltitudeFactorFreeCooling(double heightASL)
        {
            // Free-cooling capacity drops faster with altitude than the standard factor, down to
            // 0.86 at 2000.
            double[] x = new double[] { 0, 610, 1220, 1830, 2000 }; // ascisse
            double[] y = new double[] { 1, 0.95, 0.905, 0.87, 0.86 }; // ordinate potenza
            
            return InterpolazioneLineare(x, y, heightASL);
        }

        public static Tuple<double, double> CalculateEvaporatorFoulingFactor(double fouling)
        {
            // No penalty up to 0.00005. Above that the capacity (Item1) and the second factor
            // (Item2) drop linearly between the points.
            double[] x = new double[] { 0, 0.00005, 0.0001, 0.0002 };   // ascisse
            double[] y = new double[] { 1, 1, 0.98, 0.94 };             // ordinate
            double[] y2 = new double[] { 1, 1, 0.98, 0.95 };             // ordinate

            return Tuple.Create(InterpolazioneLineare(x, y, (fouling)), InterpolazioneLineare(x, y2, (fouling)));
        }

        public static Tuple<double, double> CalculateCondenserFoulingFactor(double fouling)
        {
            // For the condenser, Item2 rises with fouling, up to 1.08 at 0.0002, while capacity
            // falls to 0.95.
            double[] x = new double[] { 0, 0.00005, 0.0001, 0.0002 };   // ascisse
            double[] y = new double[] { 1, 1, 0.98, 0.95 };             // ordinate
            double[] y2 = new double[] { 1, 1, 1.03, 1.08 };             // ordinate

            return Tuple.Create(InterpolazioneLineare(x, y, (fouling)), InterpolazioneLineare(x, y2, (fouling)));
        }
        #endregion
    }
}

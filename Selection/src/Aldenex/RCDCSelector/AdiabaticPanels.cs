/*
 * Estimates the performance of an adiabatic cooling panel and checks whether an airflow fits
 * within a panel kit's limit. PannelloOxyVap turns inlet dry-bulb temperature and relative
 * humidity into a wet-bulb temperature through humidity ratio and enthalpy. calcOXYVAP then
 * applies an efficiency correlation to get the outlet temperature and a water flow. The private
 * psychrometric helpers share the same saturation-pressure expression and take pressure in hPa,
 * multiplying it by 100 internally.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Data.Common;

namespace Aldenex.RCDCSelector
{
    public static class AdiabaticPanels
    {
        /// <summary>
        /// Result of PannelloOxyVap; WaterFlow is a multiple of 10, and it is 0 whenever calcOXYVAP
        /// rejects its inputs.
        /// </summary>
        public struct OxyVap
        {
            public double OutletAirTemperature;
            public int WaterFlow;
            public int ExtraWeight;
        }

        /// <summary>
        /// Controlla il flusso d'aria in base alla flusso massimo ammesso nel Panello adiabatico
        /// </summary>
        /// <param name="oxyFanNumber"></param>
        /// <param name="oxyAirFlow"></param>
        /// <param name="airFlow"></param>
        /// <returns></returns>
        public static bool CheckAirflowForAdiabaticPanels(int oxyFanNumber, int oxyAirFlow, double airFlow, bool kitInstalled)
        {
            // The airflow is rejected only when a kit is installed, it has fans, and the limit is
            // exceeded. For example, with the kit on, 2 fans, limit 10000 and airFlow 12000 the
            // result is false; with the kit off any airflow passes.
            bool goodAirflow = true;
            if (kitInstalled == true && oxyFanNumber != 0)
            {
                if (airFlow > oxyAirFlow)
                {
                    goodAirflow = false;    //Nel caso in cui ho il kit ma la portata è superiore a quella massima del kit, lo blocco
                }
            }

            return goodAirflow;
        }

        #region CEF HydroKit

        /// <summary>
        /// Calcolo caratteristiche Pannello Oxy_Vap
        /// </summary>
        /// <param name="oxyArea"></param>
        /// <param name="airFlow"></param>
        /// <param name="tempAriaDrybulb"></param>
        /// <param name="umidAriaPrimaOxyVap"></param>
        /// <returns></returns>
        public static OxyVap PannelloOxyVap(double oxyArea, double airFlow, double tempAriaDrybulb, double umidAriaPrimaOxyVap)
        {
            double T, HR, Patm, PG, X, EW, TWB, ExtraW;

            T = tempAriaDrybulb;
            HR = umidAriaPrimaOxyVap;
            Patm = 101325;
            double C1 = -5800.2206;
            double C2 = 1.3914993;
            double C3 = -0.048640239;
            double C4 = 0.000041765768;
            double C5 = -0.000000014452093;
            double C6 = 6.5459673;
            
            double TK = T + 273.15;
            PG = Math.Exp(C1 / TK + C2 + C3 * TK + C4 * Math.Pow(TK, 2) + C5 * Math.Pow(TK, 3) + C6 * Math.Log(TK));
            // Humidity ratio in g/kg, with HR taken as a percentage and PG combined with Patm in
            // Pa.
            X = 0.622 * ((HR / 100) * PG / (Patm - (HR / 100) * PG)) * 1000;
            EW = 1.005 * T + (X / 1000) * (2501.3 + 1.82 * T);
            // Polynomial fit giving the wet-bulb temperature from the enthalpy EW.
            TWB = -0.0000000000005134377 * Math.Pow(EW,6) + 0.0000000004651848 * Math.Pow(EW, 5) - 0.0000001807704 * Math.Pow(EW, 4) + 0.00004023722 * Math.Pow(EW, 3) - 0.005923231 * Math.Pow(EW, 2) + 0.6900102 * EW - 5.999171;
            // Pressure is passed in hPa here, unlike Patm above, because the helpers multiply by
            // 100.
            Tuple<double, int> calcOXYVAPResult = calcOXYVAP(tempAriaDrybulb, TWB, 1013.25, oxyArea, airFlow);

            // Extra weight scales with panel area; for example, area 2 gives 58.66, which rounds
            // to 59.
            ExtraW = Math.Round(29.33 * oxyArea, 0);

            return new OxyVap { OutletAirTemperature = calcOXYVAPResult.Item1, WaterFlow = calcOXYVAPResult.Item2, ExtraWeight = (int)ExtraW }; //Restituisco in una struttura il risultato
        }

        public static double OxyVapDeltaP(double velFrontPannello, double oxyArea)
        {
            // oxyArea cancels out, so Q depends only on the front velocity; the pressure drop is a
            // quadratic in Q that equals 3.9 at zero flow.
            double Q = velFrontPannello * oxyArea * 3600.0 * (0.24750000000000003 / oxyArea);
            double Delta_P = 0.00001027 * Math.Pow(Q, 2) + 0.004286 * Q + 3.9;
            return Delta_P;
        }

        private static double T_RH_p(double T, double RH, double p)
        {
            double C1 = -5800.2206;
            double C2 = 1.3914993;
            double C3 = -0.048640239;
            double C4 = 0.000041765768;
            double C5 = -0.000000014452093;
            double C6 = 6.5459673;

            double TK = T + 273.15;
            double PG, P, X, EW;
            PG = Math.Exp(C1 / TK + C2 + C3 * TK + C4 * Math.Pow(TK, 2) + C5 * Math.Pow(TK, 3) + C6 * Math.Log(TK));
            P = (RH / 100) * PG;
            X = (0.62194500000000004 * P) / ((100 * p) - P);
            // Moist-air enthalpy from temperature and the humidity ratio X in kg/kg. With RH 100
            // it gives the saturation enthalpy at T.
            EW = 1.006 * T + X * (2501 + 1.86 * T);
            return EW;
        }

        private static double T_AH_p(double T, double AH, double p)
        {
            double C1 = -5800.2206;
            double C2 = 1.3914993;
            double C3 = -0.048640239;
            double C4 = 0.000041765768;
            double C5 = -0.000000014452093;
            double C6 = 6.5459673;

            double TK = T + 273.15;
            double AH_kg_kg = AH / 1000;
            double PG = Math.Exp(C1 / TK + C2 + C3 * TK + C4 * Math.Pow(TK, 2) + C5 * Math.Pow(TK, 3) + C6 * Math.Log(TK));
            double P = (AH_kg_kg * (100 * p)) / (0.62194500000000004 + AH_kg_kg);
            double RH = (100 * P) / PG;
            return RH;
        }

        private static double AH_from_h(double h, double T)
        {
            // Inverts the enthalpy formula of T_RH_p to find the humidity ratio in g/kg at
            // temperature T for a given enthalpy.
            return 1000 * (h - 1.006 * T) / (2501 + 1.86 * T);
        }

        /// <summary>
        /// Ritorna l'equivalente di Oxyvap del mio Pannello adiabatico
        /// </summary>
        /// <param name="T_outdoor"></param>
        /// <param name="TWB_outdoor">Temperatura di saturazione uscita Pannello</param>
        /// <param name="ambientPressure"></param>
        /// <param name="area">Sezione Pannello</param>
        /// <param name="airFlow"></param>
        /// <returns></returns>
        private static Tuple<double, int> calcOXYVAP(double T_outdoor, double TWB_outdoor, double ambientPressure, double area, double airFlow)
        {
            // Stays (0, 0) when the temperature or pressure checks below fail.
            Tuple<double, int> calcOXYVAPResult = new Tuple<double, int>(0, 0); //Creo lo struct che mi conterrà i calcoli

            double Vf = airFlow * (0.24750000000000003 / area);  //Portata specifica
                                                    //Efficienza HydroKit              
            double Eps = (-0.002116 * Math.Pow(TWB_outdoor, 3) + 0.1344 * Math.Pow(TWB_outdoor, 2) - 2.5883 * TWB_outdoor + 101.9167) * Math.Pow(2000 / Vf, 0.1261);
            // Saturation enthalpy at the wet bulb, evaluated back at the inlet temperature.
            // Evaporation happens along this constant-enthalpy line.
            double AH_outdoor = AH_from_h(T_RH_p(TWB_outdoor, 100, ambientPressure), T_outdoor);
            // The outlet approaches the wet bulb by Eps percent; for example, 35 °C inlet, 22 °C
            // wet bulb and Eps 80 give 35 − 0.8·13 = 24.6 °C.
            double T_out = T_outdoor - (Eps / 100) * (T_outdoor - TWB_outdoor);
            double AH_out = AH_from_h(T_RH_p(TWB_outdoor, 100, ambientPressure), T_out);
            double RH_out = T_AH_p(T_out, AH_out, ambientPressure);

            double Q = 1.2 * airFlow * (T_outdoor - T_out) * 0.4022391043582567 / 1000;

            if (T_outdoor >= TWB_outdoor && T_outdoor >= 20 && T_outdoor <= 50 && ambientPressure >= 700 && ambientPressure <= 1100)
            {
                if (AH_outdoor >= 2 && AH_outdoor <= 25)
                {
                    // Water flow is rounded up to the next multiple of 10; for example, Q 23.4
                    // becomes 30.
                    calcOXYVAPResult = new Tuple<double, int>(Math.Round(T_out, 2), (int)Math.Round(Math.Ceiling(Q / 10) * 10, 0)); //Metto il risultato nella struttura
                }
                else
                {
                    // Humidity outside 2–25 g/kg returns the inlet temperature unchanged, with no
                    // water flow.
                    calcOXYVAPResult = new Tuple<double, int>(T_outdoor, 0); //Metto il risultato nella struttura
                }
            }

            return calcOXYVAPResult;
        }
        #endregion
    }
}

/*
 * Holds the per-unit data containers that the partial Calculator class fills and reuses during
 * selection: a capsule with cooling, recovery and booster working modes, a water-to-water chiller,
 * a water station, and a set of unit flags. Each LoadValues method opens a SQLite connection on
 * DB_CHILLER and rebuilds GeneralData through a fixed series of Calculator loaders that share that
 * one connection. It then attaches certifications and Eurovent exception data; on any failure it
 * replaces Messages with a single non-clearable loading message and returns false.
 * ClearAndCopyDataButKeepingPumps moves pump selections from the target into this object and
 * copies results and sound settings back to the target. UnitCode, UnitSize and CommercialCode must
 * be set before loading, since every loader and lookup reads them.
 */
using Aldenex.Configurator;
using Magellano;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Runtime.Remoting.Messaging;
using Utilities;
using static zentaVio.Generic;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;
using System.Linq.Dynamic.Core;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ProgressBar;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ListView;
using NCalc;
using System.Data.Common;
using System.Security.Policy;
using System.Drawing.Drawing2D;
using System.Data.SqlClient;
#pragma warning disable 0660, 0661, 0169, 0219, 8602, 8618, 8624, CS8321

namespace Aldenex.ChillerSelector
{
	public static partial class Calculator
	{
        // classe con risultati dei vari calcolatori di postazione
        public partial class sCapsule
		{
            /// <summary>
            /// Clears all of the capsule data to save memory, except for the ones needed to be recalculated.
            /// From this function, try to use them only when dealing with the Airpuc Selector calculations.
            /// </summary>
            public void ClearAndCopyDataButKeepingPumps(ref sCapsule copyTo)
            {
                // Pumps flow the opposite way from everything else here: they are read from copyTo
                // and later written into this object's Results, while results, plant data and
                // sound settings are written from this object into copyTo.
                var coolingPumps = copyTo.Results.WorkingModes.CoolingOnly.Cooling.Pumps.DeepCopy(); // inner pumps in only cooling mode
                var recoveryPumps = copyTo.Results.WorkingModes.RecoveryOnly.Recovery.Pumps.DeepCopy(); // inner pumps in only recovery mode
                var boosterInnerPumps = copyTo.Results.WorkingModes.BoosterOnly.Booster.InnerPumps.DeepCopy(); // inner pumps in only booster mode
                var boosterOuterPumps = copyTo.Results.WorkingModes.BoosterOnly.Booster.OuterPumps.DeepCopy(); // outer pumps in only booster mode
                // Taken first too: when the caller passes the cached object itself, ClearData
                // would empty the messages kept below.
                var keptMessages = copyTo.Messages.Where(x => x.Clearable == false).ToList();
                // ClearData runs on this object, not on copyTo; copyTo is only reset through the
                // energy-analysis lists and the fields overwritten below.
                ClearData();
                copyTo.EnergyAnalysis.Cooling.Clear();
				copyTo.EnergyAnalysis.Heating.Clear();
				copyTo.EnergyAnalysis.Polyvalent_2Pipes.Clear();
				copyTo.EnergyAnalysis.FreeCooling.Clear();
                copyTo.Description = Description;

				// Every message of copyTo that is Clearable is dropped here, so only messages such
				// as the data-loading error from LoadValues survive a recalculation.
				copyTo.Messages = keptMessages;

                copyTo.CalculationRule = CalculationRule;
                #region Plant types & optional hydraulic pumps
                // Each working mode that contains a cooling section receives the CoolingOnly
                // pumps, and the same is done below for recovery and booster sections; DeepCopy is
                // called again for every mode so that no two modes are handed the same pump
                // object.
                Results.WorkingModes.CoolingOnly.Cooling.Pumps = coolingPumps.DeepCopy();
                Results.WorkingModes.CoolingAndRecovery.Cooling.Pumps = coolingPumps.DeepCopy();
                Results.WorkingModes.CoolingAndBooster.Cooling.Pumps = coolingPumps.DeepCopy();
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.Pumps = coolingPumps.DeepCopy();

				Results.WorkingModes.RecoveryOnly.Recovery.Pumps = recoveryPumps.DeepCopy();
                Results.WorkingModes.CoolingAndRecovery.Recovery.Pumps = recoveryPumps.DeepCopy();
                Results.WorkingModes.RecoveryAndBooster.Recovery.Pumps = recoveryPumps.DeepCopy();
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.Pumps = recoveryPumps.DeepCopy();

                Results.WorkingModes.BoosterOnly.Booster.InnerPumps = boosterInnerPumps.DeepCopy();
                Results.WorkingModes.BoosterOnly.Booster.OuterPumps = boosterOuterPumps.DeepCopy();
                Results.WorkingModes.CoolingAndBooster.Booster.InnerPumps = boosterInnerPumps.DeepCopy();
                Results.WorkingModes.CoolingAndBooster.Booster.OuterPumps = boosterOuterPumps.DeepCopy();
                Results.WorkingModes.RecoveryAndBooster.Booster.InnerPumps = boosterInnerPumps.DeepCopy();
                Results.WorkingModes.RecoveryAndBooster.Booster.OuterPumps = boosterOuterPumps.DeepCopy();
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.InnerPumps = boosterInnerPumps.DeepCopy();
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.OuterPumps = boosterOuterPumps.DeepCopy();
				#endregion

                #region Results data

                // Plant-level values are assigned directly rather than through CopyToKeepingPumps,
                // as they sit on Results itself and not inside a working mode.
                copyTo.Results.PlantPressureDrops = Results.PlantPressureDrops;
				copyTo.Results.PlantPressureDrops_Tolerance = Results.PlantPressureDrops_Tolerance;

				copyTo.Results.HeightASL = Results.HeightASL;
				copyTo.Results.LowAirTemperature = Results.LowAirTemperature;

                #region Standard data
                // For each working mode the results are copied with CopyToKeepingPumps, then the
                // target's sound pressure distance is taken from this object and BoxMethod is run
                // again with the target's own dimensions, so the sound figures match the distance
                // just copied.
                Results.WorkingModes.CoolingOnly.Cooling.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingOnly.Cooling);
                copyTo.GeneralData.Cooling.SoundData.PressureDistance = GeneralData.Cooling.SoundData.PressureDistance;
                copyTo.GeneralData.Cooling.SoundData.BoxMethod(copyTo.GeneralData.Dimensions);

                Results.WorkingModes.RecoveryOnly.Recovery.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.RecoveryOnly.Recovery);
                copyTo.GeneralData.Recovery.SoundData.PressureDistance = GeneralData.Recovery.SoundData.PressureDistance;
                copyTo.GeneralData.Recovery.SoundData.BoxMethod(copyTo.GeneralData.Dimensions);

                // BoosterOnly carries a Recovery section as well as its Booster section, so both
                // are copied before the booster sound data is recomputed.
                Results.WorkingModes.BoosterOnly.Recovery.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.BoosterOnly.Recovery);
                Results.WorkingModes.BoosterOnly.Booster.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.BoosterOnly.Booster);
                copyTo.GeneralData.Booster.SoundData.PressureDistance = GeneralData.Booster.SoundData.PressureDistance;
                copyTo.GeneralData.Booster.SoundData.BoxMethod(copyTo.GeneralData.Dimensions);



                // Combined modes copy every section they contain; their sound data lives in its
                // own GeneralData entry, such as Cooling_Recovery, separate from the single-mode
                // entries.
                Results.WorkingModes.CoolingAndRecovery.Cooling.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingAndRecovery.Cooling);
                Results.WorkingModes.CoolingAndRecovery.Recovery.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingAndRecovery.Recovery);
                copyTo.GeneralData.Cooling_Recovery.SoundData.PressureDistance = GeneralData.Cooling_Recovery.SoundData.PressureDistance;
                copyTo.GeneralData.Cooling_Recovery.SoundData.BoxMethod(copyTo.GeneralData.Dimensions);

                Results.WorkingModes.CoolingAndBooster.Cooling.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingAndBooster.Cooling);
                Results.WorkingModes.CoolingAndBooster.Booster.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingAndBooster.Booster);
                copyTo.GeneralData.Cooling_Booster.SoundData.PressureDistance = GeneralData.Cooling_Booster.SoundData.PressureDistance;
                copyTo.GeneralData.Cooling_Booster.SoundData.BoxMethod(copyTo.GeneralData.Dimensions);

                Results.WorkingModes.RecoveryAndBooster.Recovery.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.RecoveryAndBooster.Recovery);
                Results.WorkingModes.RecoveryAndBooster.Booster.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.RecoveryAndBooster.Booster);
                copyTo.GeneralData.Recovery_Booster.SoundData.PressureDistance = GeneralData.Recovery_Booster.SoundData.PressureDistance;
                copyTo.GeneralData.Recovery_Booster.SoundData.BoxMethod(copyTo.GeneralData.Dimensions);



                Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingAndRecoveryAndBooster.Cooling);
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingAndRecoveryAndBooster.Recovery);
                Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster.CopyToKeepingPumps(ref copyTo.Results.WorkingModes.CoolingAndRecoveryAndBooster.Booster);
                copyTo.GeneralData.Cooling_Recovery_Booster.SoundData.PressureDistance = GeneralData.Cooling_Recovery_Booster.SoundData.PressureDistance;
                copyTo.GeneralData.Cooling_Recovery_Booster.SoundData.BoxMethod(copyTo.GeneralData.Dimensions);
                #endregion
                #endregion
            }
            /// <summary>
            /// Returns true only when every loader, the certification lookup and the Eurovent step
            /// finish without an exception; each string argument is handed to the loader of the
            /// same kind, and the exchanger strings are tagged Cooling, Desuperheater and Heating
            /// in that order.
            /// </summary>
            public bool LoadValues(string performances, string fans, string main_exchanger, string recovery_exchanger, string booster_exchanger, string main_coolingCircuits, string booster_coolingCircuits, string currents, string soundData, string sizeWeights, string mixed)
            {
                SQLiteConnection myConnection = new SQLiteConnection(DB_CHILLER);
                // Read before GeneralData is replaced a few lines below, so the sound pressure
                // distance already set on the capsule is carried into LoadSoundData instead of the
                // new object's default.
                int pressDistance = this.GeneralData.Cooling.SoundData.PressureDistance;
                this.EnergyAnalysis = new AirEnergyAnalysis();
                // Energy data is skipped for unit codes containing "_60HZ_"; this call is outside
                // the try, so an exception from it reaches the caller instead of becoming a
                // calculation message.
                if (!this.UnitCode.Contains("_60HZ_"))
                    this.EnergyData.LoadValues(CommercialCode, this.UnitCode.GetSubType(), this.UnitCode);

                try
                {
                    this.GeneralData = new CapsuleGeneralData();

                    myConnection.Open();

                    // All loaders share the one open connection and write into fields of the
                    // freshly created GeneralData, so an exception in any of them leaves
                    // GeneralData partly filled.
                    Calculator.LoadPerformanceData(this.UnitCode, this.UnitSize, performances, ref this.GeneralData, ref myConnection);
                    Calculator.LoadFanData(this.UnitCode, this.UnitSize, fans, ref this.GeneralData.AirExchanger, ref myConnection);
                    Calculator.LoadWaterExchangerData(this.UnitCode, this.UnitSize, main_exchanger, (int)ExchangerTypes.Cooling, ref this.GeneralData.CoolingExchanger, ref myConnection);
                    Calculator.LoadWaterExchangerData(this.UnitCode, this.UnitSize, recovery_exchanger, (int)ExchangerTypes.Desuperheater, ref this.GeneralData.RecoveryExchanger, ref myConnection);
                    Calculator.LoadWaterExchangerData(this.UnitCode, this.UnitSize, booster_exchanger, (int)ExchangerTypes.Heating, ref this.GeneralData.BoosterExchanger, ref myConnection);
                    Calculator.LoadCoolingCircuitData(this.UnitCode, this.UnitSize, main_coolingCircuits, ref this.GeneralData.CoolingCircuit_mainUnit, ref myConnection);
                    Calculator.LoadCoolingCircuitData(this.UnitCode, this.UnitSize, booster_coolingCircuits, ref this.GeneralData.CoolingCircuit_boosterUnit, ref myConnection);
                    Calculator.LoadElectricData(this.UnitCode, this.UnitSize, currents, ref this.GeneralData.Electrics, ref myConnection);
                    Calculator.LoadDimensionData(this.UnitCode, this.UnitSize, sizeWeights, ref this.GeneralData, ref myConnection);
                    Calculator.LoadWeights(this.UnitCode, this.CommercialCode, ref this.GeneralData, ref myConnection);
                    Calculator.LoadSoundData(this.UnitCode, this.UnitSize, soundData, pressDistance, ref this.GeneralData, ref myConnection);

                    myConnection.Close();

                    // Certifications and the Eurovent step run after the connection is closed; an
                    // exception here still lands in the catch, where the Open check skips a second
                    // Close.
                    this.Certifications = GetUnitCertifications(this.UnitCode);
                    PerformEuroventExceptionData(CommercialCode, this);

                    return true;
                }
                catch (Exception ex)
                {
                    Magellano.Logger.WriteLine($"Capsule LoadValues: {ex.Message}", true);
                    // Messages is replaced rather than appended to, so earlier messages are lost;
                    // the new one is marked not clearable so ClearAndCopyDataButKeepingPumps keeps
                    // it.
                    this.Messages = new List<CalculationMessage>() { new CalculationMessage()
											{
												message = zentaVio.Generic.eCalcMessages.DataLoading, 
												Clearable = false, 
												AdditionalInfo = new string[] { ex.Message } } };
                    if (myConnection.State == ConnectionState.Open)
                        myConnection.Close();
                }

                return false;
            }
        }

		/// <summary>
		/// Data and results of one water-to-water unit, loaded from the chiller database through
		/// LoadValues or from DB_OLDCHILLER through LoadOldValues.
		/// </summary>
		public class sWWchiller
		{
			public string CommercialCode;
			public string UnitCode;
			public string UnitSize;
			public List<CalculationMessage> Messages;
			public double rateItaly;
			public double rateForeign;
			public CalculationRules CalculationRule;
			public string[] Certifications;
			public WaterToWaterResults Results;
			public WaterToWaterGeneralData GeneralData;
			public EnergyData EnergyData;
			public WaterEnergyAnalysis EnergyAnalysis;
			public string Description;

			/// <summary>
			/// Every reference field starts non-null except Certifications, which stays null until
			/// a load succeeds.
			/// </summary>
			public sWWchiller()
			{
				this.CommercialCode = String.Empty;
				this.UnitCode = String.Empty;
				this.UnitSize = String.Empty;
				this.Messages = new List<CalculationMessage>();
				this.rateItaly = 0;
				this.rateForeign = 0;
				this.CalculationRule = CalculationRules.none;
				this.Certifications = null;
				this.Results = new WaterToWaterResults();
				this.GeneralData = new WaterToWaterGeneralData();
				this.EnergyData = new EnergyData();
				this.EnergyAnalysis = new WaterEnergyAnalysis();
				this.Description = String.Empty;
			}

			/// <summary>
			/// Leaves the unit codes, GeneralData, EnergyData, Certifications, CalculationRule and
			/// Description untouched; it empties every message, clearable or not.
			/// </summary>
			public void ClearData()
			{
				this.Messages.Clear();
				this.EnergyAnalysis.Cooling.Clear();
				this.EnergyAnalysis.Heating.Clear();
				this.EnergyAnalysis.Polyvalent_2Pipes.Clear();
				this.Results.Cooling.ClearData();
				this.Results.Heating.ClearData();
				this.Results.JollyData.ClearData();
				this.Results.Recovery.ClearData();
                this.Results.Recovery_CoolData.ClearData();
				this.Results.ElectricHeaterPower = 0;
			}

			/// <summary>
			/// Clears all of the capsule data to save memory, except for the ones needed to be recalculated.
			/// From this function, try to use them only when dealing with the Plants Selector calculations.
			/// </summary>
			public void ClearAndCopyDataButKeepingPumps(ref sWWchiller copyTo)
			{
				// Cooling and heating keep both inner and outer pumps, recovery only its inner
				// pumps, and jolly both; all are taken from copyTo before this object is cleared.
				var coolingInnerPumps = copyTo.Results.Cooling.InnerPumps.DeepCopy(); // inner pumps of cooling mode
				var coolingOuterPumps = copyTo.Results.Cooling.OuterPumps.DeepCopy(); // outer pumps of cooling mode

				var heatingInnerPumps = copyTo.Results.Heating.InnerPumps.DeepCopy(); // inner pumps of heating mode
				var heatingOuterPumps = copyTo.Results.Heating.OuterPumps.DeepCopy(); // outer pumps of heating mode

				var recoveryInnerPumps = copyTo.Results.Recovery.InnerPumps.DeepCopy(); // inner pumps of recovery mode
                var jollyInnerPumps = copyTo.Results.JollyData.InnerPumps.DeepCopy(); // inner pumps of jolly mode
                var jollyOuterPumps = copyTo.Results.JollyData.OuterPumps.DeepCopy(); // outer pumps of jolly mode
                // Taken first too: when the caller passes the cached object itself, ClearData
                // would empty the messages kept below.
                var keptMessages = copyTo.Messages.Where(x => x.Clearable == false).ToList();

                // Only the three energy-analysis lists of copyTo are cleared; its Results and
                // GeneralData are overwritten piece by piece below.
                this.ClearData();
				copyTo.EnergyAnalysis.Cooling.Clear();
				copyTo.EnergyAnalysis.Heating.Clear();
				copyTo.EnergyAnalysis.Polyvalent_2Pipes.Clear();
				copyTo.Description = this.Description;
                copyTo.Messages = keptMessages;
                copyTo.CalculationRule = this.CalculationRule;

                #region Plant types & optional hydraulic pumps
                this.Results.Cooling.InnerPumps = coolingInnerPumps.DeepCopy();
                this.Results.Cooling.OuterPumps = coolingOuterPumps.DeepCopy();

                this.Results.Heating.InnerPumps = heatingInnerPumps.DeepCopy();
                this.Results.Heating.OuterPumps = heatingOuterPumps.DeepCopy();

                this.Results.Recovery.InnerPumps = recoveryInnerPumps.DeepCopy();
                // Recovery_CoolData receives the cooling inner pumps, not recovery pumps, so its
                // inner pumps always match the cooling mode.
                this.Results.Recovery_CoolData.InnerPumps = coolingInnerPumps.DeepCopy();
                this.Results.JollyData.InnerPumps = jollyInnerPumps.DeepCopy();
                this.Results.JollyData.OuterPumps = jollyOuterPumps.DeepCopy();
				#endregion

				#region Results data
				// Heater power and both plant pressure drops with their tolerances are assigned
				// directly on Results because they sit outside the per-mode result objects.
				copyTo.Results.ElectricHeaterPower = this.Results.ElectricHeaterPower;

				copyTo.Results.OuterPlantPressureDrops = this.Results.OuterPlantPressureDrops;
				copyTo.Results.InnerPlantPressureDrops = this.Results.InnerPlantPressureDrops;
                copyTo.Results.OuterPlantPressureDrops_Tolerance = this.Results.OuterPlantPressureDrops_Tolerance;
                copyTo.Results.InnerPlantPressureDrops_Tolerance = this.Results.InnerPlantPressureDrops_Tolerance;

                #region Standard data
                // Captured once so the lambdas below compute every sound entry against copyTo's
                // dimensions.
                var unitDimensions = copyTo.GeneralData.Dimensions;

                this.Results.Cooling.CopyToKeepingPumps(ref copyTo.Results.Cooling);
				// Unlike LoadOldValues, which updates only the nominal sound entry, every sound
				// entry of cooling and heating receives the copied distance and is recomputed with
				// BoxMethod.
				copyTo.Results.SoundPressureDistance = this.Results.SoundPressureDistance;
				copyTo.GeneralData.Cooling.SoundData.ForEach(s => { s.PressureDistance = this.Results.SoundPressureDistance; s.BoxMethod(unitDimensions); });

				this.Results.Heating.CopyToKeepingPumps(ref copyTo.Results.Heating);
				copyTo.GeneralData.Heating.SoundData.ForEach(s => { s.PressureDistance = this.Results.SoundPressureDistance; s.BoxMethod(unitDimensions); });

				// Jolly and both recovery result sets have no sound data of their own here, so
				// they are copied without a sound recalculation.
				this.Results.JollyData.CopyToKeepingPumps(ref copyTo.Results.JollyData);
				this.Results.Recovery.CopyToKeepingPumps(ref copyTo.Results.Recovery);
                this.Results.Recovery_CoolData.CopyToKeepingPumps(ref copyTo.Results.Recovery_CoolData);
                #endregion
                #endregion
            }

			/// <summary>
			/// Loads one water-to-water unit from the chiller database; swap_exchangers exchanges
			/// the Cooling and Heating types given to the outer and inner exchangers, and
			/// recoveries may be empty when the unit has no recovery exchanger.
			/// </summary>
			public bool LoadValues(string performances, string outer_exchangers, string inner_exchangers, string recoveries, string recoveryCode, string coolingCircuits, string currents, string soundData, string sizeWeights, string securityArea, bool swap_exchangers = false)
			{
				SQLiteConnection myConnection = new SQLiteConnection(DB_CHILLER);
                this.EnergyAnalysis = new WaterEnergyAnalysis();
                // As in the capsule loader, 60 Hz codes skip energy data and this call is outside
                // the try.
                if (!this.UnitCode.Contains("_60HZ_"))
                    this.EnergyData.LoadValues(CommercialCode, this.UnitCode.GetSubType(), this.UnitCode);

                try
				{
					this.GeneralData = new WaterToWaterGeneralData();

					myConnection.Open();

					Calculator.LoadPerformanceData(this.UnitCode, this.UnitSize, performances, recoveryCode, ref this.GeneralData, ref myConnection);
					// For codes ending in "_CL" once the twin suffix is removed, the outer
					// exchanger is not loaded and keeps the defaults of the new GeneralData;
					// cooling line data goes into CoolingCircuit instead.
					if (Aldenex.Configurator.ConfigHelpers.RemoveTwinSuffix(this.UnitCode).EndsWith("_CL"))
						Calculator.LoadCoolingLineData(this.UnitCode, this.UnitSize, coolingCircuits, ref this.GeneralData.CoolingCircuit, ref myConnection);
					else
						Calculator.LoadWaterExchangerData(this.UnitCode, this.UnitSize, outer_exchangers, ((swap_exchangers == true) ? (int)ExchangerTypes.Cooling : (int)ExchangerTypes.Heating), ref this.GeneralData.OuterExchanger, ref myConnection);

					// With the default swap_exchangers false, the outer exchanger is read as
					// Heating and the inner one as Cooling; true turns both around.
					Calculator.LoadWaterExchangerData(this.UnitCode, this.UnitSize, inner_exchangers, ((swap_exchangers == true) ? (int)ExchangerTypes.Heating : (int)ExchangerTypes.Cooling), ref this.GeneralData.InnerExchanger, ref myConnection);
					if (!String.IsNullOrEmpty(recoveries))
						Calculator.LoadWaterExchangerData(this.UnitCode, this.UnitSize, recoveries, (int)ExchangerTypes.Heating, ref this.GeneralData.RecoveryExchanger, ref myConnection);
					// Runs for every unit with the same coolingCircuits string, so for "_CL" units
					// CoolingCircuit is written first by the cooling line loader and then by this
					// one.
					Calculator.LoadCoolingCircuitData(this.UnitCode, this.UnitSize, coolingCircuits, ref this.GeneralData.CoolingCircuit, ref myConnection);
					Calculator.LoadElectricData(this.UnitCode, this.UnitSize, currents, ref this.GeneralData.Electrics, ref myConnection);
					Calculator.LoadDimensionData(this.UnitCode, this.UnitSize, sizeWeights, ref this.GeneralData, ref myConnection);
					Calculator.LoadWeights(this.UnitCode, recoveryCode, this.CommercialCode, ref this.GeneralData, ref myConnection);
					// The distance comes from Results, which this method does not replace, so a
					// distance set before loading is kept.
					Calculator.LoadSoundData(this.UnitCode, this.UnitSize, soundData, this.Results.SoundPressureDistance, ref this.GeneralData, ref myConnection);
					// Security area data is looked up with the sizeWeights string, the same one
					// used for dimensions.
					Calculator.LoadSecurityData(this.UnitCode, this.UnitSize, sizeWeights, ref this.GeneralData.SecurityArea, ref myConnection);

					myConnection.Close();

					this.Certifications = GetUnitCertifications(this.UnitCode);
					PerformEuroventExceptionData(CommercialCode, this);

					return true;
				}
				catch (Exception ex)
				{
					// Same failure path as the capsule loader: the message list is replaced by one
					// non-clearable DataLoading entry with the exception text.
					Magellano.Logger.WriteLine($"WW LoadValues: {ex.Message}", true);
					this.Messages = new List<CalculationMessage>() { new CalculationMessage()
											{
												message = zentaVio.Generic.eCalcMessages.DataLoading,
												Clearable = false,
												AdditionalInfo = new string[] { ex.Message } } };
					if (myConnection.State == ConnectionState.Open)
						myConnection.Close();
				}

				return false;
			}



			/// <summary>
			/// Fills GeneralData from a single row of the "Data" table in DB_OLDCHILLER and derives
			/// exchanger K coefficients from it; any exception is swallowed and gives false, with
			/// no message added.
			/// </summary>
			public bool LoadOldValues(string unitCode, string unitVersion, string recuperatorCode, double[] DTset = null, double[] Twm = null)
			{
				SQLiteConnection myConnection = new SQLiteConnection(DB_OLDCHILLER);

				// Index use below: 0 outer exchanger cooling, 1 inner cooling, 2 outer heating, 3
				// inner heating and recovery, with Twm[4] also for recovery; DTset[4] is never
				// read. A caller passing shorter arrays triggers an index exception, which ends in
				// a false return.
				DTset ??= new double[] { 5, 5, 5, 5, 5 };
				Twm ??= new double[] { 32.5, 9.5, 7.5, 42.5, 42.5 };
				// Uses the unitCode argument, not this.UnitCode, runs even for 60 Hz codes, and
				// sits outside the try, so its exceptions reach the caller.
				this.EnergyData.LoadValues(CommercialCode, this.UnitCode.GetSubType(), unitCode);

				try
				{
					myConnection.Open();

					// The row is looked up by unitCode, UnitSize and unitVersion; the result of
					// Read is not checked before values are taken from the reader.
					SQLiteDataReader myReader = zentaVio.Generic.FindUnit(ref myConnection, "Data", unitCode, this.UnitSize, unitVersion, String.Empty, String.Empty);
					myReader.Read();

					#region Loading capsule datas
					// GeneralData is replaced after the reader is positioned, so none of the
					// previous general data survives a call.
					this.GeneralData = new WaterToWaterGeneralData();
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Cooling.Capacity, "RefPFrig");
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Cooling.Power, "RefPAss");
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Cooling.Current, "RefCurr", -1);
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Cooling.ESEER, "RefEseer", -1);

					double DP;
					zentaVio.Generic.ReadUnitValue(ref myReader, out DP, "RefDPnomCn", -1);
					// The outer exchanger load in cooling adds the truncated 95% of power to
					// capacity: capacity 100 and power 25 give 23.75, cast to 23, for a load of
					// 123.
					this.GeneralData.OuterExchanger.Kcoefficient = Calculator.CalcKcoeff((this.GeneralData.Cooling.Capacity + (int)(this.GeneralData.Cooling.Power * 0.95)), DTset[0], Twm[0], DP);
					zentaVio.Generic.ReadUnitValue(ref myReader, out DP, "RefDPnomEv", -1);
					// The inner exchanger uses the plain cooling capacity with DTset[1] and
					// Twm[1].
					this.GeneralData.InnerExchanger.Kcoefficient = Calculator.CalcKcoeff(this.GeneralData.Cooling.Capacity, DTset[1], Twm[1], DP);

					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Heating.Capacity, "RisPTerm");
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Heating.Power, "RisPAss");
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Heating.Current, "RisCurr", -1);

					zentaVio.Generic.ReadUnitValue(ref myReader, out DP, "RisDPnomEv", -1);
					// In heating the truncated term is subtracted instead: capacity 120 and power
					// 30 give 28.5, cast to 28, for a load of 92 on the outer exchanger.
					this.GeneralData.OuterExchanger.Kcoefficient2 = Calculator.CalcKcoeff((this.GeneralData.Heating.Capacity - (int)(this.GeneralData.Heating.Power * 0.95)), DTset[2], Twm[2], DP);
					zentaVio.Generic.ReadUnitValue(ref myReader, out DP, "RisDPnomCn", -1);
					this.GeneralData.InnerExchanger.Kcoefficient2 = Calculator.CalcKcoeff(this.GeneralData.Heating.Capacity, DTset[3], Twm[3], DP);

					// A stored flow limit of zero becomes NaN; any comparison with NaN is false,
					// so later checks must use double.IsNaN rather than a range test.
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.InnerExchanger.MinimumFlow, "QminEv", -1);
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.InnerExchanger.MaximumFlow, "QmaxEv", -1);
					if (this.GeneralData.InnerExchanger.MinimumFlow == 0)
						this.GeneralData.InnerExchanger.MinimumFlow = Double.NaN;
					if (this.GeneralData.InnerExchanger.MaximumFlow == 0)
						this.GeneralData.InnerExchanger.MaximumFlow = Double.NaN;

					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.OuterExchanger.MinimumFlow, "QminCn", -1);
					zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.OuterExchanger.MaximumFlow, "QmaxCn", -1);
					if (this.GeneralData.OuterExchanger.MinimumFlow == 0)
						this.GeneralData.OuterExchanger.MinimumFlow = Double.NaN;

					if (this.GeneralData.OuterExchanger.MaximumFlow == 0)
						this.GeneralData.OuterExchanger.MaximumFlow = Double.NaN;


					// The code match is exact and case-sensitive; any code other than "T" or "D"
					// leaves the recovery data and recovery exchanger at their defaults.
					if (recuperatorCode == "T") // partial heat recovery
					{
						zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Recovery.Capacity, "RecTotPTerm");
						zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Recovery.Power, "RecTotPAss");
						zentaVio.Generic.ReadUnitValue(ref myReader, out DP, "RecTotDPnom", -1);
						// Recovery shares DTset[3] with the inner heating exchanger but takes its
						// water temperature from Twm[4].
						this.GeneralData.RecoveryExchanger.Kcoefficient = Calculator.CalcKcoeff(this.GeneralData.Recovery.Capacity, DTset[3], Twm[4], DP);
						zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.RecoveryExchanger.MinimumFlow, "RecTotQmin", -1);
						zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.RecoveryExchanger.MaximumFlow, "RecTotQmax", -1);
						if (this.GeneralData.RecoveryExchanger.MinimumFlow == 0)
							this.GeneralData.RecoveryExchanger.MinimumFlow = Double.NaN;
						if (this.GeneralData.RecoveryExchanger.MaximumFlow == 0)
							this.GeneralData.RecoveryExchanger.MaximumFlow = Double.NaN;
					}
					if (recuperatorCode == "D") // total heat recovery
					{
						// This branch reads no recovery power, so Recovery.Power keeps its
						// default.
						zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.Recovery.Capacity, "RecDesPTerm");
						zentaVio.Generic.ReadUnitValue(ref myReader, out DP, "RecDesDPnom", -1);
						this.GeneralData.RecoveryExchanger.Kcoefficient = Calculator.CalcKcoeff(this.GeneralData.Recovery.Capacity, DTset[3], Twm[4], DP);
						zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.RecoveryExchanger.MinimumFlow, "RecDesQmin", -1);
						zentaVio.Generic.ReadUnitValue(ref myReader, out this.GeneralData.RecoveryExchanger.MaximumFlow, "RecDesQmax", -1);
						if (this.GeneralData.RecoveryExchanger.MinimumFlow == 0)
							this.GeneralData.RecoveryExchanger.MinimumFlow = Double.NaN;
						if (this.GeneralData.RecoveryExchanger.MaximumFlow == 0)
							this.GeneralData.RecoveryExchanger.MaximumFlow = Double.NaN;
					}
					#endregion
					myReader.Close();

					// Runs after the reader is closed and after every value has been read, with
					// both the current and the looked-up unit codes.
					zentaVio.Generic.SynthBox.ConvertGeneralData(this.UnitCode, unitCode, this.CommercialCode, this.GeneralData);

					// Set after ConvertGeneralData, so this value is the one that remains in
					// CoolingCircuit.
					this.GeneralData.CoolingCircuit.ThermalDispersion = 0.95;
					// Only the nominal sound entry gets the distance from Results and a new
					// BoxMethod pass, and only when the list is not empty.
					if (this.GeneralData.Cooling.SoundData.Count() > 0)
					{
						this.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Nominal).PressureDistance = this.Results.SoundPressureDistance;
						this.GeneralData.Cooling.SoundData.Get(SoundData.SoundTypes.Nominal).BoxMethod(this.GeneralData.Dimensions);
					}
					if (this.GeneralData.Heating.SoundData.Count() > 0)
					{
						this.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Nominal).PressureDistance = this.Results.SoundPressureDistance;
						this.GeneralData.Heating.SoundData.Get(SoundData.SoundTypes.Nominal).BoxMethod(this.GeneralData.Dimensions);
					}

					// The connection is closed here and again in finally; the second Close also
					// covers the path where an exception skipped this line.
					myConnection.Close();

					this.Certifications = GetUnitCertifications(this.UnitCode);
					PerformEuroventExceptionData(this.CommercialCode, this);

					return true;
				}
				catch
				{
					// The exception is discarded: no log line and no calculation message record
					// why the load failed.
					return false;
				}
				finally
				{
					myConnection.Close();
				}
			}
		}

		public class sWaterStation
		{
			public string UnitCode;
			public bool ToDo;
			public bool Status;
			public WaterStationResults Results;

			public sWaterStation()
			{
				this.UnitCode = String.Empty;
				this.ToDo = false;
				this.Status = false;
				this.Results = new WaterStationResults();
			}

			public void ClearData()
			{
				this.Status = false;
				this.Results.Cooling.ClearData();
				this.Results.FreeCooling.ClearData();
			}
		}



		public partial class UnitInfos
		{
			/// <summary>
			/// Family and Type have no initializer, so they start at their enum's zero value; every
			/// flag below starts false and NotAllowedOperatingMode starts at None.
			/// </summary>
			public Families Family;
			public Types Type;
			public NotAllowedOperatingModes NotAllowedOperatingMode = NotAllowedOperatingModes.None;
            public bool IsGasReversible = false;
            public bool IsDucted = false;
			public bool HasAirStaticPressure = false;
            public bool DisableEN14511 = false;
            public bool LockAirGlycol = false;
		}
	}
}

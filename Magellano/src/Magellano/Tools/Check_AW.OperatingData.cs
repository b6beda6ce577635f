/*
 * Validates the part-load rows and moves the operating conditions entered on the air-to-water
 * check panel into a unit data set. ValidatePartLoadOperatingLimits builds an envelope query from
 * the main temperatures of one mode, asks uCalc for the envelopes and flags each part-load row
 * that falls outside them. SetOperatingData reads the cooling, free-cooling, heating and recovery
 * sections into fresh result objects on unitDS and pushes glycol, fouling, height, flow or step
 * values into the part-load grids before reading their rows. isLockedAirGlycol compares the
 * entered air temperature with the unit's locked minimum.
 */
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using static Aldenex.ChillerSelector.partLoad;
using zentaVio;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OperatingMode = Aldenex.ChillerSelector.Calculator.OperatingMode;

// Clase per verifica i prodotti air water
namespace Magellano.Tools
{
	
	public partial class Check_AW : BackPanel
	{
		#region METHODS

		/// <summary>Check if user data is allowed to override locked minimum inlet air temperature on AHRI 550/590</summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		private bool isLockedAirGlycol(OperatingMode mode)
		{
			// no calculators available
			if (this.uCalc == null)
				return false;
			// no lock present
			if (!this.uCalc.UnitInfo.LockAirGlycol)
				return false;
			// locked in cooling mode?
			if (mode == OperatingMode.Cooling && (!double.IsNaN(this.uCalc.UnitInfo.MinimumLockCoolingAir) && this.Cooling.AirTemperature.InputValue < this.uCalc.UnitInfo.MinimumLockCoolingAir))
				return true;
			// locked in heating mode?
			if (mode == OperatingMode.Heating && (!double.IsNaN(this.uCalc.UnitInfo.MinimumLockHeatingAir) && this.Heating.AirTemperature.InputValue < this.uCalc.UnitInfo.MinimumLockHeatingAir))
				return true;
			// no lock found
			return false;
		}

		/// <summary>Check operating limits for part-load row</summary>
		/// <param name="mode">Calculation mode (cooling, heating, ...)</param>
		/// <returns></returns>
		private bool ValidatePartLoadOperatingLimits(eCalcWhere mode)
		{
			// Holds the envelope query values: air, leaving water and entering water for cooling
			// and heating, or only leaving and entering water for recovery, with NaN when entering
			// water is hidden.
			double[] inputs;
			// Starts false, so a mode other than cooling, heating or recovery returns false
			// without any check.
			bool overLimits = false;

			// Taken from whichever part-load grid is visible, the standard one first and the AHRI
			// one second; null means neither is shown.
			List<AirToWaterGridRow> partToCheck = null;
			// Fetched once per call and reused for every row of the chosen grid.
			List<Calculator.Envelope> operatingLimits = null;

			// The three branches follow the same steps and differ only in section, envelope inputs
			// and the order of arguments passed to CheckEnvelope.
			if (mode == eCalcWhere.cooling)
			{
				if (this.Cooling.PartloadBox.Visible)
					partToCheck = this.Cooling.PartloadBox.DataRaw;
				else if (this.Cooling.PartloadBox4AHRI.Visible)
					partToCheck = this.Cooling.PartloadBox4AHRI.DataRaw;

				// No visible part-load grid counts as a failed check, not as a pass.
				if (partToCheck == null)
					return false;

				// The Value reads throw if a required temperature field is empty, so the fields
				// must hold numbers before this runs.
				inputs = new double[] { this.Cooling.AirTemperature.InputValue.Value, this.Cooling.WaterOutTemperature.InputValue.Value, this.Cooling.WaterInTemperature.Visible ? this.Cooling.WaterInTemperature.InputValue.Value : double.NaN };
				// From here true means every row is inside the envelopes; any row outside sets it
				// back to false, and the loop still runs through all rows.
				overLimits = true;
				// Envelopes depend on the unit's commercial code, the mode and the main design
				// temperatures gathered above.
				operatingLimits = this.uCalc.GetEnvelopes(this.config.CommercialCode, mode, inputs);
				// Row 0 is never checked; only rows from index 1 onward are tested and marked.
				for (int row = 1; row < partToCheck.Count; row++)
				{
					// reset operating limits alert
					this.Cooling.PartloadBox.RaiseError(row, 3, string.Empty);
					// The empty string clears the marks on columns 3 and 4 before the row is
					// tested, so a row back inside the limits loses its old mark.
					this.Cooling.PartloadBox.RaiseError(row, 4, string.Empty);
					// check hot and cool sides
					if (Calculator.CheckEnvelope((float)partToCheck[row].WaterOut, (float)partToCheck[row].AirTemperature, operatingLimits) == -1)
					{
						// CheckEnvelope returning -1 marks a point outside the envelopes; cooling
						// passes leaving water first and air temperature second.
						overLimits = false;
						// check if part-load UI is displayed
						if (this.Cooling.PartloadBox.Visible)
						{
							// raise operating limits alert
							this.Cooling.PartloadBox.RaiseError(row, 3, null);
							// Null raises the mark on both columns; the marks are set only when
							// the standard grid is visible, though the result still turns false
							// with the AHRI grid.
							this.Cooling.PartloadBox.RaiseError(row, 4, null);
						}
					}
				}
			}
			else if (mode == eCalcWhere.heating)
			{
				// Heating follows the cooling steps with its own section's grids and temperatures.
				if (this.Heating.PartloadBox.Visible)
					partToCheck = this.Heating.PartloadBox.DataRaw;
				else if (this.Heating.PartloadBox4AHRI.Visible)
					partToCheck = this.Heating.PartloadBox4AHRI.DataRaw;

				if (partToCheck == null)
					return false;

				// Same layout as the cooling query: air, leaving water, then entering water or
				// NaN.
				inputs = new double[] { this.Heating.AirTemperature.InputValue.Value, this.Heating.WaterOutTemperature.InputValue.Value, this.Heating.WaterInTemperature.Visible ? this.Heating.WaterInTemperature.InputValue.Value : double.NaN };
				overLimits = true;
				operatingLimits = this.uCalc.GetEnvelopes(this.config.CommercialCode, mode, inputs);
				for (int row = 1; row < partToCheck.Count; row++)
				{
					// reset operating limits alert
					this.Heating.PartloadBox.RaiseError(row, 3, string.Empty);
					// Both columns are cleared first so stale heating marks do not survive a valid
					// row.
					this.Heating.PartloadBox.RaiseError(row, 4, string.Empty);
					// check hot and cool sides
					if (Calculator.CheckEnvelope((float)partToCheck[row].AirTemperature, (float)partToCheck[row].WaterOut, operatingLimits) == -1)
					{
						// For heating, air temperature is passed first and leaving water second,
						// the reverse of the cooling call.
						overLimits = false;
						// check if part-load UI is displayed
						if (this.Heating.PartloadBox.Visible)
						{
							// raise operating limits alert
							this.Heating.PartloadBox.RaiseError(row, 3, null);
							// As in cooling, marks appear only on the standard grid.
							this.Heating.PartloadBox.RaiseError(row, 4, null);
						}
					}
				}
			}
			else if (mode == eCalcWhere.recovery)
			{
				// Recovery rows come from the recovery section's grids.
				if (this.Recovery.PartloadBox.Visible)
					partToCheck = this.Recovery.PartloadBox.DataRaw;
				else if (this.Recovery.PartloadBox4AHRI.Visible)
					partToCheck = this.Recovery.PartloadBox4AHRI.DataRaw;

				if (partToCheck == null)
					return false;

				// The recovery query has no air temperature: only leaving water and entering water
				// or NaN.
				inputs = new double[] { this.Recovery.WaterOutTemperature.InputValue.Value, this.Recovery.WaterInTemperature.Visible ? this.Recovery.WaterInTemperature.InputValue.Value : double.NaN };
				overLimits = true;
				// Recovery envelopes are requested with the heating mode, not with recovery.
				operatingLimits = this.uCalc.GetEnvelopes(this.config.CommercialCode, eCalcWhere.heating, inputs);

				for (int row = 1; row < partToCheck.Count; row++)
				{
					// reset operating limits alert
					this.Recovery.PartloadBox.RaiseError(row, 3, string.Empty);
					// Clears the recovery marks before the test.
					this.Recovery.PartloadBox.RaiseError(row, 4, string.Empty);
					// check hot and cool sides
					if (Calculator.CheckEnvelope((float)partToCheck[row].AirTemperature, (float)partToCheck[row].WaterOut, operatingLimits) == -1)
					{
						// Argument order matches the heating branch: air temperature, then leaving
						// water.
						overLimits = false;
						// check if part-load UI is displayed
						if (this.Recovery.PartloadBox.Visible)
						{
							// raise operating limits alert
							this.Recovery.PartloadBox.RaiseError(row, 3, null);
							// Marks are raised on the standard recovery grid only.
							this.Recovery.PartloadBox.RaiseError(row, 4, null);
						}
					}
				}
			}

			// True only when a grid was found and every row from index 1 passed.
			return overLimits;
		}

        /// <summary>Impostazione dei dati operativi</summary>
        /// <param name="unitDS">Unita di cui impostare i dati speciali</param>
        private void SetOperatingData(sAWchiller unitDS)
		{
			// One glycol object is shared by all sections; its percentage is overwritten in each
			// section just before that section's flow coefficient is computed, so this order must
			// be kept.
			glycolData glycolInfo = new glycolData();

			// Copies the description text as typed.
			unitDS.Description = this.Description_Text.Text;

			//Tipo glicole
			glycolData.GlycolType glycolType = (this.Glycol.SelectedIndex == 1) ? glycolData.GlycolType.Propylene : glycolData.GlycolType.Ethylene;
			// Index 1 selects propylene; any other index, including -1 with nothing selected,
			// gives ethylene.
			glycolInfo.Glycol = glycolType;

			// An EN14511-1 calculation?
			if (this.BottomButtonState(BackPanel.BottomButtons.EN14511))
				unitDS.CalculationRule = MySession.Current.whichEN14511;
			else
				unitDS.CalculationRule = Calculator.CalculationRules.EN14511_2018;

			//Metodo Scatola
			if (this.mSystem_converter.IsMetricLength())
				unitDS.Results.SoundPressureDistance = (int)this.BoxMethod.InputValue;
			else
				unitDS.Results.SoundPressureDistance = (int)zentaVio.Generic.ConvertTo(this.BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter).Value;

            //prevalenza richiesta 
            if (this.RequiredPressure.Visible)
            {
                // A hidden pressure field stores 0.0 instead of leaving the previous request.
                unitDS.Results.FanRequestedAvailablePressure = this.RequiredPressure.InputValue.Value;
            }
            else
                unitDS.Results.FanRequestedAvailablePressure = 0.0;

            // optional gas
            if (this.optionalGasChoose.Visible)
            {
                // index order in cbo_TypeGas fix criteria
                this.uCalc.hasOptionalXP10 = this.optionalGasChoose.SelectedIndex == 1;
            }
            else
                this.uCalc.hasOptionalXP10 = false;

            #region Cooling
            // Each section gets a new result object, so values from an earlier call cannot leak
            // into this one.
            unitDS.Results.Cooling = new Calculator.AirToWaterResults.Data();
			// Cooling runs when either the cooling or the evaporator-less section is shown; both
			// sides of the bitwise OR are evaluated.
			unitDS.Results.Cooling.ToDo = this.Cooling.Visible | this.EvaporatorLess.Visible;

			if (this.Cooling.Visible)
			{
				// Temperatures are rounded to five decimals so the derived step below is built
				// from the stored values.
				unitDS.Results.Cooling.AirExchanger.DryTemperature = Math.Round(this.Cooling.AirTemperature.InputValue.Value, 5);
				unitDS.Results.Cooling.WaterExchanger.InletTemperature = Math.Round(this.Cooling.WaterInTemperature.InputValue.Value, 5);
				unitDS.Results.Cooling.WaterExchanger.OutletTemperature = Math.Round(this.Cooling.WaterOutTemperature.InputValue.Value, 5);
				// Cooling step is inlet minus outlet; for example 12 in and 7 out gives 5.
				unitDS.Results.Cooling.WaterExchanger.ThermalStep = Math.Round(unitDS.Results.Cooling.WaterExchanger.InletTemperature - unitDS.Results.Cooling.WaterExchanger.OutletTemperature, 5);
				unitDS.Results.Cooling.WaterExchanger.GlycolType = glycolType;
				unitDS.Results.Cooling.WaterExchanger.Glycol = (int)this.Cooling.Glycol.InputValue;
				glycolInfo.GlycolPercentage = unitDS.Results.Cooling.WaterExchanger.Glycol;
                // Fouling is copied as entered, with no rounding.
                unitDS.Results.Cooling.WaterExchanger.Fouling = this.Cooling.Fouling.InputValue.Value;

                // Height above sea level and the low air temperature are set only here, so with
                // cooling hidden they keep whatever unitDS already held.
                if (this.mSystem_converter.IsMetricLength())
					unitDS.Results.HeightASL = this.Cooling.HeightASL.InputValue.Value;
				else
					unitDS.Results.HeightASL = zentaVio.Generic.ConvertTo(this.Cooling.HeightASL.InputValue.Value, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot).FullValue;
                
				// min air temperature
                unitDS.Results.LowAirTemperature = this.Cooling.LowAirTemperature.InputValue.Value;

                // Index 1 means calculation by flow; every other index means by thermal step.
                if (this.Cooling.CalculationMethod.SelectedIndex == 1) // Flow
				{
					unitDS.Results.Cooling.WaterExchanger.CalcMethod = Calculator.WaterExchangerResultsData.CalcWith.Flow;
					unitDS.Results.Cooling.WaterExchanger.Flow = (int)this.Cooling.WaterFlow.InputValue.Value;
					if (glycolInfo.GlycolPercentage > 0)
					{
						// Flow is divided by the glycol flow coefficient at the leaving
						// temperature and truncated; for example 1000 with a coefficient of 1.05
						// gives 952.38, stored as 952.
						unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = (int)(unitDS.Results.Cooling.WaterExchanger.Flow / glycolInfo.GetFlowCoefficient(unitDS.Results.Cooling.WaterExchanger.OutletTemperature, true));
					}
					else
					{
						// Without glycol, flow and glycol-free flow are the same number.
						unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = unitDS.Results.Cooling.WaterExchanger.Flow;
					}
				}
				else // Step
				{
					unitDS.Results.Cooling.WaterExchanger.CalcMethod = Calculator.WaterExchangerResultsData.CalcWith.Step;
					unitDS.Results.Cooling.WaterExchanger.Flow = 0;
					// Step mode zeroes both flows so the calculator works from the thermal step
					// only.
					unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol = 0;
				}

				if (this.Cooling.OutCapacity.Visible)
				{
					// A requested capacity is stored with zero tolerance; with the field hidden
					// both values stay at their new-object defaults.
					unitDS.Results.Cooling.Capacity_Asked = (int)this.Cooling.OutCapacity.InputValue.Value;
					unitDS.Results.Cooling.Capacity_Asked_Tolerance = 0;
				}

				// part-load data
				unitDS.Results.Cooling.PartLoadData.Clear();
				// PartLoadData is cleared above, so an unchecked toggle leaves it empty rather
				// than stale.
				if (this.Cooling.PartloadToggle.Checked)
				{
					if (this.isAHRI)
					{
						// Glycol, height and fouling are pushed into the grid before DataRow is
						// read, so the rows reflect the current design inputs.
						this.Cooling.PartloadBox4AHRI.GlycolType = glycolType;
						this.Cooling.PartloadBox4AHRI.GlycolValue = unitDS.Results.Cooling.WaterExchanger.Glycol;
						this.Cooling.PartloadBox4AHRI.HeightASL = unitDS.Results.HeightASL;
                        this.Cooling.PartloadBox4AHRI.Fouling = unitDS.Results.Cooling.WaterExchanger.Fouling;

                        unitDS.Results.Cooling.PartLoadData = this.Cooling.PartloadBox4AHRI.DataRow;
                        // Index 0 must exist or this throws; the first AHRI row takes the panel's
                        // fouling_value in place of the section fouling.
                        unitDS.Results.Cooling.PartLoadData[0].Fouling = this.fouling_value;
                    }
					else
					{
						this.Cooling.PartloadBox.GlycolType = glycolType;
						this.Cooling.PartloadBox.GlycolValue = unitDS.Results.Cooling.WaterExchanger.Glycol;
						this.Cooling.PartloadBox.HeightASL = unitDS.Results.HeightASL;
                        this.Cooling.PartloadBox.Fouling = unitDS.Results.Cooling.WaterExchanger.Fouling;

                        // Only the value matching the calculation method, glycol-free flow or
                        // step, is handed to the grid.
                        if (this.Cooling.CalculationMethod.SelectedIndex == 1) // Flow
							this.Cooling.PartloadBox.WaterFlow = unitDS.Results.Cooling.WaterExchanger.Flow_no_glycol;
						else // Step
							this.Cooling.PartloadBox.ThermalStep = unitDS.Results.Cooling.WaterExchanger.ThermalStep;
						// The list comes straight from the grid, replacing the one cleared above.
						unitDS.Results.Cooling.PartLoadData = this.Cooling.PartloadBox.DataRow;
					}
				}
			}

			// Runs after the cooling block, so when both sections are visible its air temperature
			// replaces the one set there.
			if (this.EvaporatorLess.Visible)
			{
				unitDS.Results.Cooling.AirExchanger.DryTemperature = Math.Round(this.EvaporatorLess.AirTemperature.InputValue.Value, 5);
				// The condensing temperature field is stored as the air exchanger's evaporating
				// temperature.
				unitDS.Results.Cooling.AirExchanger.EvaporatingTemperature = Math.Round(this.EvaporatorLess.CondensingTemperature.InputValue.Value, 5);
			}
			#endregion

			#region FreeCooling
			// Free cooling stores only the dry-bulb air temperature.
			unitDS.Results.FreeCooling = new Calculator.AirToWaterResults.Data();
			unitDS.Results.FreeCooling.ToDo = this.FreeCooling.Visible;
			if (unitDS.Results.FreeCooling.ToDo)
			{
				unitDS.Results.FreeCooling.AirExchanger.DryTemperature = Math.Round(this.FreeCooling.AirTemperature.InputValue.Value, 5);
			}
			#endregion

			#region Heating
			// Heating mirrors cooling, with wet-bulb air added and no height, low-air or capacity
			// fields.
			unitDS.Results.Heating = new Calculator.AirToWaterResults.Data();
			unitDS.Results.Heating.ToDo = this.Heating.Visible;
			if (unitDS.Results.Heating.ToDo)
			{
				unitDS.Results.Heating.AirExchanger.DryTemperature = Math.Round(this.Heating.AirTemperature.InputValue.Value, 5);
				unitDS.Results.Heating.AirExchanger.WetTemperature = Math.Round(this.Heating.AirTemperatureWB.InputValue.Value, 5);
				unitDS.Results.Heating.WaterExchanger.InletTemperature = Math.Round(this.Heating.WaterInTemperature.InputValue.Value, 5);
				unitDS.Results.Heating.WaterExchanger.OutletTemperature = Math.Round(this.Heating.WaterOutTemperature.InputValue.Value, 5);
				// Heating step is outlet minus inlet; for example 45 out and 40 in gives 5.
				unitDS.Results.Heating.WaterExchanger.ThermalStep = Math.Round(unitDS.Results.Heating.WaterExchanger.OutletTemperature - unitDS.Results.Heating.WaterExchanger.InletTemperature, 5);
				unitDS.Results.Heating.WaterExchanger.GlycolType = glycolType;
				unitDS.Results.Heating.WaterExchanger.Glycol = (int)this.Heating.Glycol.InputValue;
				// Overwrites the percentage left by cooling before the heating flow coefficient is
				// used.
				glycolInfo.GlycolPercentage = unitDS.Results.Heating.WaterExchanger.Glycol;
                unitDS.Results.Heating.WaterExchanger.Fouling = this.Heating.Fouling.InputValue.Value;

                // Index 1 is flow, index 2 the integrated hydronic kit, any other index step.
                if (this.Heating.CalculationMethod.SelectedIndex == 1) // Flow
				{
					unitDS.Results.Heating.WaterExchanger.CalcMethod = Calculator.WaterExchangerResultsData.CalcWith.Flow;
					unitDS.Results.Heating.WaterExchanger.Flow = (int)this.Heating.WaterFlow.InputValue.Value;
					if (glycolInfo.GlycolPercentage > 0)
					{
						// Same conversion as cooling, using the heating leaving temperature.
						unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = (int)(unitDS.Results.Heating.WaterExchanger.Flow / glycolInfo.GetFlowCoefficient(unitDS.Results.Heating.WaterExchanger.OutletTemperature, true));
					}
					else
					{
						unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = unitDS.Results.Heating.WaterExchanger.Flow;
					}
				}
				else if (this.Heating.CalculationMethod.SelectedIndex == 2) // Integrated Hydronic Kit
				{
					// Hydronic mode leaves both flows at the new object's defaults.
					unitDS.Results.Heating.WaterExchanger.CalcMethod = Calculator.WaterExchangerResultsData.CalcWith.Hydronic;
				}
				else // Step
				{
					unitDS.Results.Heating.WaterExchanger.CalcMethod = Calculator.WaterExchangerResultsData.CalcWith.Step;
					unitDS.Results.Heating.WaterExchanger.Flow = 0;
					unitDS.Results.Heating.WaterExchanger.Flow_no_glycol = 0;
				}

				// part-load data
				unitDS.Results.Heating.PartLoadData.Clear();
				// Part-load rows follow the same clear-then-fill pattern as cooling.
				if (this.Heating.PartloadToggle.Checked)
				{
					if (this.isAHRI)
					{
						this.Heating.PartloadBox4AHRI.GlycolType = glycolType;
						this.Heating.PartloadBox4AHRI.GlycolValue = unitDS.Results.Heating.WaterExchanger.Glycol;
                        // Unlike the cooling AHRI grid, no height is pushed here.
                        this.Heating.PartloadBox4AHRI.Fouling = unitDS.Results.Heating.WaterExchanger.Fouling;

                        unitDS.Results.Heating.PartLoadData = this.Heating.PartloadBox4AHRI.DataRow;
						// As in cooling, the first AHRI row must exist and takes fouling_value.
						unitDS.Results.Heating.PartLoadData[0].Fouling = this.fouling_value;
					}
					else
					{
						this.Heating.PartloadBox.GlycolType = glycolType;
						this.Heating.PartloadBox.GlycolValue = unitDS.Results.Heating.WaterExchanger.Glycol;
						this.Heating.PartloadBox.Fouling = unitDS.Results.Heating.WaterExchanger.Fouling;
						// Hydronic mode, index 2, falls into the step branch and passes the
						// thermal step.
						if (this.Heating.CalculationMethod.SelectedIndex == 1) // Flow
							this.Heating.PartloadBox.WaterFlow = unitDS.Results.Heating.WaterExchanger.Flow_no_glycol;
						else // Step
							this.Heating.PartloadBox.ThermalStep = unitDS.Results.Heating.WaterExchanger.ThermalStep;
						unitDS.Results.Heating.PartLoadData = this.Heating.PartloadBox.DataRow;
					}
				}
			}
			#endregion

			#region Recovery
			// Recovery is filled only when its section is visible.
			unitDS.Results.Recovery = new Calculator.AirToWaterResults.Data();
			unitDS.Results.Recovery.ToDo = this.Recovery.Visible;
			if (unitDS.Results.Recovery.ToDo)
			{
				// Air temperatures are read only for polyvalent units whose application setting is
				// "2".
				if (this.isPolyvalent && this.config.IsValue("application", "2") /* recovery with heat-pump */)
				{
					unitDS.Results.Recovery.AirExchanger.DryTemperature = Math.Round(this.Recovery.AirTemperature.InputValue.Value, 5);
					unitDS.Results.Recovery.AirExchanger.WetTemperature = Math.Round(this.Recovery.AirTemperatureWB.InputValue.Value, 5);
				}
				unitDS.Results.Recovery.WaterExchanger.InletTemperature = Math.Round(this.Recovery.WaterInTemperature.InputValue.Value, 5);
				unitDS.Results.Recovery.WaterExchanger.OutletTemperature = Math.Round(this.Recovery.WaterOutTemperature.InputValue.Value, 5);
				// Recovery step is outlet minus inlet, as for heating.
				unitDS.Results.Recovery.WaterExchanger.ThermalStep = Math.Round(unitDS.Results.Recovery.WaterExchanger.OutletTemperature - unitDS.Results.Recovery.WaterExchanger.InletTemperature, 5);
				unitDS.Results.Recovery.WaterExchanger.GlycolType = glycolType;
				unitDS.Results.Recovery.WaterExchanger.Glycol = (int)this.Recovery.Glycol.InputValue;
				// Overwrites the glycol percentage again so the recovery coefficient uses recovery
				// glycol.
				glycolInfo.GlycolPercentage = unitDS.Results.Recovery.WaterExchanger.Glycol;
                unitDS.Results.Recovery.WaterExchanger.Fouling = this.Recovery.Fouling.InputValue.Value;

                // Only flow and step apply here; any index other than 1 is treated as step.
                if (this.Recovery.CalculationMethod.SelectedIndex == 1) // Flow
				{
					unitDS.Results.Recovery.WaterExchanger.CalcMethod = Calculator.WaterExchangerResultsData.CalcWith.Flow;
					unitDS.Results.Recovery.WaterExchanger.Flow = (int)this.Recovery.WaterFlow.InputValue.Value;
					if (glycolInfo.GlycolPercentage > 0)
					{
						// Same flow conversion, at the recovery leaving temperature.
						unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol = (int)(unitDS.Results.Recovery.WaterExchanger.Flow / glycolInfo.GetFlowCoefficient(unitDS.Results.Recovery.WaterExchanger.OutletTemperature, true));
					}
					else
					{
						unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol = unitDS.Results.Recovery.WaterExchanger.Flow;
					}
				}
				else // Step
				{
					unitDS.Results.Recovery.WaterExchanger.CalcMethod = Calculator.WaterExchangerResultsData.CalcWith.Step;
					unitDS.Results.Recovery.WaterExchanger.Flow = 0;
					unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol = 0;
				}

				// part-load data
				unitDS.Results.Recovery.PartLoadData.Clear();
				// The part-load rows follow the heating pattern, with no height passed to the
				// grids.
				if (this.Recovery.PartloadToggle.Checked)
				{
					if (this.isAHRI)
					{
						this.Recovery.PartloadBox4AHRI.GlycolType = glycolType;
						this.Recovery.PartloadBox4AHRI.GlycolValue = unitDS.Results.Recovery.WaterExchanger.Glycol;
                        this.Recovery.PartloadBox4AHRI.Fouling = unitDS.Results.Recovery.WaterExchanger.Fouling;

                        unitDS.Results.Recovery.PartLoadData = this.Recovery.PartloadBox4AHRI.DataRow;
						// The first AHRI recovery row takes fouling_value and must exist.
						unitDS.Results.Recovery.PartLoadData[0].Fouling = this.fouling_value;
					}
					else
					{
						this.Recovery.PartloadBox.GlycolType = glycolType;
						this.Recovery.PartloadBox.GlycolValue = unitDS.Results.Recovery.WaterExchanger.Glycol;
						this.Recovery.PartloadBox.Fouling = unitDS.Results.Recovery.WaterExchanger.Fouling;
						
						// The grid receives glycol-free flow or thermal step according to the
						// method.
						if (this.Recovery.CalculationMethod.SelectedIndex == 1) // Flow
							this.Recovery.PartloadBox.WaterFlow = unitDS.Results.Recovery.WaterExchanger.Flow_no_glycol;
						else // Step
							this.Recovery.PartloadBox.ThermalStep = unitDS.Results.Recovery.WaterExchanger.ThermalStep;
						unitDS.Results.Recovery.PartLoadData = this.Recovery.PartloadBox.DataRow;
					}
				}
			}
			#endregion
		}

		#endregion
	}
}

/*
 * Event handlers for the air-to-water check panel keep its cooling, free-cooling, heating and
 * recovery input boxes consistent while the user edits them. BIR_ValueChanged is the hub: each row
 * change clamps the low air temperature, passes glycol edits to UpdateGlycolCombos, checks the
 * water in/out temperature difference for boxes on calculation method 0, refreshes wet-bulb values
 * and copies the design point into the first part-load row. The toggle handler calls it with a
 * null sender so that only the part-load step runs. UpdateGlycolCombos raises glycol percentages
 * to minima taken from air and water temperatures, and it consumes the shared WarningManualGlycol
 * flag, which it clears on exit. operationMode_ItemChanged sets which boxes are visible, and those
 * Visible flags decide which minima count.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.partLoad;
using static Magellano.Common;
using static zentaVio.Generic;
using MetroFramework;
using Selection.air_to_water;
using valnoLio;
using MetroFramework.Forms;

namespace Magellano.Tools {
    public partial class Check_AW : BackPanel {

        /// <summary>
        /// Handles a value change on any input row. The sender may be null, as when
        /// partloadToggle_CheckedChange calls it. In that case the whole validation block and the
        /// wet-bulb steps are skipped, and only the part-load update at the end runs.
        /// </summary>
        void BIR_ValueChanged( object sender, BasicInputRow.ValidatingErrors e ) {
            BasicInputRow BIR = sender as BasicInputRow;
            
            // Every step up to the closing brace of this block needs a real row, because it
            // compares the sender with specific rows or reads its Parent.
            if(BIR != null) {
                
                // Keeps Cooling.LowAirTemperature at or below Cooling.AirTemperature. If air is 35
                // and low is 20 and the user lowers air to 15, low is pulled down to 15 as well.
                if(BIR == Cooling.AirTemperature)
                    if(Cooling.AirTemperature.InputValue < Cooling.LowAirTemperature.InputValue)
                        Cooling.LowAirTemperature.InputValue = Cooling.AirTemperature.InputValue;

                // This is the reverse case. If low is raised above air, it is clamped back to the
                // air value. With air at 30, a low of 32 becomes 30.
                if(BIR == Cooling.LowAirTemperature)
                    if(Cooling.LowAirTemperature.InputValue > Cooling.AirTemperature.InputValue)
                        Cooling.LowAirTemperature.InputValue = Cooling.AirTemperature.InputValue;

                // A free-cooling air temperature below the cooling low air temperature drags that
                // low value down to match.
                if(BIR == FreeCooling.AirTemperature)
                    if(FreeCooling.AirTemperature.InputValue < Cooling.LowAirTemperature.InputValue)
                        Cooling.LowAirTemperature.InputValue = FreeCooling.AirTemperature.InputValue;

                // The flag marks a glycol value typed by the user. UpdateGlycolCombos reads it to
                // decide whether the glycol row's Tag (manual marker) must be recomputed, and it
                // resets the flag at the end.
                if(BIR == Cooling.Glycol)
                    WarningManualGlycol = true;
                                
                // Any change in the cooling or free-cooling box recomputes glycol, because air and
                // water temperatures there feed the minimum glycol percentage.
                if(BIR.Parent == Cooling || BIR.Parent == FreeCooling)
                    UpdateGlycolCombos( eCalcWhere.Cooling, Cooling.Glycol.InputValue.Value );
                
                // This has the same meaning as the cooling glycol case, for the heating box.
                if(BIR == Heating.Glycol)
                    WarningManualGlycol = true;

                // Heating changes recompute glycol for the heating side.
                if(BIR.Parent == Heating)
                    UpdateGlycolCombos( eCalcWhere.Heating, Heating.Glycol.InputValue.Value );
                
                // This has the same meaning as the cooling glycol case, for the recovery box.
                if(BIR == Recovery.Glycol)
                    WarningManualGlycol = true;

                // The recovery box is handled under eCalcWhere.Script by UpdateGlycolCombos.
                if(BIR.Parent == Recovery)
                    UpdateGlycolCombos( eCalcWhere.Script, Recovery.Glycol.InputValue.Value );
                
                // UpdateBasicInputRows is called only when updateOnChange holds a value.
                if(updateOnChange != null)
                    UpdateBasicInputRows( updateOnChange );

                // Holds the outcome of each pair check: true means the in/out difference is
                // outside its allowed band.
                bool test;

                // The delta-T checks run only when the box's calculation method is at index 0.
                // Other methods leave the water rows' error state untouched here.
                if(Cooling.CalculationMethod.SelectedIndex == 0) {
                    #region cooling_dt_min & cooling_dt_max

                    // For cooling, the inlet must sit between outlet+COOLING_WATER_DT_MIN and
                    // outlet+COOLING_WATER_DT_MAX. With an outlet of 7 and an inlet of 12, the
                    // difference of 5 must lie within that band. Rounded values are compared, so
                    // display rounding decides borderline cases.
                    if(BIR == Cooling.WaterInTemperature) {
                        test = Cooling.WaterInTemperature.RoundedValue < Cooling.WaterOutTemperature.RoundedValue + uCalc.COOLING_WATER_DT_MIN ||
                               Cooling.WaterInTemperature.RoundedValue > Cooling.WaterOutTemperature.RoundedValue + uCalc.COOLING_WATER_DT_MAX;

                        // The pair error is raised only if neither row already has its own error,
                        // so an existing single-row error is not overwritten by OutOfRange.
                        if(!Cooling.WaterInTemperature.HasError && !Cooling.WaterOutTemperature.HasError)
                            Cooling.WaterInTemperature.RaiseError( test ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None );
                        
                        // When the pair is valid, this row is cleared. The partner is cleared too
                        // if its own value is within its range, which removes an OutOfRange left
                        // on it by an earlier check of the pair.
                        if(!test) {
                            Cooling.WaterInTemperature.RaiseError( BasicInputRow.Errors.None );
                            
                            //  refreshes the other value if its out of error
                            
                            if(Cooling.WaterOutTemperature.IsInRange())
                                Cooling.WaterOutTemperature.RaiseError( BasicInputRow.Errors.None );
                        }
                    }

                    // This is the mirror of the inlet check, with the same band, run when the
                    // outlet row is the one edited.
                    if(BIR == Cooling.WaterOutTemperature) {
                        test = Cooling.WaterInTemperature.RoundedValue < Cooling.WaterOutTemperature.RoundedValue + uCalc.COOLING_WATER_DT_MIN ||
                               Cooling.WaterInTemperature.RoundedValue > Cooling.WaterOutTemperature.RoundedValue + uCalc.COOLING_WATER_DT_MAX;
                        
                        // Again, an existing error on either row blocks the pair error.
                        if(!Cooling.WaterOutTemperature.HasError && !Cooling.WaterInTemperature.HasError)
                            Cooling.WaterOutTemperature.RaiseError( test ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None );
                        
                        // A valid pair clears this row and, if it is in range, the inlet row.
                        if(!test) {
                            Cooling.WaterOutTemperature.RaiseError( BasicInputRow.Errors.None );
                            
                            //  refreshes the other value if its out of error
                            
                            if(Cooling.WaterInTemperature.IsInRange())
                                Cooling.WaterInTemperature.RaiseError( BasicInputRow.Errors.None );
                        }
                    }

                    #endregion
                }
                // For heating the signs flip: the outlet is the warmer side, so outlet minus inlet
                // must lie between HEATING_WATER_DT_MIN and HEATING_WATER_DT_MAX. An outlet of 45
                // with an inlet of 40 gives 5.
                if(Heating.CalculationMethod.SelectedIndex == 0) {
                    #region heating_dt_min & heating_dt_max

                    // The inlet must stay within outlet−DT_MAX and outlet−DT_MIN.
                    if(BIR == Heating.WaterInTemperature) {
                        test = Heating.WaterInTemperature.RoundedValue < Heating.WaterOutTemperature.RoundedValue - uCalc.HEATING_WATER_DT_MAX ||
                               Heating.WaterInTemperature.RoundedValue > Heating.WaterOutTemperature.RoundedValue - uCalc.HEATING_WATER_DT_MIN;

                        // The pair error applies only when neither row carries its own error.
                        if(!Heating.WaterInTemperature.HasError && !Heating.WaterOutTemperature.HasError)
                            Heating.WaterInTemperature.RaiseError( test ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None );
                        
                        // A valid pair clears this row and a partner that is back within its own
                        // range.
                        if(!test) {
                            Heating.WaterInTemperature.RaiseError( BasicInputRow.Errors.None );
                            
                            //  refreshes the other value if its out of error
                            
                            if(Heating.WaterOutTemperature.IsInRange())
                                Heating.WaterOutTemperature.RaiseError( BasicInputRow.Errors.None );
                        }
                    }
                    
                    // This is the outlet-side twin of the heating inlet check.
                    if(BIR == Heating.WaterOutTemperature) {
                        test = Heating.WaterInTemperature.RoundedValue < Heating.WaterOutTemperature.RoundedValue - uCalc.HEATING_WATER_DT_MAX ||
                               Heating.WaterInTemperature.RoundedValue > Heating.WaterOutTemperature.RoundedValue - uCalc.HEATING_WATER_DT_MIN;

                        // An existing error on either row blocks the pair error.
                        if(!Heating.WaterOutTemperature.HasError && !Heating.WaterInTemperature.HasError)
                            Heating.WaterOutTemperature.RaiseError( test ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None );
                        
                        // This clears stale pair errors on both rows once the difference is valid.
                        if(!test) {
                            Heating.WaterOutTemperature.RaiseError( BasicInputRow.Errors.None );
                            
                            //  refreshes the other value if its out of error
                            
                            if(Heating.WaterInTemperature.IsInRange())
                                Heating.WaterInTemperature.RaiseError( BasicInputRow.Errors.None );
                        }
                    }

                    #endregion
                }
                // Recovery uses the heating-style band with the RECOVERY_WATER_DT constants:
                // outlet minus inlet must be between RECOVERY_WATER_DT_MIN and
                // RECOVERY_WATER_DT_MAX.
                if(Recovery.CalculationMethod.SelectedIndex == 0) {
                    #region recovery_dt_min & recovery_dt_max

                    // The inlet must lie within outlet−DT_MAX and outlet−DT_MIN.
                    if(BIR == Recovery.WaterInTemperature) {
                        test = Recovery.WaterInTemperature.RoundedValue < Recovery.WaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MAX ||
                               Recovery.WaterInTemperature.RoundedValue > Recovery.WaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MIN;

                        // The pair error applies only when neither row carries its own error.
                        if(!Recovery.WaterInTemperature.HasError && !Recovery.WaterOutTemperature.HasError)
                            Recovery.WaterInTemperature.RaiseError( test ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None );
                        
                        // A valid pair clears this row and a partner that is in range.
                        if(!test) {
                            Recovery.WaterInTemperature.RaiseError( BasicInputRow.Errors.None );
                            
                            //  refreshes the other value if its out of error
                            
                            if(Recovery.WaterOutTemperature.IsInRange())
                                Recovery.WaterOutTemperature.RaiseError( BasicInputRow.Errors.None );
                        }
                    }
                    
                    // This is the outlet-side twin of the recovery inlet check.
                    if(BIR == Recovery.WaterOutTemperature) {
                        test = Recovery.WaterInTemperature.RoundedValue < Recovery.WaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MAX ||
                               Recovery.WaterInTemperature.RoundedValue > Recovery.WaterOutTemperature.RoundedValue - uCalc.RECOVERY_WATER_DT_MIN;

                        // An existing error on either row blocks the pair error.
                        if(!Recovery.WaterOutTemperature.HasError && !Recovery.WaterInTemperature.HasError)
                            Recovery.WaterOutTemperature.RaiseError( test ? BasicInputRow.Errors.OutOfRange : BasicInputRow.Errors.None );
                        
                        // This clears stale pair errors on both rows once the difference is valid.
                        if(!test) {
                            Recovery.WaterOutTemperature.RaiseError( BasicInputRow.Errors.None );
                            
                            //  refreshes the other value if its out of error
                            
                            if(Recovery.WaterInTemperature.IsInRange())
                                Recovery.WaterInTemperature.RaiseError( BasicInputRow.Errors.None );
                        }
                    }

                    #endregion
                }
            }

            // This runs outside the null check, but a null sender never equals a row, so it is
            // skipped on the toggle path. The wet-bulb row is derived from the dry-bulb air
            // temperature.
            if(Heating.Visible && sender == Heating.AirTemperature)
                Heating.AirTemperatureWB.InputValue = Calculator.CalculateWetBulbAirTemperature( Heating.AirTemperature.InputValue.Value );

            // The recovery wet-bulb value is refreshed the same way, and only while the recovery
            // box is visible.
            if(Recovery.Visible && sender == Recovery.AirTemperature)
                Recovery.AirTemperatureWB.InputValue = Calculator.CalculateWetBulbAirTemperature( Recovery.AirTemperature.InputValue.Value );
            
            #region partload update
            
            // This runs on every call, including a null sender, for each visible box whose
            // part-load toggle is on and whose grid has at least one row. Row 0 mirrors the design
            // point from the main inputs.
            if(Cooling.Visible && Cooling.PartloadToggle.Checked && Cooling.PartloadBox.DataRow.Count > 0) {
                List<AirToWaterGridRow> values = Cooling.PartloadBox.DataRow;

                values[0].AirTemperature = Cooling.AirTemperature.InputValue.Value;
                values[0].WaterOut = Cooling.WaterOutTemperature.InputValue.Value;
                // For cooling the thermal step is inlet minus outlet. An inlet of 12 and an outlet
                // of 7 give 5.
                Cooling.PartloadBox.ThermalStep = Cooling.WaterInTemperature.InputValue.Value - Cooling.WaterOutTemperature.InputValue.Value;
                // The list is assigned back through the DataRow property after row 0 and
                // ThermalStep are changed.
                Cooling.PartloadBox.DataRow = values;
            }
            
            if(Heating.Visible && Heating.PartloadToggle.Checked && Heating.PartloadBox.DataRow.Count > 0) {
                List<AirToWaterGridRow> values = Heating.PartloadBox.DataRow;

                values[0].AirTemperature = Heating.AirTemperature.InputValue.Value;
                values[0].WaterOut = Heating.WaterOutTemperature.InputValue.Value;
                // For heating the step is outlet minus inlet. An outlet of 45 and an inlet of 40
                // give 5.
                Heating.PartloadBox.ThermalStep = Heating.WaterOutTemperature.InputValue.Value - Heating.WaterInTemperature.InputValue.Value;
                // The list is assigned back through the DataRow property, as for cooling.
                Heating.PartloadBox.DataRow = values;
            }
            
            if(Recovery.Visible && Recovery.PartloadToggle.Checked && Recovery.PartloadBox.DataRow.Count > 0) {
                List<AirToWaterGridRow> values = Recovery.PartloadBox.DataRow;

                values[0].AirTemperature = Recovery.AirTemperature.InputValue.Value;
                values[0].WaterOut = Recovery.WaterOutTemperature.InputValue.Value;
                // Recovery uses the heating sign convention: outlet minus inlet.
                Recovery.PartloadBox.ThermalStep = Recovery.WaterOutTemperature.InputValue.Value - Recovery.WaterInTemperature.InputValue.Value;
                // The list is assigned back through the DataRow property, as for the other boxes.
                Recovery.PartloadBox.DataRow = values;
            }
            
            #endregion
        }
        /// <summary>
        /// Sets the visibility of the cooling, heating and recovery boxes from the operation mode.
        /// Those flags then decide which boxes UpdateGlycolCombos and BIR_ValueChanged take into
        /// account.
        /// </summary>
        void operationMode_ItemChanged( object sender, BasicComboRow.SelectedItem e ) {
            if(operationMode.Visible) {
                // Mode index 1 is refused when partial recovery is present: the user is warned and
                // the selection is moved to index 2. Box visibility is not changed in this call.
                if(operationMode.SelectedIndex == 1 && hasPartialRecovery) {
                    MessageBox.Show( this.FindForm(), valnoLio.Selection.alert_DesuperHeaterWithCooling,
                                     ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );

                    operationMode.SelectedIndex = 2;
                }
                else {
                    switch(operationMode.SelectedIndex) {
                        // Index 0 shows cooling only, plus recovery if the unit has partial or
                        // total recovery.
                        case 0:
                            Cooling.Visible = true;
                            Heating.Visible = false;
                            Recovery.Visible = hasPartialRecovery || hasTotalRecovery;
                            break;
                        
                        // Index 1 shows heating alone, and recovery is always hidden in this mode.
                        case 1:
                            Cooling.Visible = false;
                            Heating.Visible = true;
                            Recovery.Visible = false;
                            break;
                        
                        // Any other index shows both cooling and heating, with recovery shown
                        // under the same rule as index 0.
                        default:
                            Cooling.Visible = true;
                            Heating.Visible = true;
                            Recovery.Visible = hasPartialRecovery || hasTotalRecovery;
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Unchecking the toggle does nothing. Checking it runs only the part-load tail of
        /// BIR_ValueChanged, and that tail refreshes row 0 of every box whose toggle is on, not
        /// only the one toggled.
        /// </summary>
        void partloadToggle_CheckedChange( object sender, BasicToggleRow.ToggledItem e ) {
            // when the toggle is activated the first row of the plb must be refreshed.
            // we do so forcing BIR_ValueChanged to fire
            
            if(e.Checked)
                this.BIR_ValueChanged( null, null );
        }
        /// <summary>
        /// A null Values payload is ignored. Otherwise the box that owns the sender picks which
        /// operating limits to validate. The direct cast assumes the sender's parent is a
        /// BasicAWbox and throws InvalidCastException if it is not.
        /// </summary>
        void partload_RowChanged( object sender, BasicAWPartloadBox.ValidatingRows e ) {
            if(e.Values != null) {
                if(( (BasicAWbox)( (Control)sender ).Parent ).Preset == BasicAWbox.Presets.Cooling)
                    ValidatePartLoadOperatingLimits( eCalcWhere.Cooling );
                
                if(( (BasicAWbox)( (Control)sender ).Parent ).Preset == BasicAWbox.Presets.Heating)
                    ValidatePartLoadOperatingLimits( eCalcWhere.Heating );
                
                // Partial-recovery rows are validated only for a polyvalent unit.
                if(( (BasicAWbox)( (Control)sender ).Parent ).Preset == BasicAWbox.Presets.PartialRecovery && isPolyvalent)
                    ValidatePartLoadOperatingLimits( eCalcWhere.Script );
            }
        }

        /// <summary>
        /// Recomputes the glycol percentage of the box given by what (Script stands for recovery)
        /// and of its partner when syncGlycols is set. It first applies a minimum from air
        /// temperatures, then one from water outlet temperatures, then sets each row's note. The
        /// Tag of each glycol row must already hold a bool, because it is unboxed with a cast
        /// below.
        /// </summary>
        void UpdateGlycolCombos( eCalcWhere what, double changedTo = double.NaN, bool resetValue = false ) {
            // The three per-box air minima stay 0 for hidden boxes, so those boxes add nothing to
            // the overall maximum.
            double minimumGlycolPercentageByAirForCooling = 0;
            double minimumGlycolPercentageByAirForHeating = 0;
            double minimumGlycolPercentageByAirForRecovery = 0;
            
            double minimumGlycolPercentageByWater = 0;
            double minimumGlycolPercentageByAir = 0;
            
            // A hidden cooling glycol row is forced to 0, and nothing else is recomputed for that
            // call.
            if(what == eCalcWhere.Cooling && !Cooling.Glycol.Visible) {
                Cooling.Glycol.InputValue = 0;
                return;
            }

            #region calcola i miminimi per aria

            // Glycol combo index 1 selects ethylene, and every other index selects propylene. The
            // chosen type is pushed to all three part-load boxes.
            Aldenex.ChillerSelector.glycolData.GlycolType glycolType = glycolData.GlycolType.Propylene;
            if(Glycol.SelectedIndex == 1)
                glycolType = glycolData.GlycolType.Ethylene;

            Cooling.PartloadBox.GlycolType = glycolType;
            Heating.PartloadBox.GlycolType = glycolType;
            Recovery.PartloadBox.GlycolType = glycolType;

            // resetValue clears the manual marker and zeroes the glycol of the target box only, so
            // the air and water minima below decide its new value.
            if(resetValue) {
                // Update cooling
                if(what == eCalcWhere.Cooling) {
                    Cooling.Glycol.Tag = false;
                    Cooling.Glycol.InputValue = 0;
                }

                // Update heating
                if(what == eCalcWhere.Heating) {
                    Heating.Glycol.Tag = false;
                    Heating.Glycol.InputValue = 0;
                }

                // Update recovery
                if(what == eCalcWhere.Script) {
                    Recovery.Glycol.Tag = false;
                    Recovery.Glycol.InputValue = 0;
                }
            }

            // Cleared here and set again only if a manual value below the air minimum is kept.
            WarningAirGlycolValue = 0;

            if(Cooling.Visible) {
                // Cooling takes the stricter of its design air temperature and its low air
                // temperature.
                minimumGlycolPercentageByAirForCooling = glycolData.GetMinimumGlycolByAir( Cooling.AirTemperature.InputValue.Value, glycolType );
                minimumGlycolPercentageByAirForCooling = Math.Max( minimumGlycolPercentageByAirForCooling, glycolData.GetMinimumGlycolByAir( Cooling.LowAirTemperature.InputValue.Value, glycolType ) );
            }
            
            if(Heating.Visible)
                minimumGlycolPercentageByAirForHeating = glycolData.GetMinimumGlycolByAir( Heating.AirTemperature.InputValue.Value, glycolType );
            
            // Recovery adds an air minimum only when it is visible, the unit is polyvalent and the
            // "application" setting is "2".
            if(Recovery.Visible && isPolyvalent && config.IsValue( "application", "2" ))
                minimumGlycolPercentageByAirForRecovery = glycolData.GetMinimumGlycolByAir( Recovery.AirTemperature.InputValue.Value, glycolType );

            // A single air minimum, the highest of the three, applies to every box. With cooling
            // at 10, heating at 25 and recovery at 0, the result is 25.
            minimumGlycolPercentageByAir = Math.Max( minimumGlycolPercentageByAirForCooling, Math.Max( minimumGlycolPercentageByAirForHeating, minimumGlycolPercentageByAirForRecovery ) );

            #endregion

            // Only after a user edit is the manual marker (Tag) recomputed. A value equal to the
            // air minimum counts as automatic, and any other value counts as manual.
            if(WarningManualGlycol) {
                // Check if change
                if(syncGlycols) {
                    if(what == eCalcWhere.Cooling) {
                        if(Cooling.Glycol.InputValue.Value == minimumGlycolPercentageByAir) {
                            // REMOVE FLAG MODIFY MANUAL if same on same
                            Cooling.Glycol.Tag = false;
                            Heating.Glycol.Tag = false;
                        }
                        else {
                            Cooling.Glycol.Tag = true;
                            Heating.Glycol.Tag = true;
                        }
                    }

                    if(what == eCalcWhere.Heating) {
                        if(Heating.Glycol.InputValue.Value == minimumGlycolPercentageByAir) {
                            // REMOVE FLAG MODIFY MANUAL if same on same
                            Cooling.Glycol.Tag = false;
                            Heating.Glycol.Tag = false;
                        }
                        else {
                            Cooling.Glycol.Tag = true;
                            Heating.Glycol.Tag = true;
                        }
                    }
                }
                else {
                    // Without sync, only the edited box's marker changes.
                    if(what == eCalcWhere.Cooling) {
                        if(Cooling.Glycol.InputValue.Value == minimumGlycolPercentageByAir)
                            Cooling.Glycol.Tag = false;
                        else
                            Cooling.Glycol.Tag = true;
                    }

                    if(what == eCalcWhere.Heating) {
                        if(Heating.Glycol.InputValue.Value == minimumGlycolPercentageByAir)
                            Heating.Glycol.Tag = false;
                        else
                            Heating.Glycol.Tag = true;
                    }
                }

                // Recovery always keeps its own marker, whatever syncGlycols is.
                if(what == eCalcWhere.Script) {
                    if(Recovery.Glycol.InputValue.Value == minimumGlycolPercentageByAir)
                        Recovery.Glycol.Tag = false;
                    else
                        Recovery.Glycol.Tag = true;
                }
            }

            // Update cooling
            if((bool)Cooling.Glycol.Tag && Cooling.Glycol.InputValue.Value < minimumGlycolPercentageByAir && !isLockedAirGlycol( Calculator.OperatingMode.Cooling )) {
                // This branch covers a manual value below the air minimum on an unlocked box. The
                // value is kept, because Math.Min of it and a larger minimum returns it unchanged,
                // and the minimum is recorded as the warning value if this is the edited box. For
                // example, a value of 10 with a minimum of 20 stays 10, and the warning value
                // becomes 20.
                if(what == eCalcWhere.Cooling)
                    WarningAirGlycolValue = (int)minimumGlycolPercentageByAir;

                Cooling.Glycol.InputValue = Math.Min( Cooling.Glycol.InputValue.Value, minimumGlycolPercentageByAir );
            }
            else {
                //reset the glycol as it was leveled by water...
                if(minimumGlycolPercentageByAir > 0 && Cooling.Glycol.InputValue < minimumGlycolPercentageByAir) {
                    Cooling.Glycol.InputValue = minimumGlycolPercentageByAir;
                }
            }

            // Update heating
            if((bool)Heating.Glycol.Tag && Heating.Glycol.InputValue.Value < minimumGlycolPercentageByAir && !isLockedAirGlycol( Calculator.OperatingMode.Heating )) {
                // This is the same manual-keep rule as for cooling, applied to heating.
                if(what == eCalcWhere.Heating)
                    WarningAirGlycolValue = (int)minimumGlycolPercentageByAir;

                Heating.Glycol.InputValue = Math.Min( Heating.Glycol.InputValue.Value, minimumGlycolPercentageByAir );
            }
            else {
                //reset the glycol as it was leveled by water...
                if(minimumGlycolPercentageByAir > 0 && Heating.Glycol.InputValue < minimumGlycolPercentageByAir) {
                    // Otherwise the heating value is raised to the air minimum.
                    Heating.Glycol.InputValue = minimumGlycolPercentageByAir;
                }
            }

            // Update heat recovery
            if((bool)Recovery.Glycol.Tag && Recovery.Glycol.InputValue.Value < minimumGlycolPercentageByAir && !isLockedAirGlycol( Calculator.OperatingMode.Heating )) {
                // Recovery is checked against the heating-mode lock.
                if(what == eCalcWhere.Script)
                    WarningAirGlycolValue = (int)minimumGlycolPercentageByAir;

                Recovery.Glycol.InputValue = Math.Min( Recovery.Glycol.InputValue.Value, minimumGlycolPercentageByAir );
            }
            else {
                //reset the glycol as it was leveled by water...
                if(minimumGlycolPercentageByAir > 0 && Recovery.Glycol.InputValue < minimumGlycolPercentageByAir) {
                    // Otherwise the recovery value is raised to the air minimum.
                    Recovery.Glycol.InputValue = minimumGlycolPercentageByAir;
                }
            }

            // The water pass runs after the air pass, so a water minimum can raise the value above
            // the air minimum. The per-box variables are reused here to hold water minima.
            if(syncGlycols) {
                minimumGlycolPercentageByAirForCooling = 0;
                minimumGlycolPercentageByAirForHeating = 0;
                
                // Synced, cooling edited: the water minimum is the highest over the visible
                // cooling and heating outlets. It raises the cooling value if that is lower, and
                // heating is then copied from cooling. A cooling outlet minimum of 15 with a
                // glycol of 10 gives 15 on both.
                if(what == eCalcWhere.Cooling) {
                    if(Cooling.Visible)
                        minimumGlycolPercentageByAirForCooling = glycolData.GetMinimumGlycolByWater( Cooling.WaterOutTemperature.InputValue.Value, glycolType );
                    
                    if(Heating.Visible)
                        minimumGlycolPercentageByAirForHeating = glycolData.GetMinimumGlycolByWater( Heating.WaterOutTemperature.InputValue.Value, glycolType );
                    
                    minimumGlycolPercentageByWater = Math.Max( minimumGlycolPercentageByAirForCooling, minimumGlycolPercentageByAirForHeating );
                    
                    if(minimumGlycolPercentageByWater != 0 && minimumGlycolPercentageByWater > Cooling.Glycol.InputValue.Value)
                        Cooling.Glycol.InputValue = minimumGlycolPercentageByWater;
                    
                    Heating.Glycol.InputValue = Cooling.Glycol.InputValue;
                }

                // Synced, heating edited: this mirrors the cooling case, with cooling copied from
                // heating.
                if(what == eCalcWhere.Heating) {
                    if(Cooling.Visible)
                        minimumGlycolPercentageByAirForCooling = glycolData.GetMinimumGlycolByWater( Cooling.WaterOutTemperature.InputValue.Value, glycolType );
                    
                    if(Heating.Visible)
                        minimumGlycolPercentageByAirForHeating = glycolData.GetMinimumGlycolByWater( Heating.WaterOutTemperature.InputValue.Value, glycolType );
                    
                    minimumGlycolPercentageByWater = Math.Max( minimumGlycolPercentageByAirForCooling, minimumGlycolPercentageByAirForHeating );
                    
                    if(minimumGlycolPercentageByWater != 0 && minimumGlycolPercentageByWater > Heating.Glycol.InputValue.Value)
                        Heating.Glycol.InputValue = minimumGlycolPercentageByWater;
                    
                    Cooling.Glycol.InputValue = Heating.Glycol.InputValue.Value;
                }
            }
            else {
                // Without sync, only the edited box is raised to the minimum for its own outlet
                // temperature.
                if(what == eCalcWhere.Cooling) {
                    minimumGlycolPercentageByWater = glycolData.GetMinimumGlycolByWater( Cooling.WaterOutTemperature.InputValue.Value, glycolType );
                    Cooling.Glycol.InputValue = Math.Max( Cooling.Glycol.InputValue.Value, minimumGlycolPercentageByWater );
                }

                if(what == eCalcWhere.Heating) {
                    minimumGlycolPercentageByWater = glycolData.GetMinimumGlycolByWater( Heating.WaterOutTemperature.InputValue.Value, glycolType );
                    Heating.Glycol.InputValue = Math.Max( Heating.Glycol.InputValue.Value, minimumGlycolPercentageByWater );
                }
            }

            // Recovery always uses its own outlet minimum, whatever syncGlycols is.
            if(what == eCalcWhere.Script) {
                minimumGlycolPercentageByWater = glycolData.GetMinimumGlycolByWater( Recovery.WaterOutTemperature.InputValue.Value, glycolType );
                Recovery.Glycol.InputValue = Math.Max( Recovery.Glycol.InputValue.Value, minimumGlycolPercentageByWater );       
            }

            // A positive water minimum takes priority for the notes. The edited box, and its
            // partner when synced, show the required percentage, and the air warning value is
            // discarded.
            if(minimumGlycolPercentageByWater > 0) {
                //warning
                if(what == eCalcWhere.Cooling || (syncGlycols && what == eCalcWhere.Heating))
                    Cooling.Glycol.TextNote = string.Format( valnoLio.Selection.MinimumGlycolPercentage, minimumGlycolPercentageByWater );

                if(what == eCalcWhere.Heating || (syncGlycols && what == eCalcWhere.Cooling))
                    Heating.Glycol.TextNote = string.Format( valnoLio.Selection.MinimumGlycolPercentage, minimumGlycolPercentageByWater );

                if(what == eCalcWhere.Script)
                    Recovery.Glycol.TextNote = string.Format( valnoLio.Selection.MinimumGlycolPercentage, minimumGlycolPercentageByWater );

                WarningAirGlycolValue = 0;
            }
            else {
                // With no water minimum, all three notes show the air minimum if cooling or
                // heating is below it. Otherwise all three notes are cleared.
                if(minimumGlycolPercentageByAir > Cooling.Glycol.InputValue || minimumGlycolPercentageByAir > Heating.Glycol.InputValue) {
                    Cooling.Glycol.TextNote = string.Format( valnoLio.Selection.ChangeAirGlycol, minimumGlycolPercentageByAir );
                    Heating.Glycol.TextNote = string.Format( valnoLio.Selection.ChangeAirGlycol, minimumGlycolPercentageByAir );
                    Recovery.Glycol.TextNote = string.Format( valnoLio.Selection.ChangeAirGlycol, minimumGlycolPercentageByAir );

                    // A kept manual value below the air minimum replaces the note on the edited
                    // box, and on its partner when synced, with the stronger alert.
                    if(WarningAirGlycolValue > 0) {
                        if(what == eCalcWhere.Cooling || (syncGlycols && what == eCalcWhere.Heating))
                            Cooling.Glycol.TextNote = string.Format( valnoLio.Selection.alert_MinAirGlycolValue, WarningAirGlycolValue );

                        if(what == eCalcWhere.Heating || (syncGlycols && what == eCalcWhere.Cooling))
                            Heating.Glycol.TextNote = string.Format( valnoLio.Selection.alert_MinAirGlycolValue, WarningAirGlycolValue );

                        if(what == eCalcWhere.Script)
                            Recovery.Glycol.TextNote = string.Format( valnoLio.Selection.alert_MinAirGlycolValue, WarningAirGlycolValue );
                    }
                }
                else {
                    //reset warning label
                    Recovery.Glycol.TextNote = null;
                    Heating.Glycol.TextNote = null;
                    Cooling.Glycol.TextNote = null;
                }
            }

            // The manual-edit flag lasts for one call only, so the next recalculation without a
            // user glycol edit leaves the Tag markers as they are.
            WarningManualGlycol = false;
        }
    }
}

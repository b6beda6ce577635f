/*
 * Sets up and maintains the input rows of a chiller/heat-pump check panel. FillUpData gives each
 * row its default, bounds and unit quantity, mostly from uCalc constants. UpdateMeasureSystem
 * switches the shared mSystem_converter, pushes mSystem into every row, converts the length box
 * when metric/imperial length changes, and then rebuilds results. UpdateBasicInputRows sends row
 * values and bounds through uCalc.UpdateOptions and writes the returned limits back to the rows.
 * The handlers react to the water-station toggle, gas choice and glycol choice by changing bottom
 * buttons, operation mode, config locks and glycol combos.
 */
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TradeWright.UI.Forms;
using UnitsConversion;

namespace Magellano.Tools
{
public partial class Check_WW : BackPanel
{
	//
	// Metodi privati
	//
	private void FillUpData()
	{
		// Two gas choices, with the first one selected; its label joins the gas type text with the
		// standard-version text.
		optionalGasChoose.Setup(valnoLio.GeneralData.GasType, new string[]
		{
			valnoLio.GeneralData.GasType_4 + " - " + valnoLio.Selection.Version_Standard,
			valnoLio.GeneralData.GasType_7
		}, 0);
		// Three modes (cooling, heating, both) with index 0, cooling, selected by default.
		operationMode.Setup(valnoLio.Selection.GroupOperation, new string[]
		{
			valnoLio.Selection.Cooling,
			valnoLio.Selection.Heating,
			valnoLio.Selection.Cooling + " + " + valnoLio.Selection.Heating
		}, 0);
		// In metric length the box defaults to 10 m with bounds 1 to 99.
		if (mSystem_converter.IsMetricLength())
		{
			BoxMethod.Setup(10, 1, 99, Common.Usymb[(int)Common.ForceUnits.m]);
		}
		else
		{
			// In non-metric length the default is the 10 m value expressed in feet (about 32.8
			// ft), and the symbol comes from the converted unit.
			UnitsConversion.Unit unit = Generic.ConvertTo(10.0, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
			double value = unit.Value;
			double? num = unit.Convert(1.0, (int)UnitsConversion.Unit.Length.Foot).Value;
			double? num2 = unit.Convert(99.0, (int)UnitsConversion.Unit.Length.Foot).Value;
			BoxMethod.Setup(value, num.Value, num2.Value, unit.UnitSymbol);
		}
		// Each row gets its default, minimum and maximum from uCalc, plus the name of the
		// AldenexSystem quantity that the row converts as; GetMemberName turns the lambda into
		// that member's name.
		Cooling.OuterWaterInTemperature.Setup(uCalc.COOLING_GEO_WATER_IN, uCalc.COOLING_GEO_WATER_IN_MIN, uCalc.COOLING_GEO_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Cooling.OuterWaterOutTemperature.Setup(uCalc.COOLING_GEO_WATER_OUT, uCalc.COOLING_GEO_WATER_OUT_MIN, uCalc.COOLING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		// Flow rows start at 0 with minimum 0 and no maximum (null).
		Cooling.OuterWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
		Cooling.OuterWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
		// Glycol percentage rows allow 0 to 55 % and start at 0.
		Cooling.OuterGlycol.Setup(0, 0, 55, "%");
		// Source-side fouling rows start at fouling_source and user-side rows at fouling_user;
		// both use the same fouling_max.
		Cooling.OuterFouling.Setup(fouling_source, 0.0, fouling_max, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
		Cooling.InnerWaterInTemperature.Setup(uCalc.COOLING_USR_WATER_IN, uCalc.COOLING_USR_WATER_IN_MIN, uCalc.COOLING_USR_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Cooling.InnerWaterOutTemperature.Setup(uCalc.COOLING_USR_WATER_OUT, uCalc.COOLING_USR_WATER_OUT_MIN, uCalc.COOLING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Cooling.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
		Cooling.InnerWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
		Cooling.InnerGlycol.Setup(0, 0, 55, "%");
		Cooling.InnerFouling.Setup(fouling_user, 0.0, fouling_max, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
		// This row is filled from the COOLING_CONDENSING constants and converts as an air
		// temperature.
		CondenserLess.OuterEvaporatingTemperature.Setup(uCalc.COOLING_CONDENSING, uCalc.COOLING_CONDENSING_MIN, uCalc.COOLING_CONDENSING_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
		CondenserLess.InnerWaterInTemperature.Setup(uCalc.COOLING_USR_WATER_IN, uCalc.COOLING_USR_WATER_IN_MIN, uCalc.COOLING_USR_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		CondenserLess.InnerWaterOutTemperature.Setup(uCalc.COOLING_USR_WATER_OUT, uCalc.COOLING_USR_WATER_OUT_MIN, uCalc.COOLING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		CondenserLess.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
		CondenserLess.InnerWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
		CondenserLess.InnerGlycol.Setup(0, 0, 55, "%");
		CondenserLess.InnerFouling.Setup(fouling_user, 0.0, fouling_max, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
		// The water-station inlet is the dry-cooler water value plus its DT, summed separately for
		// default, minimum and maximum; for example, water 30 with DT 5 gives a default of 35.
		WaterStation.OuterWaterInTemperature.Setup(uCalc.WST_DRYCOOLER_WATER + uCalc.WST_DRYCOOLER_DT, uCalc.WST_DRYCOOLER_WATER_MIN + uCalc.WST_DRYCOOLER_DT_MIN, uCalc.WST_DRYCOOLER_WATER_MAX + uCalc.WST_DRYCOOLER_DT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
		WaterStation.OuterWaterOutTemperature.Setup(uCalc.WST_DRYCOOLER_WATER, uCalc.WST_DRYCOOLER_WATER_MIN, uCalc.WST_DRYCOOLER_WATER_MAX, Common.GetMemberName(() => Generic.AldenexSystem.AirTemperature));
		WaterStation.InnerWaterInTemperature.Setup(uCalc.WST_FREECOOLING_WATER_IN, uCalc.WST_FREECOOLING_WATER_IN_MIN, uCalc.WST_FREECOOLING_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Heating.OuterWaterInTemperature.Setup(uCalc.HEATING_GEO_WATER_IN, uCalc.HEATING_GEO_WATER_IN_MIN, uCalc.HEATING_GEO_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Heating.OuterWaterOutTemperature.Setup(uCalc.HEATING_GEO_WATER_OUT, uCalc.HEATING_GEO_WATER_OUT_MIN, uCalc.HEATING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Heating.OuterWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
		Heating.OuterWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
		Heating.OuterGlycol.Setup(0, 0, 55, "%");
		Heating.OuterFouling.Setup(fouling_source, 0.0, fouling_max, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
		Heating.InnerWaterInTemperature.Setup(uCalc.HEATING_USR_WATER_IN, uCalc.HEATING_USR_WATER_IN_MIN, uCalc.HEATING_USR_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Heating.InnerWaterOutTemperature.Setup(uCalc.HEATING_USR_WATER_OUT, uCalc.HEATING_USR_WATER_OUT_MIN, uCalc.HEATING_USR_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Heating.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
		Heating.InnerWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
		Heating.InnerGlycol.Setup(0, 0, 55, "%");
		Heating.InnerFouling.Setup(fouling_user, 0.0, fouling_max, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
		// The outer rows of the Recovery section reuse the HEATING_GEO constants, and this section
		// has no outer fouling row.
		Recovery.OuterWaterInTemperature.Setup(uCalc.HEATING_GEO_WATER_IN, uCalc.HEATING_GEO_WATER_IN_MIN, uCalc.HEATING_GEO_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Recovery.OuterWaterOutTemperature.Setup(uCalc.HEATING_GEO_WATER_OUT, uCalc.HEATING_GEO_WATER_OUT_MIN, uCalc.HEATING_GEO_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Recovery.OuterWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
		Recovery.OuterWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
		Recovery.OuterGlycol.Setup(0, 0, 55, "%");
		Recovery.InnerWaterInTemperature.Setup(uCalc.RECOVERY_WATER_IN, uCalc.RECOVERY_WATER_IN_MIN, uCalc.RECOVERY_WATER_IN_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Recovery.InnerWaterOutTemperature.Setup(uCalc.RECOVERY_WATER_OUT, uCalc.RECOVERY_WATER_OUT_MIN, uCalc.RECOVERY_WATER_OUT_MAX, Common.GetMemberName(() => Generic.AldenexSystem.WaterTemperature));
		Recovery.InnerWaterFlow.Setup(0.0, 0.0, null, Common.GetMemberName(() => Generic.AldenexSystem.WaterFlow));
		Recovery.InnerWaterFlow.TextNote = valnoLio.Selection.GlycoledWaterFlow;
		Recovery.InnerGlycol.Setup(0, 0, 55, "%");
		Recovery.InnerFouling.Setup(fouling_user, 0.0, fouling_max, Common.GetMemberName(() => Generic.AldenexSystem.Fouling));
	}
	private void UpdateMeasureSystem()
	{
		// Length metric-ness is captured before the converter changes, so the box value is
		// converted only when it actually flips.
		bool flag = mSystem_converter.IsMetricLength();
		// Named systems reconfigure the existing converter. Any other value returns early, so no
		// row changes and buildResults is not called.
		switch (mSystem)
		{
		case MeasureSystems.Aldenex:
			mSystem_converter.SetAldenexSystem();
			break;
		case MeasureSystems.International:
			mSystem_converter.SetInternationalSystem();
			break;
		case MeasureSystems.Imperial:
			mSystem_converter.SetImperialSystem();
			break;
		case MeasureSystems.User:
			// USER system setup
			mSystem_converter = MySession.Current.UserSystem;
			break;
		default:
			return;
		}
		// uCalc may be null here, so it is updated only when present.
		if (uCalc != null)
		{
			uCalc.MeasureSystem = mSystem;
		}
		Cooling.OuterWaterInTemperature.MeasureSystem = mSystem;
		Cooling.OuterWaterOutTemperature.MeasureSystem = mSystem;
		Cooling.OuterWaterFlow.MeasureSystem = mSystem;
		Cooling.OuterFouling.MeasureSystem = mSystem;
		Cooling.InnerWaterInTemperature.MeasureSystem = mSystem;
		Cooling.InnerWaterOutTemperature.MeasureSystem = mSystem;
		Cooling.InnerWaterFlow.MeasureSystem = mSystem;
		Cooling.InnerFouling.MeasureSystem = mSystem;
		// Only the box value is converted, for example 10 m becomes about 32.8 ft. The bounds are
		// reset to 0 to 99 in the new unit, not converted.
		if (flag != mSystem_converter.IsMetricLength())
		{
			if (mSystem_converter.IsMetricLength())
			{
				Unit unit = Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Foot, UnitsConversion.Unit.Length.Meter);
				BoxMethod.Setup(unit.Value, 0.0, 99.0, Common.Usymb[(int)Common.ForceUnits.m]);
			}
			else
			{
				Unit unit2 = Generic.ConvertTo(BoxMethod.InputValue.Value, UnitsConversion.Unit.Length.Meter, UnitsConversion.Unit.Length.Foot);
				BoxMethod.Setup(unit2.Value, 0.0, 99.0, Common.Usymb[(int)Common.ForceUnits.foot]);
			}
		}
		Cooling.PartloadBox.MeasureSystem = mSystem;
		Cooling.PartloadBox4AHRI.MeasureSystem = mSystem;
		// OutCapacity follows the measure system only while it is visible.
		if (Cooling.OutCapacity.Visible)
		{
			Cooling.OutCapacity.MeasureSystem = mSystem;
		}
		CondenserLess.OuterEvaporatingTemperature.MeasureSystem = mSystem;
		CondenserLess.InnerWaterInTemperature.MeasureSystem = mSystem;
		CondenserLess.InnerWaterOutTemperature.MeasureSystem = mSystem;
		CondenserLess.InnerWaterFlow.MeasureSystem = mSystem;
		CondenserLess.InnerFouling.MeasureSystem = mSystem;
		WaterStation.OuterWaterInTemperature.MeasureSystem = mSystem;
		WaterStation.OuterWaterOutTemperature.MeasureSystem = mSystem;
		WaterStation.InnerWaterInTemperature.MeasureSystem = mSystem;
		Heating.OuterWaterInTemperature.MeasureSystem = mSystem;
		Heating.OuterWaterOutTemperature.MeasureSystem = mSystem;
		Heating.OuterWaterFlow.MeasureSystem = mSystem;
		Heating.OuterFouling.MeasureSystem = mSystem;
		Heating.InnerWaterInTemperature.MeasureSystem = mSystem;
		Heating.InnerWaterOutTemperature.MeasureSystem = mSystem;
		Heating.InnerWaterFlow.MeasureSystem = mSystem;
		Heating.InnerFouling.MeasureSystem = mSystem;
		Heating.PartloadBox.MeasureSystem = mSystem;
		Heating.PartloadBox4AHRI.MeasureSystem = mSystem;
		Recovery.OuterWaterInTemperature.MeasureSystem = mSystem;
		Recovery.OuterWaterOutTemperature.MeasureSystem = mSystem;
		Recovery.OuterWaterFlow.MeasureSystem = mSystem;
		Recovery.InnerWaterInTemperature.MeasureSystem = mSystem;
		Recovery.InnerWaterOutTemperature.MeasureSystem = mSystem;
		Recovery.InnerWaterFlow.MeasureSystem = mSystem;
		Recovery.InnerFouling.MeasureSystem = mSystem;
		// Results are rebuilt after every row has the new system, so they display in the new
		// units.
		buildResults();
	}
	/// <summary>
	/// Items are added in argument order, and the index links each item back to its row after
	/// uCalc.UpdateOptions.
	/// </summary>
	private void UpdateBasicInputRows(params BasicInputRow[] args)
	{
		List<control_item> list = new List<control_item>();
		bool flag = false;
		bool flag2 = false;
		for (int i = 0; i < args.Length; i++)
		{
			BasicInputRow basicInputRow = args[i];
			list.Add(new control_item
			{
				value = basicInputRow.InputValue.Value,
				decimals = basicInputRow.GetDecimals,
				minimum_value = basicInputRow.MinimumValue,
				maximum_value = basicInputRow.MaximumValue
			});
		}
		// The list is read back after this call, so any limits UpdateOptions changes for the
		// commercial code reach the rows by position.
		uCalc.UpdateOptions(config.CommercialCode, list);
		for (int i = 0; i < list.Count; i++)
		{
			// With the SuperUser button on, only the bounds change and the entered value is kept;
			// otherwise the value is reset from the list as well.
			if (BottomButtonState(BackPanel.BottomButtons.SuperUser))
			{
				args[i].UpdateBounds(list[i].minimum_value, list[i].maximum_value);
			}
			else
			{
				args[i].Setup(list[i].value, list[i].minimum_value, list[i].maximum_value);
			}
			// The flags record whether any row belongs to Cooling/CondenserLess or to Heating, so
			// each section's glycol combos refresh at most once after the loop; Recovery rows
			// trigger no refresh.
			flag |= (args[i].Parent == Cooling || args[i].Parent == CondenserLess);
			flag2 |= (args[i].Parent == Heating);
		}
		if (flag)
		{
			UpdateGlycolCombos(eCalcWhere.Cooling, false);
		}
		if (flag2)
		{
			UpdateGlycolCombos(eCalcWhere.Heating, false);
		}
	}

	//
	// Gestori
	//
	private void WST_title_Toggle(object sender, BasicToggleRow.ToggledItem e)
	{
		panelWaterStation.Visible = e.Checked;
		WaterStation.Visible = e.Checked;
		// Checking the toggle clears the EN14511 flag when it is set; in every other case the flag
		// is set unless disableEN14511 is true.
		if (e.Checked && (ShowButtons & BackPanel.BottomButtons.EN14511) == BackPanel.BottomButtons.EN14511)
		{
			ShowButtons &= ~BackPanel.BottomButtons.EN14511;
		}
		else if (!disableEN14511)
		{
			ShowButtons |= BackPanel.BottomButtons.EN14511;
		}
		if (e.Checked)
		{
			// Water-station mode hides the operation chooser and forces the cooling index.
			operationMode.Visible = false;
			operationMode.SelectedIndex = (int)OperationModesIndex.Cooling;
		}
		if(e.Checked)
		{
			// These keys are forced to a fixed value while the toggle is checked; heat_recovery is
			// forced only when it currently holds "T".
			this.config.ForceKey("model", "°");
			this.config.ForceKey("evaporator", "°");
			if (this.config.IsValue("heat_recovery", "T"))
				this.config.ForceKey("heat_recovery", "°");
			this.config.ForceKey("power_supply", "°");
			this.config.ForceKey("pump_user", "°");
			this.config.ForceKey("pump_geo", "°");
			// Locking stops these options from being changed, and return skips the unlock below.
			this.config.LockOption("model", true);
			this.config.LockOption("evaporator", true);
			this.config.LockOption("heat_recovery", true);
			this.config.LockOption("power_supply", true);
			this.config.LockOption("pump_user", true);
			this.config.LockOption("pump_geo", true);
			return;
		}
		// Unchecking unlocks the same six options but does not restore the values forced earlier.
		this.config.LockOption("model", false);
		this.config.LockOption("evaporator", false);
		this.config.LockOption("heat_recovery", false);
		this.config.LockOption("power_supply", false);
		this.config.LockOption("pump_user", false);
		this.config.LockOption("pump_geo", false);
	}
	private void optionalXP10_ItemChanged(object sender, BasicComboRow.SelectedItem e)
	{
		// A gas change replays config_Changed with empty option arguments, but only while the gas
		// chooser is visible.
		if (optionalGasChoose.Visible)
		{
			config_Changed(null, new ConfigBuilder.OptionArgs());
		}
	}
	private void Glycols_ItemChanged(object sender, BasicComboRow.SelectedItem e)
	{
		// A glycol change refreshes both sections and passes true, unlike the false used in
		// UpdateBasicInputRows.
		UpdateGlycolCombos(eCalcWhere.Cooling, true);
		UpdateGlycolCombos(eCalcWhere.Heating, true);
	}
}
}

/*
 * Rebuilds the water-to-water selection panel each time a configuration option changes. The
 * handler first recomputes the panel's capability flags from uCalc.UnitInfo and config. Unless the
 * change came from the "calculation" key, it then refreshes accessories, prices and EGR labels. A
 * switch on the unit code adds model-specific input rows, copied bounds and flag overrides. Only
 * after that do the flags decide which sections, combos and bottom buttons are shown, and the
 * cooling and heating partload grids are set up and seeded. The handler ends by passing the
 * current operation mode to its handler and refreshing the glycol combos, so those steps see the
 * final visibility.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MetroFramework.Forms;
using static Aldenex.ChillerSelector.Calculator;
using Aldenex.Configurator;
using static Aldenex.Configurator.ConfigHelpers;
using static Aldenex.ChillerSelector.partLoad;
using zentaVio;
using Utilities;

namespace Magellano.Tools
{
    public partial class Check_WW : BackPanel
    {
        /// <summary>
        /// Handles ConfigBuilder option changes, where e.FiredKey names the option that fired. The
        /// flag fields assigned near the top (hideCooling, isGasReversible, hasPartialRecovery and
        /// the others) are rewritten on every call, so only the switch below can change them
        /// afterwards. UnitData, the partload grids and WST_title keep their state from call to
        /// call. A "calculation" change skips the accessory, price and partload work but still
        /// reapplies the model rules and the visibility rules.
        /// </summary>
        private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
        {
            // Local WST flag. Only the NXW_1707_CO and NXW_1904_CO cases can set it, and it
            // decides both whether WST_title is shown and whether its check is cleared further
            // down.
            var hasWST = false;

            // Scelta gas opzionale
            var hasOptionalGas = false;

            // AntivibrationKit
            var chosen = new string[12];
            // Both arrays have a fixed length of 12. After the chosen options are copied in, the
            // unused slots are padded with string.Empty instead of being left null, and the arrays
            // then go to the anti-vibration and wiring lookups.
            var wiringOptions = new string[12];

            // Titolo passato all'UserControl
            Title = config.CommercialCode;

            // Per non fare chiamate non volute a UpdateBasicInputRow
            updateOnChange = null;

            // "Alcuni modelli non hanno la modalità cooling ma riconducono le temperature ai BasicInputRow dedicati al cooling  (quali i WWMG, WM, WT, TW).
            hideCooling = (!uCalc.UnitInfo.HasCoolingMode());

            // Alcuni modelli non hanno la modalità heating
            hideHeating = (!uCalc.UnitInfo.HasHeatingMode());

            // Condenser Less?
            isCondenserLess = (uCalc.UnitInfo.Type == UnitInfos.Types.CondenserLess);

            // Water Reversibile?
            isWaterReversible = (!uCalc.UnitInfo.IsGasReversible);

            // Gas Reversibile?
            isGasReversible = uCalc.UnitInfo.IsGasReversible;

            // Heating Only?
            isHeatingOnly = uCalc.UnitInfo.Type == UnitInfos.Types.HeatOnly;

            // Recupero Parziale / Totale?
            hasPartialRecovery = config.IsValue("heat_recovery", "D");
            // Both recovery flags come from the heat_recovery option: "D" sets the partial flag
            // and "T" sets the total flag. Any other value leaves both false, which hides the
            // Recovery section further down. The NXP cases in the switch overwrite
            // hasPartialRecovery from plant_type.
            hasTotalRecovery = config.IsValue("heat_recovery", "T");

            // Modello polivalente?
            isPolyvalent = uCalc.UnitInfo.Type == UnitInfos.Types.Polyvalent;

            // Disabilitato EN14511?
            disableEN14511 = uCalc.UnitInfo.DisableEN14511;

            // Disabilita i bottone dell'envelope legend
            disableEnvelopeLegend = true;

            // Sincronizzazione dei glicoli attiva
            syncGlycols = isGasReversible;

            // Update Accessories
            if (e.FiredKey != "calculation")
            {
                // Controllo fra la lista degli accessori quale viene chiamata per il modello/codice commerciale assegnato
                BottomButtonEnable(BottomButtons.Accessories,
                                    Accessory.HasAccessories(config.UnitCode, config.CommercialCode));

                // Serve per avere la lista degli accessori associati a un certo modello
                UnitAccessories = Accessory.LoadAccessories(config.UnitCode, config.CommercialCode);

                // Prices are refreshed only for non-calculation changes, and only after
                // UnitAccessories has been reloaded for the current unit and commercial code.
                UpdatePrices();

                // EGR labels are rewritten only while the EGR control is visible. Both loops below
                // start at index 1, so the text at index 0 is never changed here.
                if (EGR.Visible)
                {

                    // Se UnitRate = 0 non vengono effettuate valutazioni (vengono mostrati solo i NOMI degli EGR)

                    if (config.UnitRateIta == 0 || config.UnitRatePartial == true)
                    {
                        // With a zero unit rate or a partial rate, each label becomes the
                        // localized option text with its "#" placeholder removed, so no price is
                        // shown and no unit calculation is run.
                        for (var i = 1; i < EGR.Value.Length; i++)
                        {
                            var value = EGR.Value[i].ToString();
                            EGR.SetItemTextByIndex(Common.ResX(Generic.ResourceManagers.Options, value).Replace("#", string.Empty), i);
                        }
                    }
                    else
                    {
                        // Se UnitData non è stato inizializzato lo faccio
                        if (UnitData == null)
                            UnitData = new sWWchiller();

                        // UnitData is created once and then reused on later calls. Its unit and
                        // commercial codes are overwritten each time so that GetUnitData computes
                        // for the current selection.
                        UnitData.UnitCode = unit_code;

                        UnitData.CommercialCode = config.CommercialCode;

                        // Vengono effettuati i calcili al fine di avere i dati corretti per UnitData
                        if (uCalc.GetUnitData(ref UnitData, false))
                        {
                            // Aggiorno il prezzo degli EGR
                            for (var i = 1; i < EGR.Value.Length; i++)
                            {
                                var value = EGR.Value[i].ToString();

                                // The price depends on the unit code, the unit rate, the
                                // compressor count from the cooling circuit of the UnitData just
                                // computed, and the EGR option value. When GetUnitData returns
                                // false this loop is skipped and the previous label texts stay as
                                // they were.
                                var price = GetEGRprice(unit_code, config.UnitRateIta, UnitData.GeneralData.CoolingCircuit.CompressorNumber, value);

                                // The "#" placeholder in the resource text is replaced by the
                                // price in parentheses. For example, a price of 120 puts " (120
                                // €)" where "#" stood.
                                EGR.SetItemTextByIndex(Common.ResX(Generic.ResourceManagers.Options, value).Replace("#", (" (" + price + " €)")), i);
                            }
                        }
                    }
                }
            }

            // Controllo il Recovery in quanto deve cambiare il preset
            if (e.FiredKey == "heat_recovery")
            {
                // The preset is reset only when heat_recovery itself fired. Every value other than
                // partial recovery, including no recovery at all, selects TotalRecovery, and the
                // section is then hidden by the visibility rule below. The NXP cases change
                // hasPartialRecovery only after this point, so for them the preset follows
                // heat_recovery and not plant_type.
                if (hasPartialRecovery)
                {
                    Recovery.Preset = BasicWWbox.Presets.PartialRecovery;
                }
                else
                {
                    Recovery.Preset = BasicWWbox.Presets.TotalRecovery;
                }
            }

            // Accessori per piastra antivibrazioni
            var i2 = 0;

            // Each chosen option code is copied into both arrays at the same index. The chosen
            // array goes to the anti-vibration kit lookup and the wiringOptions array goes to the
            // wiring-diagram lookup.
            foreach (var code in config.GetChosenOptions())
            {
                chosen[i2] = code;
                wiringOptions[i2++] = code;
            }

            // Normalizzo il costruire delle stringhe per poter validare i codici all'interno di AntiVibrationKit
            if (i2 < chosen.Length)
            {
                // Padding starts at the first unused index and runs to the end. With exactly 12
                // chosen options, i2 already equals 12 and nothing is written.
                for (; i2 < chosen.Length; i2++)
                {
                    chosen[i2] = string.Empty;
                    wiringOptions[i2] = string.Empty;
                }
            }

            // Dall'unità devono eliminare il TWIN finale
            switch (ConfigHelpers.RemoveTwinSuffix(unit_code))
            {
                // The switch uses the code with the twin suffix removed, so twin and single
                // variants share one case; a code that matches no case keeps every default set
                // above. The switch runs before the visibility rules, so the flags set here
                // (hasOptionalGas, hasWST, hideCooling, syncGlycols, disableEnvelopeLegend,
                // hasPartialRecovery) take effect in this same call.
                case "BSA_1805_60HZ_CO":
                    {
                        // Each case passes UpdateBasicInputRows its own set of rows; the rows
                        // differ from model to model, and cases without the call pass none.
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Recovery.InnerWaterOutTemperature
                            );

                        // Heating bounds are copied crosswise from Cooling. The heating inner rows
                        // take the limits of the cooling outer rows, and the heating outer rows
                        // take those of the cooling inner rows. For example, if
                        // Cooling.OuterWaterOutTemperature allows 20 to 50,
                        // Heating.InnerWaterOutTemperature gets 20 to 50. These reads come after
                        // UpdateBasicInputRows, so they see whatever bounds that call leaves.
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);

                        // The flag is applied to optionalGasChoose.Visible after the switch.
                        hasOptionalGas = true;

                        break;
                    }


                // Only the recovery inner outlet row is passed, and no Heating bounds are copied
                // for this model.
                case "BWF_1709_60HZ_CO":
                    {
                        UpdateBasicInputRows(
                            Recovery.InnerWaterOutTemperature
                            );

                        hasOptionalGas = true;

                        break;
                    }


                // Same rows as the first case, but only the heating outer rows receive the cooling
                // inner bounds, and the optional gas choice stays hidden.
                case "BXW_1804_60HZ_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Recovery.InnerWaterOutTemperature
                            );

                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                // Condenserless variant: no rows or bounds change, and only the optional gas
                // choice is enabled.
                case "HWF_CL":
                    {
                        hasOptionalGas = true;
                        break;
                    }


                case "HWF_CO":
                    {
                        UpdateBasicInputRows(
                            Recovery.InnerWaterOutTemperature
                            );

                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);

                        hasOptionalGas = true;

                        break;
                    }

                // Same rows and bounds as HWF_CO, but without the optional gas choice.
                case "HWFG_1807_CO":
                    {
                        UpdateBasicInputRows(
                            Recovery.InnerWaterOutTemperature
                            );

                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                // Passes only the cooling inner outlet row and enables the optional gas choice,
                // with no bounds copied.
                case "HWS_1603_CL":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature
                            );
                        hasOptionalGas = true;
                        break;
                    }


                case "HWS_1603_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterOutTemperature,
                            Cooling.InnerWaterOutTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        hasOptionalGas = true;

                        // Besides setting rows and bounds, this model recomputes hideCooling from
                        // NotAllowedOperatingMode, replacing the value taken from HasCoolingMode
                        // at the top. The new value feeds the Cooling, operationMode and partload
                        // logic below.
                        hideCooling = (uCalc.UnitInfo.NotAllowedOperatingMode == UnitInfos.NotAllowedOperatingModes.Cooling);
                        break;
                    }


                // Only the heating inner rows take cooling outer bounds here, and hideCooling is
                // recomputed as in HWS_1603_CO.
                case "HWS_2610_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterOutTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);

                        hideCooling = (uCalc.UnitInfo.NotAllowedOperatingMode == UnitInfos.NotAllowedOperatingModes.Cooling);
                        break;
                    }


                // Only the heating outer rows take cooling inner bounds, and hideCooling is again
                // recomputed from NotAllowedOperatingMode.
                case "HWSG_1809_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature
                            );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);

                        hideCooling = (uCalc.UnitInfo.NotAllowedOperatingMode == UnitInfos.NotAllowedOperatingModes.Cooling);
                        break;
                    }


                case "HWSG_2605_HP":
                    {
                        // Heat pump with separate glycols: glycol sync is turned off, overriding
                        // the gas-reversible default, and all four heating rows are passed.
                        syncGlycols = false;

                        UpdateBasicInputRows(
                            Heating.OuterWaterInTemperature,
                            Heating.OuterWaterOutTemperature,
                            Heating.InnerWaterInTemperature,
                            Heating.InnerWaterOutTemperature
                            );
                        break;
                    }


                // Condenserless code that passes only the cooling inner outlet row, with no bounds
                // copied.
                case "NGW_2411_CL":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature
                            );
                        break;
                    }


                case "NGW_2410_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature
                            );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                // Heat-pump code that passes one cooling row and one heating row, with no bounds
                // copied.
                case "NGW_2410_HP":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Heating.OuterWaterOutTemperature
                            );

                        break;
                    }


                case "NXP_PO":
                    {
                        // For this model the partial recovery flag comes from plant_type "2"
                        // instead of heat_recovery. Glycol sync is forced on whatever the gas
                        // reversibility.
                        hasPartialRecovery = config.IsValue("plant_type", "2");
                        syncGlycols = true;
                        break;
                    }


                case "NXP_1701_60HZ_PO":
                    {
                        hasPartialRecovery = config.IsValue("plant_type", "2");
                        // Glycol sync follows the partial-recovery flag just read from plant_type,
                        // so glycols are synced only when plant_type is "2".
                        syncGlycols = hasPartialRecovery;
                        UpdateBasicInputRows(
                           Heating.OuterWaterOutTemperature,
                           Heating.InnerWaterOutTemperature,
                           Recovery.OuterWaterOutTemperature,
                           Recovery.InnerWaterOutTemperature
                           );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Heating.OuterWaterOutTemperature.MinimumValue, Heating.OuterWaterOutTemperature.MaximumValue);
                        // Of the four bound calls here, only the heating outer inlet row takes
                        // bounds from a different row, the cooling inner inlet.
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        Recovery.OuterWaterOutTemperature.UpdateBounds(Recovery.OuterWaterOutTemperature.MinimumValue, Recovery.OuterWaterOutTemperature.MaximumValue);
                        Recovery.OuterWaterInTemperature.UpdateBounds(Recovery.OuterWaterInTemperature.MinimumValue, Recovery.OuterWaterInTemperature.MaximumValue);
                        break;
                    }


                // Both condenserless NXW codes share this case and pass only the condenserless
                // inner outlet row.
                case "NXW_1707_CL":
                case "NXW_1904_CL":
                    {
                        UpdateBasicInputRows(
                            CondenserLess.InnerWaterOutTemperature
                            );
                        break;
                    }


                case "NXW_1707_CO":
                case "NXW_1904_CO":
                    {
                        // WST is offered only when IsSizeEqualToOrLessThan accepts the configured
                        // size against "1404". For larger sizes hasWST stays false, so WST_title
                        // is hidden and unchecked below.
                        hasWST = config.IsSizeEqualToOrLessThan("1404");

                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                case "NXW_1611_60HZ_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                // Three heat-pump codes share one case that passes the cooling inner outlet row
                // and the heating outer outlet row.
                case "NXW_1707_HP":
                case "NXW_1904_HP":
                case "NXW_1611_60HZ_HP":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Heating.OuterWaterOutTemperature
                            );
                        break;
                    }


                case "TW_CO":
                    {
                        // Only the cooling envelope check is hidden; no rows, bounds or flags
                        // change.
                        Cooling.EnvelopeCheck.Visible = false;
                        break;
                    }

                case "VNC_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterInTemperature
                            );

                        // Only the heating inner rows take cooling outer bounds here; the heating
                        // outer rows keep their own.
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        break;
                    }


                case "VNC_HP":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterInTemperature
                            );
                        break;
                    }


                case "VXT_HP":
                    {
                        // Both envelope checks are hidden for this model before its two cooling
                        // outer rows are passed.
                        Cooling.EnvelopeCheck.Visible = false;
                        Heating.EnvelopeCheck.Visible = false;
                        UpdateBasicInputRows(
                            Cooling.OuterWaterInTemperature,
                            Cooling.OuterWaterOutTemperature
                            );
                        break;
                    }

                // Only the optional gas choice changes for this model.
                case "WF_1807_CL":
                    {
                        hasOptionalGas = true;

                        break;
                    }

                case "WF_1605_CO":
                    {
                        hasOptionalGas = true;

                        break;
                    }


                // Passes the cooling outer rows and the recovery inner rows. The heating inner
                // rows then take the cooling outer bounds.
                case "WFGI_2011_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterInTemperature,
                            Cooling.OuterWaterOutTemperature,
                            Recovery.InnerWaterInTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                        Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                case "WFGI_2501_60HZ_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterInTemperature,
                            Cooling.OuterWaterOutTemperature,
                            Recovery.InnerWaterInTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                        Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                // Two codes share one case that passes only the two recovery inner rows.
                case "WFN_2007_CO":
                case "WFGN_2011_CO":
                    {
                        UpdateBasicInputRows(
                            Recovery.InnerWaterInTemperature, Recovery.InnerWaterOutTemperature);
                        Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                        Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                case "WFGN_2605_HP":
                    {
                        // Same handling as HWSG_2605_HP: glycol sync off and all four heating rows
                        // passed.
                        syncGlycols = false;

                        UpdateBasicInputRows(
                            Heating.OuterWaterInTemperature,
                            Heating.OuterWaterOutTemperature,
                            Heating.InnerWaterInTemperature,
                            Heating.InnerWaterOutTemperature
                            );
                        break;
                    }


                // Passes all four cooling rows and both recovery inner rows, and copies every
                // heating row's bounds crosswise from Cooling.
                case "WFI_2011_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterInTemperature,
                            Cooling.OuterWaterOutTemperature,
                            Cooling.InnerWaterInTemperature,
                            Cooling.InnerWaterOutTemperature,
                            Recovery.InnerWaterInTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        Recovery.InnerWaterOutTemperature.UpdateBounds(Recovery.InnerWaterOutTemperature.MinimumValue, Recovery.InnerWaterOutTemperature.MaximumValue);
                        Recovery.InnerWaterInTemperature.UpdateBounds(Recovery.InnerWaterInTemperature.MinimumValue, Recovery.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                // These condenserless codes pass the condenserless outer evaporating temperature
                // row instead of a water temperature row.
                case "WFI_2106_CL":
                case "WFGI_2106_CL":
                    {
                        UpdateBasicInputRows(
                            CondenserLess.OuterEvaporatingTemperature
                            );
                        break;
                    }


                case "WMG_1603_CO":
                    {
                        // Turns the envelope legend buttons back on, since they stay disabled for
                        // every model without this assignment. setTargetCapacity is then called
                        // before the rows are passed.
                        disableEnvelopeLegend = false;
                        setTargetCapacity();
                        UpdateBasicInputRows(
                            Cooling.OuterWaterOutTemperature
                            );
                        break;
                    }


                case "WMX_1603_CO":
                    {
                        disableEnvelopeLegend = false;
                        setTargetCapacity();
                        break;
                    }


                case "WRK_1709_HP":
                case "WRK_2102_60HZ_HP":
                    {
                        UpdateBasicInputRows(
                            Heating.InnerWaterInTemperature,
                            Heating.InnerWaterOutTemperature
                            );
                        break;
                    }


                // Passes the cooling inner outlet and outer inlet rows, then copies all four
                // heating bounds crosswise from Cooling.
                case "WRL_1_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Cooling.OuterWaterInTemperature
                            );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        break;
                    }


                case "WRL_2_CO":
                case "WRL_1804_60HZ_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Cooling.OuterWaterInTemperature
                            );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        break;
                    }


                case "WRL_1_CL":
                case "WRL_2_CL":
                    {
                        UpdateBasicInputRows(
                            CondenserLess.InnerWaterOutTemperature
                            );
                        break;
                    }


                // Three heat-pump codes share one case that passes five rows across cooling and
                // heating, with no bounds copied.
                case "WRL_1_HP":
                case "WRL_2_HP":
                case "WRL_1804_60HZ_HP":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Cooling.OuterWaterInTemperature,
                            Heating.OuterWaterOutTemperature,
                            Heating.OuterWaterInTemperature,
                            Heating.InnerWaterInTemperature
                            );
                        break;
                    }


                case "WS_1603_CL":
                    {
                        hasOptionalGas = true;
                        break;
                    }


                // Copies the heating outer bounds from the cooling inner rows and enables the
                // optional gas choice.
                case "WS_1603_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature
                            );
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);


                        hasOptionalGas = true;
                        break;
                    }


                case "WS_2610_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterInTemperature,
                            Cooling.OuterWaterOutTemperature,
                            Cooling.InnerWaterInTemperature,
                            Cooling.InnerWaterOutTemperature
                            );
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                // Both codes pass the cooling outer and inner outlet rows plus the recovery inner
                // outlet row, and copy all four heating bounds crosswise.
                case "WSA_CO":
                case "WSB_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterOutTemperature,
                            Cooling.InnerWaterOutTemperature,
                            Recovery.InnerWaterOutTemperature
                            );
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        break;
                    }


                case "WSA_CL":
                case "WSB_CL":
                    {
                        UpdateBasicInputRows(
                            CondenserLess.InnerWaterOutTemperature
                            );
                        break;
                    }


                // Passes one cooling row and one heating row and enables the optional gas choice.
                case "WSH_HP":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Heating.OuterWaterOutTemperature
                            );

                        hasOptionalGas = true;
                        break;
                    }


                // This case has no braces; break ends it. It passes the recovery inner outlet row,
                // which WSH_HP does not, and leaves the optional gas choice off.
                case "WSH_2610_HP":

                    UpdateBasicInputRows(
                        Cooling.InnerWaterOutTemperature,
                        Heating.OuterWaterOutTemperature,
                        Recovery.InnerWaterOutTemperature
                        );
                    break;

                case "WTG_2104_CO":
                case "WTX_1703_CO":
                    {
                        // Enables the envelope legend and calls setTargetCapacity, without passing
                        // any rows.
                        disableEnvelopeLegend = false;
                        setTargetCapacity();
                        break;
                    }


                case "WTX_1707_60HZ_CO":
                    {
                        // Enables the legend like WTX_1703_CO, but does not call
                        // setTargetCapacity.
                        disableEnvelopeLegend = false;
                        break;
                    }


                case "WWB_1801_HP":
                case "WWB_2102_60HZ_HP":
                case "WWBG_2406_HP":
                case "WWBG_2505_60HZ_HP":
                    {
                        // Four heat-pump codes share one case: glycol sync is off and only the
                        // heating inner rows are passed.
                        syncGlycols = false;

                        UpdateBasicInputRows(
                            Heating.InnerWaterInTemperature,
                            Heating.InnerWaterOutTemperature
                            );

                        break;
                    }

                case "WWMG_2510_60HZ_CO":
                    {
                        UpdateBasicInputRows(
                            Cooling.OuterWaterOutTemperature,
                            Cooling.InnerWaterOutTemperature
                            );
                        // Copies all four heating bounds crosswise from the cooling rows after
                        // passing both cooling outlet rows.
                        Heating.OuterWaterOutTemperature.UpdateBounds(Cooling.InnerWaterOutTemperature.MinimumValue, Cooling.InnerWaterOutTemperature.MaximumValue);
                        Heating.OuterWaterInTemperature.UpdateBounds(Cooling.InnerWaterInTemperature.MinimumValue, Cooling.InnerWaterInTemperature.MaximumValue);
                        Heating.InnerWaterOutTemperature.UpdateBounds(Cooling.OuterWaterOutTemperature.MinimumValue, Cooling.OuterWaterOutTemperature.MaximumValue);
                        Heating.InnerWaterInTemperature.UpdateBounds(Cooling.OuterWaterInTemperature.MinimumValue, Cooling.OuterWaterInTemperature.MaximumValue);
                        break;
                    }


                case "WWMG_2510_60HZ_HP":
                    {
                        UpdateBasicInputRows(
                            Cooling.InnerWaterOutTemperature,
                            Heating.OuterWaterOutTemperature
                            );
                        break;
                    }
            }

            // In caso non ci fossero AntiVibrationKits allora andrà disabilitato il pulsante senza caricare il catalogo
            //

            BottomButtonEnable(BottomButtons.AntivibrationKits,
                                Generic.GetAntiVibrationKit(unit_code, chosen, ref anti_vibrations));

            // Always enabled. The diagram list is filled right after, using the unfiltered model
            // code and the wiringOptions array.
            BottomButtonEnable(BottomButtons.WiringDiagrams, true);

            // The anti-vibration lookup above and the CAD lookups below take unit_code as it is.
            // This lookup instead takes the code with the twin suffix removed, and it fills
            // wiring_diagrams through ref.
            Generic.GetWiringDiagrams(ConfigHelpers.RemoveTwinSuffix(unit_code), wiringOptions, ref wiring_diagrams);

            // The BIM and DWG buttons are enabled only when GetCadDocument returns a document for
            // this unit and option list. Each call reads the chosen options again instead of using
            // the padded arrays.
            BottomButtonEnable(BottomButtons.exportBIM,
                                    Generic.GetCadDocument(unit_code, "BIM", config.GetChosenOptions().ToArray()) != null);

            BottomButtonEnable(BottomButtons.exportDWG,
                                    Generic.GetCadDocument(unit_code, "DWG", config.GetChosenOptions().ToArray()) != null);

            // Applico le regole di GUI - in alcuni controlli ho evitato l'uso dell'OR

            operationMode.Visible = (!(isCondenserLess || hideCooling || hideHeating));

            // A checked WST hides the operation mode. WST_title is unchecked first when the model
            // has no WST, so this check reads its current state.
            if (!hasWST) WST_title.Checked = false;
            // The operationMode visibility decided here can still be changed by the polyvalent
            // block below. The final visibility also decides whether the operation mode handler is
            // called at the end.
            if (WST_title.Checked == true) operationMode.Visible = false;

            // hasOptionalGas is true only for the cases that set it in the switch; every other
            // model hides the gas combo.
            optionalGasChoose.Visible = hasOptionalGas;

            // Serve per nascondere la GUI se il modello non prevede alcun controllo del livello
            if (disableEN14511 == true || WST_title.Checked == true)
                ShowButtons &= ~BottomButtons.NoiseLevel;


            // Serve per nascondere la GUI se il modello non prevede alcun manuale tecnico
            BottomButtonEnable(BottomButtons.TechnicalDoc, Generic.hasTechnicalDocument(unit_code));

            // Mostro / Nascondo WST se il modello lo prevede
            if (hasWST)
                WST_title.Visible = true;
            else
            {
                // Hidden and unchecked together, so the Heating rule below, which reads
                // WST_title.Checked, is not affected by a check left from an earlier model.
                WST_title.Visible = false;
                WST_title.Checked = false;
            }

            // Applico le regole di GUI - in alcuni controlli ho evitato l'uso dell'OR
            Cooling.Visible = (!(isCondenserLess || hideCooling));

            // At most one of Cooling and CondenserLess is visible: a condenserless unit always
            // hides Cooling, and any other unit always hides CondenserLess.
            CondenserLess.Visible = isCondenserLess;

            // Heating is hidden when the unit has no heating mode or when WST is checked.
            Heating.Visible = (!(hideHeating || WST_title.Checked == true));

            // Uses the recovery flags as they stand after the switch, so the plant_type override
            // decides visibility for the NXP models.
            Recovery.Visible = (hasPartialRecovery || hasTotalRecovery);


            // Se non ci sono il cooling e il heating allora le operationModes vengono usate per rappresentare la modalità di funzionamento
            if (hideCooling)
                operationMode.SelectedIndex = (int)OperationModesIndex.Heating;

            // Both forced indices are set even while operationMode is hidden, since the rule above
            // hides it whenever either mode is missing. If both modes are missing, this later
            // assignment wins and Cooling is selected.
            if (hideHeating)
                operationMode.SelectedIndex = (int)OperationModesIndex.Cooling;

            // Se non è water reversibile non può provvedere ad avere un recupero parziale (desuperheater) durante la fase di cooling
            if (operationMode.SelectedIndex == (int)OperationModesIndex.Heating && hasPartialRecovery && (isWaterReversible == false))
            {
                // The warning appears when Heating is selected with partial recovery on a
                // gas-reversible unit, since isWaterReversible is the negation of IsGasReversible.
                // The mode is then switched to Both.
                MessageBox.Show(this.FindForm(), valnoLio.Selection.alert_DesuperHeaterWithCooling, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                operationMode.SelectedIndex = (int)OperationModesIndex.Both;
            }

            // Configurazione del tattare
            if (Cooling.Visible == true)
            {
                // Partload setup runs only for non-calculation changes. On a calculation change
                // the grid and HidePartload keep their previous state while Cooling is visible.
                if (e.FiredKey != "calculation")
                {
                    if (uCalc.CanPartload())
                    {
                        Cooling.HidePartload = false;
                        // isAHRI chooses between the two grid controls: PartloadBox4AHRI takes
                        // temperature ranges plus delta-T limits, while PartloadBox takes only
                        // temperature ranges.
                        if (isAHRI)
                        {
                            Cooling.PartloadBox4AHRI.IsFirstRowLocked = true;

                            // Every bound read through .Value must hold a value, or the nullable
                            // access throws. The default outer delta-T is the maximum outlet minus
                            // the maximum inlet, for example 35 minus 30 gives 5. The inner
                            // delta-T is inlet minus outlet.
                            Cooling.PartloadBox4AHRI.Setup(
                                Cooling.OuterWaterInTemperature.MinimumValue.Value,
                                 Cooling.OuterWaterInTemperature.MaximumValue.Value,
                                Cooling.InnerWaterOutTemperature.MinimumValue.Value,
                                Cooling.InnerWaterOutTemperature.MaximumValue.Value,
                                (double)(Cooling.OuterWaterOutTemperature.MaximumValue - Cooling.OuterWaterInTemperature.MaximumValue).Value,
                                uCalc.COOLING_GEO_WATER_DT_MIN,
                                uCalc.COOLING_GEO_WATER_DT_MAX,
                                (double)(Cooling.InnerWaterInTemperature.MaximumValue - Cooling.InnerWaterOutTemperature.MaximumValue).Value,
                                uCalc.COOLING_USR_WATER_DT_MIN,
                                uCalc.COOLING_USR_WATER_DT_MAX,
                                false
                                );

                            // Popola, se necessario, i dei Partload in caso non sia già stato fatto
                            if (Cooling.PartloadBox4AHRI.DataRow.Count == 0)
                            {
                                // The grid is seeded only when empty, so rows already in it
                                // survive later option changes. The single 100% row derives its
                                // inlets from the calculator's outlets and delta-Ts: with
                                // COOLING_USR_WATER_OUT 7 and COOLING_USR_WATER_DT 5, InnerWaterIn
                                // is 12. The outer inlet is the outer outlet minus its delta-T.
                                var row = new List<WaterToWaterGridRow>();
                                row.Add(new WaterToWaterGridRow()
                                {
                                    Load = 100,
                                    OuterWaterIn = uCalc.COOLING_GEO_WATER_OUT - uCalc.COOLING_GEO_WATER_DT,
                                    OuterWaterOut = uCalc.COOLING_GEO_WATER_OUT,
                                    InnerWaterIn = uCalc.COOLING_USR_WATER_OUT + uCalc.COOLING_USR_WATER_DT,
                                    InnerWaterOut = uCalc.COOLING_USR_WATER_OUT
                                });
                                // Both flows are reset to 0 only at the moment the grid is seeded.
                                Cooling.PartloadBox4AHRI.OuterWaterFlow = 0;
                                Cooling.PartloadBox4AHRI.InnerWaterFlow = 0;
                                Cooling.PartloadBox4AHRI.DataRow = row;
                            }
                        }
                        else
                        {
                            // The standard grid's Setup takes no delta-T limits; its delta-Ts are
                            // set as thermal steps when the grid is seeded.
                            Cooling.PartloadBox.Setup(
                                 Cooling.OuterWaterInTemperature.MinimumValue.Value,
                                 Cooling.OuterWaterInTemperature.MaximumValue.Value,
                                Cooling.InnerWaterOutTemperature.MinimumValue.Value,
                                Cooling.InnerWaterOutTemperature.MaximumValue.Value,
                                false
                                );

                            // Popola, se necessario, i dei Partload in caso non sia già stato fatto
                            if (Cooling.PartloadBox.DataRow.Count == 0)
                            {
                                // The seed row copies the current inlet and outlet inputs and is
                                // locked. The steps are outer out minus outer in and inner in
                                // minus inner out, so outer 30 to 35 and inner 12 to 7 give steps
                                // of 5 and 5.
                                var row = new List<WaterToWaterGridRow>();
                                row.Add(new WaterToWaterGridRow() { Load = 100, OuterWaterIn = Cooling.OuterWaterInTemperature.InputValue.Value, InnerWaterOut = Cooling.InnerWaterOutTemperature.InputValue.Value, Locked = true });
                                Cooling.PartloadBox.OuterThermalStep = Cooling.OuterWaterOutTemperature.InputValue.Value - Cooling.OuterWaterInTemperature.InputValue.Value;
                                Cooling.PartloadBox.InnerThermalStep = Cooling.InnerWaterInTemperature.InputValue.Value - Cooling.InnerWaterOutTemperature.InputValue.Value;
                                Cooling.PartloadBox.DataRow = row;
                            }
                        }
                    }
                    else
                    {
                        Cooling.HidePartload = true;
                    }
                }
            }
            else
            {
                Cooling.HidePartload = true;
            }

            // Heating partload follows the cooling pattern. Both branches below need CanPartload
            // and split only on gas reversibility; if CanPartload is false, the partload is
            // hidden.
            if (Heating.Visible == true)
            {
                if (e.FiredKey != "calculation")
                {
                    if (isGasReversible && uCalc.CanPartload())
                    {
                        Heating.HidePartload = false;
                        if (isAHRI)
                        {
                            Heating.PartloadBox4AHRI.IsFirstRowLocked = true;

                            // Heating delta-Ts run the other way from cooling: outer inlet minus
                            // outlet and inner outlet minus inlet, both taken from the maximum
                            // bounds.
                            Heating.PartloadBox4AHRI.Setup(
                                Heating.OuterWaterInTemperature.MinimumValue.Value,
                                 Heating.OuterWaterInTemperature.MaximumValue.Value,
                                Heating.InnerWaterOutTemperature.MinimumValue.Value,
                                Heating.InnerWaterOutTemperature.MaximumValue.Value,
                                (double)(Heating.OuterWaterInTemperature.MaximumValue - Heating.OuterWaterOutTemperature.MaximumValue).Value,
                                uCalc.HEATING_GEO_WATER_DT_MIN,
                                uCalc.HEATING_GEO_WATER_DT_MAX,
                                (double)(Heating.InnerWaterOutTemperature.MaximumValue - Heating.InnerWaterInTemperature.MaximumValue).Value,
                                uCalc.HEATING_USR_WATER_DT_MIN,
                                uCalc.HEATING_USR_WATER_DT_MAX,
                                false
                                );

                            // Popola, se necessario, i dei Partload in caso non sia già stato fatto
                            if (Heating.PartloadBox4AHRI.DataRow.Count == 0)
                            {
                                // Heating seed row: the outer inlet is the outlet plus its
                                // delta-T, and the inner inlet is the outlet minus its delta-T.
                                // For example, HEATING_USR_WATER_OUT 45 with HEATING_USR_WATER_DT
                                // 5 gives InnerWaterIn 40.
                                var row = new List<WaterToWaterGridRow>();
                                row.Add(new WaterToWaterGridRow()
                                {
                                    Load = 100,
                                    OuterWaterIn = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT,
                                    OuterWaterOut = uCalc.HEATING_GEO_WATER_OUT,
                                    InnerWaterIn = uCalc.HEATING_USR_WATER_OUT - uCalc.HEATING_USR_WATER_DT,
                                    InnerWaterOut = uCalc.HEATING_USR_WATER_OUT
                                });
                                Heating.PartloadBox4AHRI.OuterWaterFlow = 0;
                                Heating.PartloadBox4AHRI.InnerWaterFlow = 0;
                                Heating.PartloadBox4AHRI.DataRow = row;
                            }
                        }
                        else
                        {
                            Heating.PartloadBox.Setup(
                                 Heating.OuterWaterInTemperature.MinimumValue.Value,
                                 Heating.OuterWaterInTemperature.MaximumValue.Value,
                                Heating.InnerWaterOutTemperature.MinimumValue.Value,
                                Heating.InnerWaterOutTemperature.MaximumValue.Value,
                                false
                                );
                            // Popola, se necessario, i dei Partload in caso non sia già stato fatto
                            if (Heating.PartloadBox.DataRow.Count == 0)
                            {
                                var row = new List<WaterToWaterGridRow>();
                                row.Add(new WaterToWaterGridRow() { Load = 100, OuterWaterIn = Heating.OuterWaterInTemperature.InputValue.Value, InnerWaterOut = Heating.InnerWaterOutTemperature.InputValue.Value, Locked = true });
                                // Heating steps are outer in minus outer out and inner out minus
                                // inner in, so outer 10 to 7 and inner 40 to 45 give 3 and 5.
                                Heating.PartloadBox.OuterThermalStep = Heating.OuterWaterInTemperature.InputValue.Value - Heating.OuterWaterOutTemperature.InputValue.Value;
                                Heating.PartloadBox.InnerThermalStep = Heating.InnerWaterOutTemperature.InputValue.Value - Heating.InnerWaterInTemperature.InputValue.Value;
                                Heating.PartloadBox.DataRow = row;
                            }
                        }
                    }
                    else if ((isGasReversible == false) && uCalc.CanPartload())
                    {
                        // Water-reversible branch. Its AHRI path matches the gas-reversible one,
                        // and only the seed row of the standard grid differs.
                        Heating.HidePartload = false;
                        if (isAHRI)
                        {
                            Heating.PartloadBox4AHRI.IsFirstRowLocked = true;

                            Heating.PartloadBox4AHRI.Setup(
                                Heating.OuterWaterInTemperature.MinimumValue.Value,
                                 Heating.OuterWaterInTemperature.MaximumValue.Value,
                                Heating.InnerWaterOutTemperature.MinimumValue.Value,
                                Heating.InnerWaterOutTemperature.MaximumValue.Value,
                                (double)(Heating.OuterWaterInTemperature.MaximumValue - Heating.OuterWaterOutTemperature.MaximumValue).Value,
                                uCalc.HEATING_GEO_WATER_DT_MIN,
                                uCalc.HEATING_GEO_WATER_DT_MAX,
                                (double)(Heating.InnerWaterOutTemperature.MaximumValue - Heating.InnerWaterInTemperature.MaximumValue).Value,
                                uCalc.HEATING_USR_WATER_DT_MIN,
                                uCalc.HEATING_USR_WATER_DT_MAX,
                                false
                                );

                            // Popola, se necessario, i dei Partload in caso non sia già stato fatto
                            if (Heating.PartloadBox4AHRI.DataRow.Count == 0)
                            {
                                var row = new List<WaterToWaterGridRow>();
                                row.Add(new WaterToWaterGridRow()
                                {
                                    Load = 100,
                                    OuterWaterIn = uCalc.HEATING_GEO_WATER_OUT + uCalc.HEATING_GEO_WATER_DT,
                                    OuterWaterOut = uCalc.HEATING_GEO_WATER_OUT,
                                    InnerWaterIn = uCalc.HEATING_USR_WATER_OUT - uCalc.HEATING_USR_WATER_DT,
                                    InnerWaterOut = uCalc.HEATING_USR_WATER_OUT
                                });
                                Heating.PartloadBox4AHRI.OuterWaterFlow = 0;
                                Heating.PartloadBox4AHRI.InnerWaterFlow = 0;
                                Heating.PartloadBox4AHRI.DataRow = row;
                            }
                        }
                        else
                        {
                            Heating.PartloadBox.Setup(
                                 Heating.OuterWaterInTemperature.MinimumValue.Value,
                                 Heating.OuterWaterInTemperature.MaximumValue.Value,
                                Heating.InnerWaterOutTemperature.MinimumValue.Value,
                                Heating.InnerWaterOutTemperature.MaximumValue.Value,
                                false
                                );
                            // Popola, se necessario, i dei Partload in caso non sia già stato fatto
                            if (Heating.PartloadBox.DataRow.Count == 0)
                            {
                                var row = new List<WaterToWaterGridRow>();
                                // Unlike the gas-reversible branch, this seed row fills
                                // OuterWaterIn from the heating inner inlet row and InnerWaterOut
                                // from the heating outer outlet row. The thermal steps are
                                // computed the same way as there.
                                row.Add(new WaterToWaterGridRow() { Load = 100, OuterWaterIn = Heating.InnerWaterInTemperature.InputValue.Value, InnerWaterOut = Heating.OuterWaterOutTemperature.InputValue.Value, Locked = true });
                                Heating.PartloadBox.OuterThermalStep = Heating.OuterWaterInTemperature.InputValue.Value - Heating.OuterWaterOutTemperature.InputValue.Value;
                                Heating.PartloadBox.InnerThermalStep = Heating.InnerWaterOutTemperature.InputValue.Value - Heating.InnerWaterInTemperature.InputValue.Value;
                                Heating.PartloadBox.DataRow = row;
                            }
                        }
                    }

                    else
                    {
                        // Neither branch applies when CanPartload is false, so the heating
                        // partload is hidden.
                        Heating.HidePartload = true;
                    }

                    // Reached only on non-calculation changes with Heating shown and Cooling
                    // hidden; RemoveFlowAsCooling is then called on the heating section.
                    if (!Cooling.Visible)
                    {
                        Heating.RemoveFlowAsCooling();
                    }
                }
            }
            else
            {
                Heating.HidePartload = true;
            }

            if (isPolyvalent)
            {
                // Polyvalent units call RemoveFlowAsCooling and relabel the recovery section on
                // every call, whatever key fired.
                Heating.RemoveFlowAsCooling();
                Recovery.title.Text = valnoLio.Selection.DHWside; // "Titolo del recupero parziale
                if (hasPartialRecovery)
                {
                    Recovery.OuterLabel.Visible = true;
                    Recovery.InnerLabel.Visible = true;
                    Recovery.OuterWaterOutTemperature.Visible = true;
                    Recovery.OuterCalculationMethod.Visible = true;
                    // The outer inlet row and the outer flow row exclude each other:
                    // OuterCalculationMethod index 0 shows the inlet temperature and index 1 shows
                    // the flow. Any other index hides both.
                    Recovery.OuterWaterInTemperature.Visible = (Recovery.OuterCalculationMethod.SelectedIndex == 0);
                    Recovery.OuterWaterFlow.Visible = (Recovery.OuterCalculationMethod.SelectedIndex == 1);
                    Recovery.OuterGlycol.Visible = true;
                }
                if (operationMode.Visible)
                {
                    // A polyvalent unit is put in Both mode with the combo hidden, so the handler
                    // call below is skipped for it.
                    operationMode.SelectedIndex = (int)OperationModesIndex.Both;
                    operationMode.Visible = false; // forzo solo riscaldamento in caso sia polivalente
                }

            }

            // operationMode_ItemChanged is called directly with a SelectedItem built from the
            // combo's current index, text and value. This passes the mode chosen or forced above
            // to the handler on every call where the combo is visible.
            if (operationMode.Visible)
                operationMode_ItemChanged(operationMode,
                            new BasicComboRow.SelectedItem()
                            {
                                NewIndex = operationMode.SelectedIndex,
                                NewText = operationMode.SelectItem,
                                NewValue = operationMode.SelectedValue
                            });

            // Assegnamento dei glicoli

            UpdateGlycolCombos(Cooling.Visible == true ? Generic.eCalcWhere.WATERCOOL : Generic.eCalcWhere.GASCOOL, false);

            // Glycol combos are updated last, once visibility is final: WATERCOOL when Cooling is
            // shown and GASCOOL otherwise, then RECOVERY only when the recovery section is
            // visible.
            if (Recovery.Visible)
                UpdateGlycolCombos(Generic.eCalcWhere.RECOVERY, false);
        }
    }
}

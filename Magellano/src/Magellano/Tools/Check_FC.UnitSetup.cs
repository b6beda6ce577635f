/*
 * Fills a fan coil unit's selection combos in cascade and then prepares the chosen unit for
 * calculation. Plant type feeds the size list, size feeds the versions, and all three (or the
 * configurator's options) feed the application list. So LoadPlantTypes, LoadSizes, LoadVersions
 * and LoadApplication must run in that order. Each combo takes its index from the preset
 * comboIndexes first, then from the first stored performance result, then from its previous
 * selection. SetupUnit reads the selected application to pick the drawing, nominal data and
 * performance rows. UpdateOptions needs those rows to build accessories, prices and the ducted
 * airflow inputs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Aldenex.RalvaNo;
using Aldenex.Configurator;
using static Aldenex.Configurator.ConfigHelpers;
using Aldenex.Utilities;
using zentaVio;
using valnoLio;
using static Aldenex.RalvaNo.PerformanceCalculator;
using UnitsConversion;
using Accessory = Aldenex.Configurator.ConfigHelpers.Accessory;

namespace Magellano.Tools {
	using Selection = valnoLio.Selection;
	public  partial class Check_FC: BackPanel {

		/// <summary>
		/// Builds the plant type combo, whose selected value is read by every later loader. Managed
		/// plants get their list from the commercial code. When both coil options are "0", 4T_RX is
		/// dropped, 2T_RX is dropped too unless there is an electric heater, and the combo is
		/// shown; otherwise it stays hidden.
		/// </summary>
		private void LoadPlantTypes() {
			List<string> codes;
			List<string> labels=new List<string>();
			List<string> tags=new List<string>();
			int selected=0;
			if (this.isPlantManaged) {
				codes=UnitVersion.GetPlantListByCommercialCode(config.CommercialCode, this.powerSupply);
				// The removals edit the same list that the index logic below checks with Contains,
				// so the selected index follows what was removed.
				if (config.IsValue("coil", "0") && config.IsValue("extra_coil", "0")) {
					if (!hasElectricHeater) {
						codes.Remove("2T_RX");
					}
					codes.Remove("4T_RX");
					PlantType.Visible = true;
				} else {
					PlantType.Visible = false;
				}
			} else {
				codes=UnitVersion.GetPlantListByUnitCode(this.unit_code, this.powerSupply);
			}
			foreach (string s in codes) {
				tags.Add(s);
				if (s=="2T") { labels.Add(Selection.PlantType_2pipes); continue; }
				if (s=="2T_RX") { labels.Add(Selection.PlantType_2pipesAndRX); continue; }
				if (s=="4T") { labels.Add(Selection.PlantType_4pipes); continue; }
				if (s=="4T_RX") { labels.Add(Selection.PlantType_4pipesAndRX); continue; }
			}
			// The room's pipe system picks the starting index; any pipe type not listed here
			// leaves index 0.
			switch(this.room.systemPipesType) {
				case UnitSystemPipesType.TwoPipe: selected=0; break;				
				case UnitSystemPipesType.TwoPipeResistance: selected=1; break;
				// The index assumes the combo lists 2T, 2T_RX, 4T, 4T_RX in this order; when 2T_RX
				// was removed, the four-pipe entries move up one slot.
				case UnitSystemPipesType.FourPipe: selected=codes.Contains("2T_RX") ? 2 : 1; break;
				case UnitSystemPipesType.FourPipeResistance: selected=codes.Contains("2T_RX") ? 3 : 2; break;
			}
			PlantType.Setup(labels.ToArray(), tags.ToArray(), selected);
		}

		/// <summary>
		/// Rebuilds the size combo for the unit and selected plant type. Index priority is:
		/// comboIndexes[0], then the trimmed size of the first performance result, then the
		/// previous value re-found in the new list. A missing value gives IndexOf -1.
		/// </summary>
		private void LoadSizes() {
			List<string> codes;
			int selectedIndex;
			// The previous value and index are read before Setup replaces the items.
			string val=UnitSizeLabel.SelectedValue==null? null : UnitSizeLabel.SelectedValue.ToString();
			selectedIndex=UnitSizeLabel.SelectedIndex;

			codes=UnitVersion.GetSizeList(this.unit_code, PlantType.SelectedValue.ToString(), this.powerSupply);
			if (this.comboIndexes!=null) {
				selectedIndex=this.comboIndexes[0];
			} else if (performanceResults.Count>0) {
				selectedIndex=codes.IndexOf(performanceResults[0].unitSetPerformance.unit.size.Trim());
			} else if (codes.Count!=UnitSizeLabel.Items.Length) {
				selectedIndex=val==null? -1 : codes.IndexOf(val);
			}
			UnitSizeLabel.Setup(codes.ToArray(), selectedIndex);
		}
		/// <summary>
		/// Rebuilds the version combo from the selected size and plant type. Without preset
		/// indexes, the previous version value is used, and a stored performance result overrides
		/// it; with presets, comboIndexes[1] is used.
		/// </summary>
		private void LoadVersions() {
			List<string> codes;
			List<string> labels=new List<string>();
			List<object> tags=new List<object>();
			int selectedIndex=0;

			codes=UnitVersion.GetVersionList(this.unit_code, UnitSizeLabel.SelectedValue.ToString(), PlantType.SelectedValue.ToString(),this.powerSupply);
			if (this.comboIndexes==null) {
				if (VersionLabel.SelectedIndex != -1) {
					selectedIndex=codes.IndexOf(VersionLabel.SelectedValue.ToString());
				}
				if (performanceResults.Count>0) {
					selectedIndex=codes.IndexOf(performanceResults[0].unitSetPerformance.unit.version.Trim());
				}
			} else {
				selectedIndex=comboIndexes[1];
			}
			// A value not found by IndexOf (-1) falls back to the first version.
			if ((selectedIndex<0) | (selectedIndex>codes.Count)) selectedIndex=0;
			// The combo is hidden when the unit has no versions for this size and plant.
			VersionLabel.Visible=codes.Count!=0;
			foreach (string s in codes) {
				// The description key is the unit code plus "_" plus the version, with an empty
				// version written as "°". For example, unit FCZ with version "" looks up "FCZ_°",
				// and the label starts with the standard version text.
				labels.Add(BuildDescVersionItem(this.unit_code+"_"+(s=="" ? "°" : s), s));
				tags.Add(s);
			}
			VersionLabel.Setup(labels.ToArray(), tags.ToArray(), selectedIndex);
		}
		/// <summary>
		/// Rebuilds the application combo. An explicit sizeMoving index wins over everything else.
		/// Configured units are searched by the pattern from BuildSearchableItem and by the short
		/// version; others are searched by size, version and plant type.
		/// </summary>
		private void LoadApplication(int sizeMoving=-1) {
			List<UnitVersion.VersionInfo> codesInfo;
			List<string> labels=new List<string>();
			List<UnitVersion.VersionInfo> tags=new List<UnitVersion.VersionInfo>();
			int selectedIndex=0;

			if (this.hasConfig) {
				//params: unit_code, searchable_model, short_version, piping_type, power supply
				codesInfo=UnitVersion.GetApplicationList(this.unit_code, BuildSearchableItem(), GetShortVersion(), isPlantManaged && !PlantType.Visible ?  null : PlantType.SelectedValue.ToString(), powerSupply);
			} else {
				codesInfo=UnitVersion.GetApplicationListForNonConfigured(this.unit_code, UnitSizeLabel.SelectedValue.ToString(), VersionLabel.SelectedValue.ToString(), PlantType.SelectedValue.ToString(), this.powerSupply);
			}
			if (sizeMoving!=-1) {
				selectedIndex=sizeMoving;
			} else if (this.comboIndexes==null) {
				if (ApplicationLabel.SelectedIndex != -1) {
					selectedIndex=codesInfo.IndexOf((UnitVersion.VersionInfo)ApplicationLabel.SelectedValue);
				}
				// The first application whose five item codes and ducted flag match the stored
				// result is chosen; if none matches, the loop ends at Count and the range check
				// below resets it to 0.
				if (performanceResults.Count>0) {
					selectedIndex=0;
					// search the index of item inside the current unit (or out of it when not set) on performance results
					for (; selectedIndex<codesInfo.Count; selectedIndex++) {
						if (performanceResults[0].unitSetPerformance.unit.item.Trim()==codesInfo[selectedIndex].codes[0] &&
							performanceResults[0].unitSetPerformance.unit.item_2.Trim()==codesInfo[selectedIndex].codes[1] &&
							performanceResults[0].unitSetPerformance.unit.item_3.Trim()==codesInfo[selectedIndex].codes[2] &&
							performanceResults[0].unitSetPerformance.unit.item_4?.Trim()==codesInfo[selectedIndex].codes[3] &&
							performanceResults[0].unitSetPerformance.unit.item_5.Trim()==codesInfo[selectedIndex].codes[4] &&
							((performanceResults[0].unitSelection.installationType==UnitInstallationType.Ducted && codesInfo[selectedIndex].IsDucted) || 
							(performanceResults[0].unitSelection.installationType!=UnitInstallationType.Ducted && !codesInfo[selectedIndex].IsDucted))
						   ) break;
					}
				}
			} else {
				selectedIndex=comboIndexes[2];
			}
			if ((selectedIndex<0) | (selectedIndex>=codesInfo.Count)) selectedIndex=0;
			// dedup FCY to unilate recycles
			if (unit_code.StartsWith("FCY")) {
				// The selected plant type is captured before collapsing so the same plant can be
				// re-selected afterwards; preset or sizeMoving indexes are applied to the
				// collapsed list as given.
				string selectedPlant=(sizeMoving==-1 && this.comboIndexes==null && codesInfo.Count>0) ? codesInfo[selectedIndex].plantType : null;
				// The blanking writes into each entry's codes array in place, so the change is
				// visible in every list sharing those entries.
				codesInfo=codesInfo.DistinctBy(p => p.plantType).Select(c => {c.codes[3]=string.Empty; return c;}).ToList();
				if (selectedPlant!=null) selectedIndex=codesInfo.FindIndex(p => p.plantType==selectedPlant);
			}
			foreach (UnitVersion.VersionInfo i in codesInfo) {
				tags.Add(i);
				string description;
				// The label starts with the ducted or standard text and appends each non-empty
				// code from position 1 on. For example, codes ["A","B","","",""] give "standard +
				// B (B's description)", and code 0 never appears.
				if (i.installation=="DUCT") {
					description=Selection.UnitInstallationType_Ducted;
				} else {
					description=Selection.Version_Standard;
				}
				for (int good=1; good < i.codes.Length; good++) {
					if (!string.IsNullOrEmpty(i.codes[good])) {
						description+=string.Format(" + {0} ({1})", i.codes[good], BuildDescAccessory(i.codes[good]));
					}
				}
				labels.Add(description);
			}
			ApplicationLabel.Setup(labels.ToArray(), tags.ToArray(), selectedIndex);
		}
		/// <summary>
		/// Sets the title, drawing, nominal conditions and performance rows for the selected
		/// application. It throws when the application list is empty or when no performance rows
		/// match. The per-unit switch may override the drawing, the water temperatures, the
		/// certifications or the version code used for the query.
		/// </summary>
		private void SetupUnit() {
			string myVersion;
			if (this.hasConfig) {
				myVersion=config.GetKey("size");
				Title=config.CommercialCode;
			} else {
				myVersion=UnitSizeLabel.SelectedValue.ToString();
				Title=this.unit_shortName + myVersion + GetShortVersion();
			}
			this.selectionNote=string.Empty;
			if (ApplicationLabel.Items.Length==0) {
				Logger.WriteLine(string.Format("FC: no row with unit {0}", Title), true);
				throw new Exception("Unit data not found!");
			}			
			Aldenex.Utilities.UnitVersion.VersionInfo item=(Aldenex.Utilities.UnitVersion.VersionInfo)this.ApplicationLabel.SelectedValue;
			// Position 3 of the codes is the version used in the performance query unless the FCY
			// branch replaces it.
			string vers=item.codes[3];
			// Nominal data is reset on every call so overrides from a previous unit do not carry
			// over.
			nominal_data = NominalDatas.Default;
			if (item.WithoutHousing) {
				unitDrawing="Ducted.jpg";
			} else {
				unitDrawing="VerticalHousing.jpg";
			}
			switch (unit_code) {
				case "FCL":
				case "FCL_60HZ_SA":
				case "FCLI":
				case "FCLI_60HZ_US":
					// The cassette drawing replaces the housing-based choice made just above.
					unitDrawing="Cassette.jpg"; break;
				case "FCS":
					nominal_data.coolWaterIn=13;
					nominal_data.coolWaterOut=18;
					break;
				case "FCW":
				case "FCW_60HZ_US":
					unitDrawing="Wall.jpg"; break;
				case "FCY":
				case "FCYI":
					// The flange control is not re-initialised during a calculation. A saved
					// flange pattern is restored from unitExtras[0], the slot UpdateExtras writes.
					if (!this.isCalculating) {
						this.flangeConfig.Visible=true;
						this.flangeConfig.UpdateUnit(this.config.engine);
						if (this.unitExtras.Count()>0 && this.unitExtras[0] is int[]) {
							// attempt to set the intial config
							this.flangeConfig.FlangesPattern=(int[])this.unitExtras[0];
						}
						
					}
					// For version U, one recycle on either side gives open_one. For size 3 or
					// smaller, open_one is chosen when both sides have exactly one recycle or when
					// the counts differ, for example delivery 2 and suction 1. Delivery 2 and
					// suction 2 stay open_all.
					vers="open_all";
					if (config.IsValue("version", "U")) {
						if (flangeConfig.DeliveryRecycles==1 || flangeConfig.SuctionRecycles==1) {
							vers="open_one";
						}
					} else if (config.IsSizeEqualToOrLessThan("3")) {
						if (flangeConfig.DeliveryRecycles == 1 && flangeConfig.SuctionRecycles == 1) {
							vers="open_one";
						}
						if (flangeConfig.DeliveryRecycles!=flangeConfig.SuctionRecycles) {
							vers="open_one";
						}
					}
					break;
				case "FCZ":
				case "FCZ_60HZ_SA":
				case "FCZI":
				case "FCZI_60HZ_SA":
				case "FCZ_H":
				case "FCZI_H":
					// Sizes whose value ends in "2" lose the EUROVENT certification.
					if (myVersion.EndsWith("2")) Certifications=Generic.RemoveCertification(Certifications,"EUROVENT");
					break;
				case "FCZS":
				case "FCZSI":
					nominal_data.coolWaterIn=13;
					nominal_data.coolWaterOut=18;
					break;
				case "NEX":
					unitDrawing="NEX.jpg";
					break;
				case "UL":					
					if (GetShortVersion()=="R" | GetShortVersion()=="RI") {
						selectionNote=Selection.note_OR_heatingMode;
					}
					break;
				case "TA":
					if (GetShortVersion().StartsWith("V")) {
						unitDrawing="TA_V.jpg";
					} else {
						unitDrawing="TA_H.jpg";
					}
					break;
				case "VEC":
					unitDrawing="VEC.jpg";
					break;
				case "VED":
				case "VED_60HZ_US":
					if (myVersion.EndsWith("2")) Certifications=Generic.RemoveCertification(Certifications,"EUROVENT");
					break;
			}
			// The query uses codes 0, 1, 2 and 4 of the selection, the possibly overridden
			// version, and the ducted flag.
			this.unitPerformances=this.dbManager.GetUnitPerformance(item.codes[0], item.codes[1], item.codes[2], vers, item.codes[4], item.IsDucted);
			if (this.unitPerformances.Count==0) {
				Logger.WriteLine(string.Format("FC: no performances with versions {0} - {1} - {2} - {3} - {4} and isDucted {5}", item.codes[0], item.codes[1], item.codes[2], vers, item.codes[4], item.IsDucted), true);
				throw new Exception("Unit not found!");
			}
			// Default temperatures are written only on first load with no stored results, so
			// values entered by the user or restored from results are kept.
			if ( !this.isLoaded && performanceResults.Count==0) {
				this.Cooling.AirTemperature.InputValue=this.nominal_data.coolAirTempDB;
				this.Cooling.WetAirTemperature.InputValue=this.nominal_data.coolAirTempWB;
				this.Cooling.WaterInTemperature.InputValue=this.nominal_data.coolWaterIn;
				this.Cooling.WaterOutTemperature.InputValue=this.nominal_data.coolWaterOut;
				this.Heating.AirTemperature.InputValue=this.nominal_data.heatAirTemp;
				this.Heating.WaterInTemperature.InputValue=this.nominal_data.heatWaterIn;
				this.Heating.WaterOutTemperature.InputValue=this.nominal_data.heatWaterOut;
			}

			// This runs after the inputs above are filled, so for 4T the 65/55 heating water
			// values feed CalculateNominalPowers while the heating input fields keep the values
			// set before.
			if (((UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).plantType=="4T") {
				this.nominal_data.showHeat70=false;
				this.nominal_data.heatWaterIn=65;
				this.nominal_data.heatWaterOut=55;
			}
			this.CalculateNominalPowers();
			// For ducted units, the sound pressure control is shown when the user's IsFunzionario
			// check passes or the user is in an EU country other than "it". It is disabled while
			// the SoundPressure bottom button is off.
			if (item.IsDucted) {
				if (MySession.Current.User.IsFunzionario() || (Generic.CountryInfo.isEuropeanUnion && MySession.Current.User.Country.ToLower()!="it")) {
					this.soundFucker.Visible=true;
					if (!BottomButtonState(BottomButtons.SoundPressure)) {
						this.soundFucker.Enabled=false;
					}
				}
			}
		}
		/// <summary>
		/// Refreshes accessories first, because UpdatePrices lists the selected accessories. It
		/// reads unitPerformances[0], so SetupUnit must have run. Ducted units keep the entered
		/// airflow or start from the minimum. A pending resetAirData switches once to the nominal
		/// airflow and, when non-zero, the nominal head.
		/// </summary>
		private void UpdateOptions() {
			bool isDucted=((UnitVersion.VersionInfo)this.ApplicationLabel.SelectedValue).IsDucted;
			UpdateAccessories();
			UpdatePrices();
			if (isDucted) {
				double airFlowValue;
				airFlowValue=FanData_AirFlow.InputValue.HasValue ? FanData_AirFlow.InputValue.Value : unitPerformances[0].airFlowMin;
				if (resetAirData) {
					resetAirData=false;
					airFlowValue=unitPerformances[0].cool.nominalAirFlow;
					if (unitPerformances[0].prevalenceNominal!=0) {
						FanData_Heads.InputValue=unitPerformances[0].prevalenceNominal;
					}
				}
				FanData_AirFlow.Setup(airFlowValue, unitPerformances[0].airFlowMin,unitPerformances[0].airFlowMax, Common.GetMemberName<UnitsConversion.Unit.FlowRate>(() => Generic.AldenexSystem.AirFlow));
				GroupVentilation.Visible=true;
				GroupVentilation.SelectedIndex=0;
				// The handler is called directly so the first ventilation group is applied without
				// a user event.
				GroupVentilation_ValueChanged(null, null);
			} else {
				GroupVentilation.Visible=false;
				FanData_AirFlow.Visible=false;
				FanData_Heads.Visible=false;
			}
			
			BottomButtonEnable(BottomButtons.TechnicalDoc, Generic.hasTechnicalDocument(unit_code));
		}

		/// <summary>
		/// For configured units, the short version joins the chosen options, skipping positions
		/// whose finder is "#" and empty choices. For example, chosen options "2", "U", "A" with
		/// finders "_", "#", "_" give "2A". Unconfigured units return the selected application's
		/// version, or an empty string when there are no applications.
		/// </summary>
		private string GetShortVersion() {
			if (ApplicationLabel.Items.Length==0 || hasConfig) {
				if (!hasConfig) {
					return string.Empty;
				}
				// from configured unit
				string[] chosens=config.GetChosenOptions().ToArray();
				for (int i=0; i<config.Finders.Length; i++) {
					if (config.Finders[i] == "#") {
						chosens[i]=string.Empty;
					}
				}
				return String.Join("", chosens.Where(o => !string.IsNullOrEmpty(o)).ToArray());
			} else {
				// from flat unit
				return ((UnitVersion.VersionInfo)this.ApplicationLabel.SelectedValue).version;
			}
		}
		// generate [ABC%] for use with plant type porpourses, null when not configured
		private string BuildSearchableItem() {
			// Unconfigured units return null, which lets LoadApplication use the non-configured
			// search.
			if (!this.hasConfig) {
				return null;
			}
			// Without "_" finders, the exact commercial code is used instead of a pattern.
			if (!config.Finders.Contains("_")) {
				// return specific commercial code
				return config.CommercialCode;
			}
			string[] chosens=config.GetChosenOptions().ToArray();
			// Positions marked "_" keep the user's choice. A choice that differs from its finder
			// is replaced by the engine's default option for the current size. The result is the
			// short name, the joined options and a trailing "%", for example "FCZ2U%".
			for (int i=0; i<config.Finders.Length; i++) {
				// set the value if we don't find one
				if (config.Finders[i]!="_" && config.Finders[i]!=chosens[i]) {
					// any choice would been good (out of requested power supply) we use the default
					chosens[i]=config.engine.Options[i][config.engine.ConfigData.DefaultValue(config.SizeIndex, i)];
				}
			}
			return string.Format("{0}{1}%", this.UnitShortName, string.Join("", chosens.Where(o => !string.IsNullOrEmpty(o)).ToArray()));
		}
		/// <summary>
		/// Looks up the feature definition for the reference name, splits its text on spaces into
		/// tags, and translates each tag through the label table. Any exception clears the words so
		/// only the version name is returned. An empty reference returns an empty string.
		/// </summary>
		private string BuildDescVersionItem(string reference_name, string version_name, string language=null) {
			List<string> words=new List<string>();
			if (language==null) language=MySession.Current.oLang.Application;
			if (reference_name==string.Empty) return string.Empty;
			if (version_name==string.Empty) version_name=Selection.Version_Standard;
			try {
				DataTable tableFeatureAssociations=ConfigHelpers.GetConfiguratorTable("FEATURE_DEFINITION", reference_name);
				if (tableFeatureAssociations.Rows.Count>0) {
					foreach (string words_tag in tableFeatureAssociations.Rows[0]["Text"].ToString().Split(new []{' '}, StringSplitOptions.RemoveEmptyEntries)) {
						words.Add(ConfigHelpers.GetConfiguratorTable("FEATURE_LABEL", words_tag, language).Rows[0]["Text"].ToString());
					}
				}
			} catch {
				words.Clear();
			}
			if (words.Count==0) {
				return version_name;
			} else {
				return version_name+" - "+string.Join(", ", words.ToArray());
			}
		}
		/// <summary>
		/// Keeps the flange pattern in unitExtras[0]. It is replaced there when slot 0 already
		/// holds an int[]; otherwise it is inserted in front of the other extras. Unconfigured
		/// units are skipped, and an invalid flange configuration throws.
		/// </summary>
		private void UpdateExtras() {
			if (!hasConfig) {
				return;
			}
			if (!this.flangeConfig.IsValid){
				throw new Exception("invalid flange configuration");
			}
			if (unitExtras.Count()==0) {
				unitExtras.Add(flangeConfig.FlangesPattern);
			} else {
				if (unitExtras[0] is int[]) {
					unitExtras[0]=flangeConfig.FlangesPattern;
				} else {
					unitExtras.Insert(0, flangeConfig.FlangesPattern);
				}
			}
		}

		/// <summary>
		/// Sets the unit price row and one row per selected accessory. Configured units take the
		/// rate from the configurator; others take it from the first performance row, chosen by the
		/// Italian or foreign price list. A missing rate counts as 0 and greys the row. IsPartial
		/// is reset first and then ORed with every missing rate.
		/// </summary>
		private void UpdatePrices() {
			double unitRate;
			bool unitGreyed;
			UnitPriceGrid.IsPartial=false;
			if (unitPerformances == null || unitPerformances.Count == 0){
				return;
			}
			if (hasConfig) {
				unitGreyed=config.UnitRatePartial;
				unitRate = Settings.Prices.Which == Generic.IndexNumbers.Italy
					? config.UnitRateIta
					: config.UnitRateExp;
			} else {
				if (Settings.Prices.Which == Generic.IndexNumbers.Italy) {
					unitGreyed=!unitPerformances[0].units[0].rateItaly.HasValue;
					unitRate=unitPerformances[0].units[0].rateItaly.GetValueOrDefault();
				} else {
					unitGreyed=!unitPerformances[0].units[0].rateForeign.HasValue;
					unitRate=unitPerformances[0].units[0].rateForeign.GetValueOrDefault();
				}
			}
			// Rows for accessories no longer selected are removed before the current rows are
			// written.
			UnitPriceGrid.CleanOrphans(Accessory.GetNameList(Accessory.GetSelected(UnitAccessories)).ToArray());
			UnitPriceGrid.IsPartial=unitGreyed;
			UnitPriceGrid.Row("unit", unitPerformances[0].units[0].item.Trim(),1, 1, false, false, unitRate, 0, unitGreyed);
			foreach (Accessory acc in Accessory.GetSelected(UnitAccessories)){
				UnitPriceGrid.IsPartial |= acc.RateMissing;
				UnitPriceGrid.Row(acc.Name, Accessory.GetTitle(acc), acc.Quantity, acc.Quantity, !acc.Settable, acc.Multipack, acc.Rate, acc.RateFactoryInstalled, acc.RateMissing);
			}
		}
		/// <summary>
		/// e is the name of the accessory removed from the price grid. The accessory is deselected,
		/// along with each paired accessory whose pair name starts with "+" or "*". Pair names are
		/// matched without their first character.
		/// </summary>
		private void UnitPriceGrid_ItemChanged(object sender, string e){
			int i;
			if (!string.IsNullOrEmpty(e)) {
				i = UnitAccessories.FindIndex(o => o.Name == e);
				UnitAccessories[i].Selected = false;

				// deselect if dpends on others either *
				foreach (Tuple<string, string, bool> pair in UnitAccessories[i].Pairs) {
					int j;
					j = UnitAccessories.FindIndex(o => o.Name == pair.Item1.Substring(1));
					if (pair.Item1.StartsWith("+") || pair.Item1.StartsWith("*")) {
						if (j != -1) {
							UnitAccessories[j].Selected = false;
							UnitAccessories[j].RequestFactoryInstallation = false;
						}
					}
				}

				UnitPriceGrid.CleanOrphans(Accessory.GetNameList(Accessory.GetSelected(UnitAccessories)).ToArray());
			}
		}
		/// <summary>
		/// Flange limits and patterns are passed only while the flange control is visible;
		/// otherwise 0 and null are passed.
		/// </summary>
		private void UpdateAccessories() {
			Accessory.UpdateFanCoilAccessoriesAvailability(unit_code, isPlantManaged, (string)PlantType.SelectedValue, flangeConfig.Visible ? this.flangeConfig.MaxInlineFlanges : 0, flangeConfig.Visible ? this.flangeConfig.DeliveryFlangesPattern : null, flangeConfig.Visible ? this.flangeConfig.SuctionFlangesPattern : null, ref this.UnitAccessories);
		}

		/// <summary>
		/// Ctrl+L opens the quick price dialog while the price grid is visible, and the grid is
		/// updated only when the dialog returns OK. Returning true consumes the key either way.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (this.UnitPriceGrid.Visible && keyData == (Keys.Control | Keys.L)) {
				FastPrice f=new FastPrice(this.UnitPriceGrid.Multiplier, this.UnitPriceGrid.Currency);
				if (f.ShowDialog(this) == DialogResult.OK) {
					this.UnitPriceGrid.UpdateInfo(f.Multiplier, f.Currency);
				}
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}

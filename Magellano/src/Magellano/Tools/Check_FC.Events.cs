/*
 * Handles the tool's events for a fan coil selection panel. The bottom-button handler serves both
 * this input panel and the results panel it opens, where the Calculate path validates the inputs,
 * runs a PerformanceSelector and renders a document into a new BackPanel. SizeMove re-runs the
 * same selection on the neighbouring size while keeping the version and application, and
 * buildResults rebuilds the document whenever measure system, language, row or size change.
 * SaveSelectionData packs the selection into JSON for cloud upload, and the combo-change handlers
 * reload the dependent lists in cascade.
 */
using System;
using System.IO;
using System.Web;
using System.Text;
using System.Xml;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Layout;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using zentaVio;
using valnoLio;



using PageDocument;
using NHyphenator;
using TradeWright.UI.Forms;

namespace Magellano.Tools
{
	public partial class Check_FC : BackPanel
	{
		#region Event Management

		/// <summary>
		/// Shared handler: it is subscribed to this panel and to show_results, so export, mail,
		/// clipboard and size buttons arrive here from the results panel. Every button except
		/// Calculate returns after its own branch; the rest of the method is the Calculate path.
		/// </summary>
		private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
		{
			Control pressed_button = (Control)sender;
			if (pressed_button.Enabled == false)
			{
				return;
			}

			if (e.FiredButton == BackPanel.BottomButtons.SaveToDisk)
			{
				e.handled = true;
				SaveFileDialog saveFileDialog1 = new SaveFileDialog();
				// A "/" cannot appear in a file name, so a title like "AB/12" is offered as
				// "AB-12".
				saveFileDialog1.FileName = UnitTitle.Replace("/", "-");
				saveFileDialog1.DefaultExt = "pdf";
				saveFileDialog1.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf|Microsoft Excel (*.xlsx)|*.xlsx";
				if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
				{
					this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
					// FilterIndex is 1-based and follows the Filter order: 1 is PDF, 2 is RTF and
					// 3 is XLSX. All three use the trimmed item code of the first result as the
					// document title.
					switch (saveFileDialog1.FilterIndex)
					{
						case 1:
							Common.SavePDF(saveFileDialog1.FileName, performanceResults[0].unitSetPerformance.unit.item.Trim(), result_document);
							break;
						case 2:
							Common.SaveRTF(saveFileDialog1.FileName, performanceResults[0].unitSetPerformance.unit.item.Trim(), result_document);
							break;
						case 3:
							Common.SaveXLS(saveFileDialog1.FileName, performanceResults[0].unitSetPerformance.unit.item.Trim(), result_document);
							break;
					}
					this.Cursor = System.Windows.Forms.Cursors.Default;
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.SendViaMail)
			{
				e.handled = true;
				Common.SendViaMail(UnitTitle, result_document, null);
			}
			else if (e.FiredButton == BackPanel.BottomButtons.CloudUpload)
			{
				e.handled = true;
				if (MySession.Current.User.isLogged == false)
				{
					MessageBox.Show(this, LocMain.Cloud_NotLogged, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}

				if (MessageBox.Show(this, LocMain.Cloud_SaveTo, LocMain.Cloud_Title, MessageBoxButtons.YesNo) == DialogResult.No)
				{
					return;
				}

				int returnCode = UploadToCloud();
				// UploadToCloud reports failure only as -1; any other return code counts as a
				// successful save.
				if (returnCode != -1)
				{
					MessageBox.Show(this, LocMain.Cloud_SaveOk, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
				}
				else
				{
					MessageBox.Show(this, LocMain.Cloud_SaveError, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.SoundSettings)
			{
				e.handled = true;
				SoundSettings dlg = new SoundSettings(soundParams);
				dlg.ShowDialog(this);
			}
			else if (e.FiredButton == BackPanel.BottomButtons.CopyToClipboard)
			{
				e.handled = true;

				// Generate RTF (that's the most handled format by email clients)
				string rtf = Common.SaveRTF(UnitTitle, result_document);

				// Generate puretext (converting RTF to text removes font colors)
				RichTextBox richTextBox1 = new RichTextBox();
				richTextBox1.Rtf = rtf;

				// Copy to clipboard
				DataObject obj = new DataObject();
				obj.SetText(rtf, TextDataFormat.Rtf);
				obj.SetText(richTextBox1.Text, TextDataFormat.Text);
				Clipboard.SetDataObject(obj);
			}
			else if (e.FiredButton == BackPanel.BottomButtons.ShowDocumentation)
			{
				// This branch and Print only fill e.Data and leave e.handled unchanged. Here
				// e.Data gets the unit code plus the caption of the enclosing TabPage.
				e.Data = new string[] { unit_code, Common.FindControl<TabPage>(this).Text };
			}
			else if (e.FiredButton == BackPanel.BottomButtons.Print)
			{
				MemoryStream stream = new MemoryStream();
				if (Common.SavePDF(stream, false, UnitTitle, result_document) == true)
				{
					e.Data = stream;
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.ChangeMeasureSystem)
			{
				e.handled = true;
				if (e.Data != null)
				{
					// Choosing the system already active returns without rebuilding. Only
					// International, Imperial and UserDefined are compared, so choosing Aldenex
					// always re-applies it.
					if ((mSystem == Generic.MeasureSystems.International) && ((Generic.MeasureSystems)(e.Data) == Generic.MeasureSystems.International))
						return;
					if ((mSystem == Generic.MeasureSystems.Imperial) && ((Generic.MeasureSystems)(e.Data) == Generic.MeasureSystems.Imperial))
						return;
					if ((mSystem == Generic.MeasureSystems.UserDefined) && ((Generic.MeasureSystems)(e.Data) == Generic.MeasureSystems.UserDefined))
						return;

					mSystem = (Generic.MeasureSystems)e.Data;
					UpdateMeasureSystem();
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.SoundPressure)
			{
				e.handled = true;
				// When the toggle goes off, the noise input is disabled and reset to zero, so no
				// stale reduction stays in the next calculation.
				if (BottomButtonState(BackPanel.BottomButtons.SoundPressure))
				{
					soundFucker.Enabled = true;
				}
				else
				{
					soundFucker.Enabled = false;
					soundFucker.InputValue = 0.0;
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.Accessories)
			{
				e.handled = true;
				Accessories dlg = new Accessories();
				// The dialog gets the configurator engine and the current accessory list and fills
				// itself. Only an OK result recalculates prices.
				UpdateAccessories();
				dlg.engine = config.engine;
				dlg.UnitAccessories = UnitAccessories;
				dlg.FillList();
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					UpdatePrices();
				}
				else
				{
					UnitAccessories = dlg.UnitAccessories;
				}
			}
			else if (e.FiredButton == BackPanel.BottomButtons.ChangeApplicationLanguage)
			{
				e.handled = true;
				if (e.Data != null)
				{
					// Choosing the application's own language stores null, which buildResults
					// treats the same as a results panel that was just opened.
					if ((string)e.Data == MySession.Current.oLang.Application)
						current_language = null;
					else
						current_language = (string)e.Data;

					buildResults();
				}
			}
			if (e.FiredButton != BackPanel.BottomButtons.Calculate)
			{
				return;
			}

			// Check basic configuration completion
			if (hasConfig == true && config.IsCurrentSizeSelectable == false)
			{
				MessageBox.Show(this.FindForm(), valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Check user forms to be sanitized
			if (BottomButtonState(BackPanel.BottomButtons.SuperUser) == false)
			{
				if (control_container.Controls.OfType<BasicFCbox>().Count(o => o.HasError() == true && o.Visible == true) > 0 ||
					control_container.Controls.OfType<BasicInputRow>().Count(o => o.HasError == true && o.Visible == true) > 0)
				{
					MessageBox.Show(this.FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			// Check flange configurator model
			if ((BottomButtonState(BackPanel.BottomButtons.SuperUser) == false) && (hasConfig == true) && (flangeConfig.Visible == true) && (flangeConfig.IsValid == false))
			{
				MessageBox.Show(this.FindForm(), valnoLio.LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Since .70, I check that the selection is not requiring a calculation
			isCalculating = true;

			// Configurator only: first get extras, then "calculate"
			if (hasConfig == true)
			{
				if ((flangeConfig.Visible == true) && (flangeConfig.IsValid == true))
				{
					UpdateExtras();
				}
				SetupUnit();
			}

			// From here on, every exit re-enables the button (on the warnings, on no selection and
			// at the end), so the calculation cannot start twice.
			pressed_button.Enabled = false;
			e.handled = true;
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			// Perform selection
			if (SetOperatingData() == true)
			{
				// If SetOperatingData fails, selector is set to null. The temperature checks below
				// still run, and the null selector is reported later as no selection.
				selector = new Aldenex.RalvaNo.PerformanceSelector(unitSelection, room, unitPerformances, dbCool, dbHeat, nrPoints, new Aldenex.RalvaNo.MeasureSystem(), false);
				selector.Run();
				performanceResults = selector.results;

				if (hasConfig == true)
					UnitTitle = config.CommercialCode;
				else
					UnitTitle = performanceResults[0].unitSetPerformance.unit.item.Trim();
			}
			else
			{
				selector = null;
			}

			this.Cursor = System.Windows.Forms.Cursors.Default;
			isCalculating = false;

			// Error evaluation: high outlet water temperatures on heat pumps
			if (room.cool.enabled == true && room.cool.temperatureWaterOut > (room.cool.temperatureWaterIn + 9d) && Cooling.WaterCalculationMethod.SelectedIndex == 0)
			{
				UnitsConversion.Unit dt = Generic.ConvertTo(9d, UnitsConversion.Unit.Temperature.DeltaTemperature, mSystem_converter.WaterTemperature);
				
				MessageBox.Show(this, Common.ResX(string.Format(valnoLio.Selection.noSelection_highDT, valnoLio.Selection.Cooling, dt.Value, dt.UnitSymbol)), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				pressed_button.Enabled = true;
				return;
			}

			// Error evaluation: low outlet water temperatures on heat pumps
			if (room.heat.enabled == true && room.heat.temperatureWaterOut < (room.heat.temperatureWaterIn - MAX_HEAT_DT) && Heating.WaterCalculationMethod.SelectedIndex == 0)
			{
				UnitsConversion.Unit dt = Generic.ConvertTo(MAX_HEAT_DT, UnitsConversion.Unit.Temperature.DeltaTemperature, mSystem_converter.WaterTemperature);

				MessageBox.Show(this, Common.ResX(string.Format(valnoLio.Selection.noSelection_highDT, valnoLio.Selection.Heating, dt.Value, dt.UnitSymbol)), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				pressed_button.Enabled = true;
				return;
			}

			// Error evaluation: result null (no unit)
			if (selector == null || selector.error == true || selector.results[0].runsets.usable == false)
			{
				MessageBox.Show(this, valnoLio.Selection.noSelection, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				pressed_button.Enabled = true;
				return;
			}

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			// All Good: open results
			show_results = new BackPanel();
			show_results.Title = UnitTitle;
			show_results.ShowButtons = (BackPanel.BottomButtons.SaveToDisk | BackPanel.BottomButtons.SendViaMail | BackPanel.BottomButtons.CopyToClipboard | BackPanel.BottomButtons.Print);

			if (AppFeatures.ShowCloud == true)
			{
				show_results.ShowButtons |= BackPanel.BottomButtons.CloudUpload;
			}

			if (AppFeatures.ShowMeasures == true)
			{
				show_results.ShowButtons |= BackPanel.BottomButtons.ChangeMeasureSystem;
			}

			if (this.BottomButtonEnable(BackPanel.BottomButtons.ShowDocumentation) == true && AppFeatures.ShowDocumentation == true)
			{
				show_results.ShowButtons |= BackPanel.BottomButtons.ShowDocumentation;
			}

			// Previous/next size entries are added only when more than one size can be reached.
			// Menu 0 is previous and menu 1 is next, and each is disabled at the first or last
			// size.
			if ((hasConfig == false && UnitSizeLabel.Items.Count() != 1) || (hasConfig == true && config.SizesNumber > 1))
			{
				show_results.MenuAdd("movePrevious", LocMain.Selection_SizePrevious, new EventHandler(SizeMove), false, null);
				show_results.MenuAdd("moveNext", LocMain.Selection_SizeNext, new EventHandler(SizeMove), false, null);

				show_results.MenuEnabled(0, (hasConfig == true ? config.SizeIndex != 0 : UnitSizeLabel.SelectedIndex != 0));
				show_results.MenuEnabled(1, (hasConfig == true ? config.SizeIndex != config.SizesNumber - 1 : UnitSizeLabel.SelectedIndex != UnitSizeLabel.Items.Count() - 1));
			}

			// Wiring the results panel back to this handler is what makes its export and measure
			// buttons work. Tag lets the panel find its owner.
			show_results.ClickedButton += new EventHandler<BackPanel.ButtonsArgs>(BottomButtons_Click);
			show_results.ClosingPanel += new EventHandler<EventArgs>(ClosingResults);
			show_results.Tag = this;
			// Results always open in the application language, whatever was chosen on a previous
			// results panel.
			current_language = null;				
			buildResults();

			this.Cursor = System.Windows.Forms.Cursors.Default;
			show_results.Show(this.Parent);
			pressed_button.Enabled = true;
		}

		/// <summary>
		/// Any failure is swallowed here, whether there is no first control or it is not a
		/// WebBrowser, so closing the panel never throws.
		/// </summary>
		private void ClosingResults(object sender, EventArgs e)
		{
			try
			{
				((WebBrowser)show_results.control_container.Controls[0]).Dispose();
			}
			catch { }
		}

		#endregion

		#region "Save/Load Selection"

		/// <summary>
		/// Serialises the selection as a five-element array: header, performance results,
		/// accessories, extras, footer. The footer is null unless isLoaded (a direct save's unshown
		/// screen: the combos then follow the results); version 2 marks this layout.
		/// </summary>
		private string SaveSelectionData()
		{
			// op_visibility wraps one array inside another: operation mode index, cooling visible,
			// heating visible. Price rows are written as six-item arrays taken from UnitPriceGrid.
			JObject selData = null;
			{
				selData = new JObject
				(
					new JProperty("version", 2),
					new JProperty("selName", this.Name),
					new JProperty("unitCode", unit_code),
					new JProperty("comCode", UnitTitle),
					new JProperty("unitCatalog", Generic.CountryInfo.Catalog),
					new JProperty("unitType", Generic.GetSubType(unit_code)),
					new JProperty("button_techdoc", BottomButtonState(BackPanel.BottomButtons.TechnicalDoc)),
					new JProperty("measure_system", mSystem),
					new JProperty("sound_pressure", BottomButtonState(BackPanel.BottomButtons.SoundPressure)),
					new JProperty("noise_reduction", soundFucker.InputValue.Value),
					new JProperty("fangroup_index", GroupVentilation.SelectedIndex),
					new JProperty("op_visibility", new JArray(new JArray(new JValue(operationMode.SelectedIndex), new JValue(Cooling.Visible), new JValue(Heating.Visible))))
				);
				if (BottomButtonState(BackPanel.BottomButtons.SuperUser) == true)
				{
					selData.Add(new JProperty("button_superuser", true));
				}

				if (UnitPriceGrid.Visible == true)
				{
					selData.Add(new JProperty("prices", new JObject
						(
							new JProperty("multiplier", UnitPriceGrid.Multiplier),
							new JProperty("currency", UnitPriceGrid.Currency),
							new JProperty("is_partial", UnitPriceGrid.IsPartial),
							new JProperty("rows", new JArray(UnitPriceGrid.GetItems().Select(c => new JArray(c.Item1, c.Item2, c.Item3, c.Item4, c.Item5, c.Item6))))
						)
					));
				}
			}

			JObject saveFooter = null;
			if (isLoaded == true)
			{
				saveFooter = new JObject
				(
					new JProperty("UnitSizeLabel", UnitSizeLabel.SelectedIndex),
					new JProperty("VersionLabel", VersionLabel.SelectedIndex),
					new JProperty("ApplicationLabel", ApplicationLabel.SelectedIndex),
					new JProperty("Description_Text", Description_Text.Text)
				);
			}

			// Each list is serialised to a string and parsed back, so it fits in the JToken list.
			// These values must serialise as JSON arrays, or JArray.Parse throws. The output is
			// compact, with no indentation.
			return JsonConvert.SerializeObject
			(
				new List<JToken>() {
					selData,
					Newtonsoft.Json.Linq.JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(performanceResults)),
					Newtonsoft.Json.Linq.JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(UnitAccessories)),
					Newtonsoft.Json.Linq.JArray.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(unitExtras)),
					saveFooter
				},
				Newtonsoft.Json.Formatting.None
			);
		}

		/// <summary>
		/// Returns the service's code, or -1 when any exception occurs, after logging it. The
		/// password is encrypted before it is sent, and the payload is the full SaveSelectionData
		/// JSON.
		/// </summary>
		private int UploadToCloud()
		{
			int ret = -1;
			try
			{
				Magellano.CloudingService.magCloud cloud = new Magellano.CloudingService.magCloud();
				ret = cloud.AddSelection(
					MySession.Current.User.Email,
					Generic.EncryptString(MySession.Current.User.Password, Generic.Fmt_3d()),
					Common.ApplicationInfo.ProductFullVersion,
					Generic.GetSubType(unit_code),
					unit_code,
					Generic.CountryInfo.Catalog,
					UnitTitle,
					Description_Text.Text,
					SaveSelectionData()
				);
			}

			catch (Exception ex)
			{
				Logger.WriteLine("Check_FC -> Saving to Cloud: " + ex.Message, true);
				return -1;
			}
			return ret;
		}

		#endregion

		#region Internal Functions

		void SizeMove(object sender, EventArgs e)
		{
			// The name matches the item names given in MenuAdd; any item other than "moveNext"
			// means previous.
			if (((Control)sender).Name == "moveNext")
			{
				SizeMove(true);
			}
			else
			{
				SizeMove(false);
			}
		}

		/// <summary>
		/// Tries the neighbouring size step by step; any failing step stops the chain through
		/// result. On failure the configurator's commercial code is restored and performanceResults
		/// stays as it was, because it is only replaced after every step succeeds.
		/// </summary>
		public void SizeMove(bool next)
		{
			// Input data
			bool result = false;

			List<Aldenex.Utilities.UnitVersion.VersionInfo> oVersions = null;
			List<Aldenex.RalvaNo.UnitPerformance> oPerformances = null;
			int appl_index = 0;

			// The indexes are read before the sanity check, but nothing is changed if the results
			// panel is gone.
			int size_index = (hasConfig == true ? config.SizeIndex : UnitSizeLabel.SelectedIndex);
			int application_index = ApplicationLabel.SelectedIndex;
			int fangroup_index = GroupVentilation.SelectedIndex;
			string old_commercial_code = (hasConfig == true ? config.CommercialCode : string.Empty);

			// Sanity check
			if (show_results == null || show_results.Parent == null)
			{
				return;
			}

			// Change of size
			this.Cursor = Cursors.WaitCursor;
			if (next == true)
			{
				size_index++;
				if (hasConfig == true)
				{
					// With a configurator, SizeNext/SizePrevious decide whether a move is possible
					// and size_index is read back from it. Without one, the bounds are checked by
					// hand: with 3 sizes and index 2, next gives 3 < 3, which is false.
					result = config.SizeNext(true);
					size_index = config.SizeIndex;
				}
				else
				{
					result = size_index < UnitSizeLabel.Items.Count();
				}
			}
			else
			{
				size_index--;
				if (hasConfig == true)
				{
					result = config.SizePrevious(true);
					size_index = config.SizeIndex;
				}
				else
				{
					result = size_index >= 0;
				}
			}

			// Try to keep the same version
			if (result == true && hasConfig == false)
			{
				// The currently selected version must exist for the new size too, or the move is
				// refused.
				result = Aldenex.Utilities.UnitVersion.GetVersionList(unit_code, UnitSizeLabel.Items[size_index].ToString(), ((Aldenex.Utilities.UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).plantType, powerSupply).IndexOf(VersionLabel.SelectedValue.ToString()) != -1;
			}

			// Try to keep same (or similiar) application
			if (result == true)
			{
				if (hasConfig == true)
				{
					oVersions = Aldenex.Utilities.UnitVersion.GetApplicationList(unit_code, BuildSearchableItem(), GetShortVersion(), (isPlantManaged == true ? null : PlantType.SelectedValue.ToString()), powerSupply);
				}
				else
				{
					oVersions = Aldenex.Utilities.UnitVersion.GetApplicationListForNonConfigured(unit_code, UnitSizeLabel.Items[size_index].ToString(), VersionLabel.SelectedValue.ToString(), ((Aldenex.Utilities.UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).plantType, powerSupply);
				}

				appl_index = -1;
				result = oVersions.Count != 0;
				if (result == true)
				{
					// Scans from last to first for the application whose codes 1-4 and
					// installation match the current result unit. The last matching entry wins.
					// The ?. on item_4 lets a null code match a null entry.
					for (int idx = oVersions.Count - 1; idx >= 0; idx--)
					{
						if
						(
							performanceResults[0].unitSetPerformance.unit.item_2.Trim() == oVersions[idx].codes[1] &&
							performanceResults[0].unitSetPerformance.unit.item_3.Trim() == oVersions[idx].codes[2] &&
							performanceResults[0].unitSetPerformance.unit.item_4?.Trim() == oVersions[idx].codes[3] &&
							performanceResults[0].unitSetPerformance.unit.item_5.Trim() == oVersions[idx].codes[4] &&
							((Aldenex.Utilities.UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).installation == oVersions[idx].installation
						)
						{
							appl_index = idx;
							break;
						}
					}
				}
				result = appl_index != -1;
			}

			// Select
			if (result == true)
			{
				// The five codes of the chosen application give the performance data; if none is
				// returned the move fails.
				oPerformances = dbManager.GetUnitPerformance(oVersions[appl_index].codes[0], oVersions[appl_index].codes[1], oVersions[appl_index].codes[2], oVersions[appl_index].codes[3], oVersions[appl_index].codes[4], oVersions[appl_index].IsDucted);
				result = oPerformances.Count != 0;
			}
			if (result == true)
			{
				selector = new Aldenex.RalvaNo.PerformanceSelector(unitSelection, room, oPerformances, dbCool, dbHeat, nrPoints, new Aldenex.RalvaNo.MeasureSystem(), false);
				selector.Run();

				result = (selector != null && selector.error == false);
				if (result == true)
				{
					result = selector.results[0].runsets.usable == true;
				}
			}

			if (result == false)
			{
				if (hasConfig == true)
				{
					config.CommercialCode = old_commercial_code;
				}

				this.Cursor = Cursors.Default;
				MessageBox.Show(this, valnoLio.Configurator.Error_SizeMove, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			performanceResults = selector.results;
			if (hasConfig == true)
			{
				UnitTitle = config.CommercialCode;
			}
			else
			{
				UnitTitle = performanceResults[0].unitSetPerformance.unit.item.Trim();
			}
			
			if (hasConfig == true)
			{
				// SuspendLayout lets Size_Changed skip the air-data reset and Version_Changed skip
				// its own LoadApplication(-1) while the combos are set in code. The saved
				// application index is then applied.
				ApplicationLabel.SuspendLayout();

				LoadApplication(application_index);
				// The fan group index is restored only when it still fits the reloaded list.
				if (fangroup_index < GroupVentilation.Items.Length)
					GroupVentilation.SelectedIndex = fangroup_index;

				ApplicationLabel.ResumeLayout();

				show_results.MenuEnabled(0, (size_index != 0));
				show_results.MenuEnabled(1, (size_index != config.SizesNumber - 1));

				// ReCheck runs only after the configurator's size has changed and the application
				// list has been reloaded.
				config.ReCheck();
			}
			else
			{
				UnitSizeLabel.SuspendLayout();
				VersionLabel.SuspendLayout();
				ApplicationLabel.SuspendLayout();

				UnitSizeLabel.SelectedIndex = size_index;
				LoadApplication(application_index);
				if (fangroup_index < GroupVentilation.Items.Length)
					GroupVentilation.SelectedIndex = fangroup_index;

				ApplicationLabel.ResumeLayout();
				VersionLabel.ResumeLayout();
				UnitSizeLabel.ResumeLayout();

				show_results.MenuEnabled(0, (size_index != 0));
				show_results.MenuEnabled(1, (size_index != UnitSizeLabel.Items.Count() - 1));
			}
			
			show_results.Title = UnitTitle;
			buildResults();

			this.Cursor = Cursors.Default;
			show_results.Focus();
		}

		private void UpdateMeasureSystem()
		{
			// Aldenex, Imperial and International reset the existing converter, while UserDefined
			// replaces it with the session's user converter. Any other value returns without
			// touching the inputs or rebuilding.
			switch (mSystem)
			{
				case Generic.MeasureSystems.Aldenex:
					mSystem_converter.SetAldenexSystem();
					break;
				case Generic.MeasureSystems.UserDefined:
					mSystem_converter = MySession.Current.UserSystem;
					break;
				case Generic.MeasureSystems.Imperial:
					mSystem_converter.SetImperialSystem();
					break;
				case Generic.MeasureSystems.International:
					mSystem_converter.SetInternationalSystem();
					break;
				default:
					return;
			}

			FanData_AirFlow.MeasureSystem = mSystem;
			FanData_Heads.MeasureSystem = mSystem;

			// Cooling also has a wet-bulb input that heating does not have, so the two lists
			// differ by one control.
			Cooling.AirTemperature.MeasureSystem = mSystem;
			Cooling.RelativeHumidity.MeasureSystem = mSystem;
			Cooling.WetAirTemperature.MeasureSystem = mSystem;
			Cooling.WaterInTemperature.MeasureSystem = mSystem;
			Cooling.WaterOutTemperature.MeasureSystem = mSystem;
			Cooling.WaterFlow.MeasureSystem = mSystem;

			Heating.AirTemperature.MeasureSystem = mSystem;
			Heating.RelativeHumidity.MeasureSystem = mSystem;
			Heating.WaterInTemperature.MeasureSystem = mSystem;
			Heating.WaterOutTemperature.MeasureSystem = mSystem;
			Heating.WaterFlow.MeasureSystem = mSystem;

			buildResults();
		}

		private void buildResults()
		{
			// sanity check
			if (show_results == null)
				return;

			// A new document is built on every call, so save, mail and print always use the latest
			// state.
			result_document = new PageDocument.Document();
			BuildDocument(result_document);

			winRender = new PageDocument.Renderers.WinFormRenderer2();
			Control winControl = winRender.Render(result_document, this);
			winControl.Dock = DockStyle.Fill;
			
			// The old control is taken before Clear and disposed after it, so it is removed from
			// the panel before it is released.
			WebBrowser oldBrowser = null;
			if (show_results.control_container.Controls.Count > 0)
			{
				oldBrowser = (WebBrowser)show_results.control_container.Controls[0];
			}
			show_results.Clear();
			if (oldBrowser != null)
			{
				oldBrowser.Dispose();
			}

			show_results.Add(winControl);
			winRender.ResizeControls(0);

			// When forceHTML is set, the HTML of the first control is written to the desktop after
			// rendering.
			if (MySession.Current.forceHTML == true)
			{
				WebBrowser web = (WebBrowser)show_results.control_container.Controls[0];
				File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "goofy.html"), web.Document.Body.Parent.OuterHtml, Encoding.GetEncoding(web.Document.Encoding));
			}
		}

		#endregion

		#region Publics

		public override void TableRowIndexChanged(string tablename, int newRowIndex)
		{
			// Bounds are inclusive: with usable rows 2..5, row 6 or row 1 is ignored and the
			// results are not rebuilt.
			if (newRowIndex < performanceResults[0].runsets.indexUsableMin || newRowIndex > performanceResults[0].runsets.indexUsableMax)
			{
				return;
			}

			performanceResults[0].runsets.indexSet = newRowIndex;
			buildResults();
		}

		#endregion

		#region BIR Event Handler

		private void PowerSupplyType_Changed(object sender, BasicComboRow.SelectedItem e)
		{
			// When plants are not managed, a new power supply reloads the whole cascade in order:
			// plant types, sizes, versions, then applications with no preferred index (-1).
			powerSupply = (Aldenex.RalvaNo.UnitPowerSupply)e.NewValue;
			if (isPlantManaged == false)
			{
				LoadPlantTypes();
				LoadSizes();
				LoadVersions();
				LoadApplication(-1);
			}
		}

		private void PlantType_Changed(object sender, BasicComboRow.SelectedItem e)
		{
			if (hasConfig == true)
			{
				LoadApplication(-1);
			}
			else
			{
				LoadSizes();
			}

			// Keep track of electric heaters
			hasElectricHeater = (PlantType.SelectedValue.ToString() == "2T_RX" || PlantType.SelectedValue.ToString() == "4T_RX");

			// Hot - cold warning
			if (hasElectricHeater == true && operationMode.SelectedIndex == 0 && operationMode.Visible == true)
			{
				MessageBox.Show(this, valnoLio.RalvaNo.RX_Needs_Heating, Common.ApplicationInfo.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				operationMode.SelectedIndex = 2;
			}

			// Save this hot/cold
			if (((Aldenex.Utilities.UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).plantType == "2T")
				room.systemPipesType = Aldenex.RalvaNo.UnitSystemPipesType.TwoPipe;
			else if (((Aldenex.Utilities.UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).plantType == "2T_RX")
				room.systemPipesType = Aldenex.RalvaNo.UnitSystemPipesType.TwoPipeResistance;
			else if (((Aldenex.Utilities.UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).plantType == "4T_RX")
				room.systemPipesType = Aldenex.RalvaNo.UnitSystemPipesType.FourPipeResistance;
			else
				room.systemPipesType = Aldenex.RalvaNo.UnitSystemPipesType.FourPipe;

			// Filter options
			UpdateOptions();
		}

		private void Size_Changed(object sender, BasicComboRow.SelectedItem e)
		{
			// Only a change made by the user, with layout not suspended, asks for the air data to
			// be reset. Changes made in code by SizeMove keep it.
			if (((BasicComboRow)sender).IsLayoutSuspended == false)
			{
				resetAirData = true;
			}

			LoadVersions();
		}

		private void Version_Changed(object sender, BasicComboRow.SelectedItem e)
		{
			if (((BasicComboRow)sender).IsLayoutSuspended == true)
			{
				return;
			}
			LoadApplication(-1);
		}

		private void Application_Changed(object sender, BasicComboRow.SelectedItem e)
		{
			SetupUnit();
			UpdateOptions();
		}

		private string BuildDescAccessory(string accessory_name)
		{
			// Returns an empty string on any failure, including a lookup that has no rows.
			try
			{
				return Aldenex.Configurator.ConfigHelpers.GetConfiguratorTable("FEATURE_LABEL", accessory_name, null).Rows[0][0].ToString();
			}
			catch
			{
			}
			return string.Empty;
		}

		private void GroupVentilation_ValueChanged(object sender, BasicComboRow.SelectedItem e)
		{
			// Index 0 shows only the air flow input and index 1 only the heads input, both without
			// caption. Any other index shows both with their captions.
			if (GroupVentilation.SelectedIndex == 0)
			{
				FanData_AirFlow.ShowCaption = false;
				FanData_AirFlow.Visible = true;

				FanData_Heads.Visible = false;
			}
			else if (GroupVentilation.SelectedIndex == 1)
			{
				FanData_AirFlow.Visible = false;

				FanData_Heads.ShowCaption = false;
				FanData_Heads.Visible = true;
			}
			else
			{
				FanData_AirFlow.ShowCaption = true;
				FanData_AirFlow.Visible = true;

				FanData_Heads.ShowCaption = true;
				FanData_Heads.Visible = true;
			}
		}

		private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
		{
			// I do not like properties names (Glycol = wrong)
			if ((BasicInputRow)sender == Heating.Glycol)
			{
				UpdateGlycolCombos(Heating.Glycol.InputValue.Value);
			}
			else
			{
				UpdateGlycolCombos(Cooling.Glycol.InputValue.Value);
			}
		}

		#endregion
	}
}

/*
 * Collects exhaust air, fresh air and optional filter and water-plenum inputs for one unit, passes
 * them to a calculator object created from the unit code, and shows the calculated report in a
 * second panel. A panel can start from a unit code, from existing unit data, or from a stored
 * selection token list. OnLoad adds the input boxes and applies any stored form options, then
 * calls Setup, which builds the configurator and the calculator and sets the limits of every input
 * row. Calculate copies the inputs into a new sAirRecovery through SetOperatingData, runs the
 * calculator and opens a result panel whose buttons come back to the same click handler.
 * buildResults rebuilds the report after a size, measure-system or language change, and
 * SaveSelectionData writes the JSON that the token-list constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Aldenex.RalvaNo;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator;
using zentaVio;
using static zentaVio.Generic;
using PageDocument;
using static PageDocument.Document;
using PageDocument.Renderers;
using UnitsConversion;
using static UnitsConversion.Unit;

using valnoLio;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using MeasureSystem = zentaVio.Generic.MeasureSystem;

namespace Magellano.Tools
{
    /// <summary>
    /// Panel for checking one heat-recovery unit. It collects exhaust and fresh air conditions, the
    /// fresh filter and an optional water plenum, runs the unit calculator and shows the report in
    /// a separate result panel. The same panel also handles the result panel's buttons.
    /// </summary>
    public class Check_RP : BackPanel
    {
      /// <summary>
      /// Inputs and results of the last calculation. It stays null for a panel opened by unit code
      /// until the first Calculate, which replaces it with a new object. SizeMove recalculates this
      /// same object in place.
      /// </summary>
      public sAirRecovery UnitData;

      /// <summary>
      /// Option and size picker for the unit. Its CommercialCode names the chosen model. It is
      /// copied into the title on each option change and into UnitData before each calculation.
      /// </summary>
      private ConfigBuilder config;
      /// <summary>
      /// Calculator created in Setup from the unit code. It supplies the default value and limits
      /// of every input row, the plenum mode and the report notes, and it fills UnitData in
      /// CalculateUnit.
      /// </summary>
      private Selection.heat_recovery._Base uCalc;

      /// <summary>
      /// Report shown in the result panel. buildResults replaces it on each rebuild, and the save,
      /// mail, print and clipboard buttons export whichever instance is current.
      /// </summary>
      private Document result_document;

      /// <summary>
      /// Result panel. It is null until the first successful Calculate, and buildResults does
      /// nothing while it is null. Each Calculate creates a new one.
      /// </summary>
      private BackPanel show_results;
      /// <summary>
      /// Picks the cooling or the heating plenum table in the report. BIR_ValueChanged keeps it in
      /// step with the two air temperatures.
      /// </summary>
      private OperatingMode plenumMode = OperatingMode.Cooling;
      /// <summary>
      /// Combo-row indices restored from a stored selection and applied in Setup. For a new panel
      /// both are zero, which selects the first option of each row.
      /// </summary>
      private int fresh_filter, delivery_plenum;

      /// <summary>
      /// Measure system for the input rows and the report. Setup takes it from the global settings,
      /// OnLoad from stored options, and the ChangeMeasureSystem button from the user's choice.
      /// </summary>
      private MeasureSystems mSystem;
      /// <summary>
      /// Converter handed to the report formatter. UpdateMeasureSystem sets it up to match mSystem.
      /// </summary>
      private MeasureSystem mSystem_converter;

      /// <summary>
      /// Report language. Null means the application language, and Calculate resets it to null.
      /// </summary>
      private string current_language;

      private string unit_code;
      private string unit_shortName;
      private string unit_fullName;

      /// <summary>
      /// Renderer of the current preview, kept so Check_SizeChanged can resize its controls.
      /// </summary>
      private WinFormRenderer2 winRender;
      /// <summary>
      /// Stored form options as JSON text. Only the token-list constructor sets it. While it is
      /// non-null, Setup does not overwrite mSystem from the global settings.
      /// </summary>
      private string jsonFormOptions;

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Panel panel_configurator;
      private BasicComboRow FreshFilter;
      private System.Windows.Forms.Panel Description_box;
      private System.Windows.Forms.Label Description_Caption;
      private System.Windows.Forms.Panel Description_innerBox;
      private System.Windows.Forms.TextBox Description_Text;
      private BasicComboRow DeliveryPlenum;

      /// <summary>
      /// The three input boxes are created with the panel, but OnLoad is what adds them to the
      /// container.
      /// </summary>
      public BasicRPairbox ExhaustAir = new BasicRPairbox();
      public BasicRPairbox FreshAir = new BasicRPairbox();
      public BasicRPwaterbox WaterPlenum = new BasicRPwaterbox();

      /// <summary>
      /// Starts a new check with no stored data. UnitData stays null, so Setup leaves the
      /// calculator defaults in the input rows.
      /// </summary>
      public Check_RP(string unitCode)
      {
        InitializeComponent();
        unit_code = unitCode;

        Title = GetUnitFullName(unit_code);
        InitCheck();
      }

      public Check_RP(sAirRecovery unitData)
      {
        InitializeComponent();
        // Keeps the result of DeepCopy rather than the argument itself. Setup later fills the
        // input boxes from this copy.
        UnitData = unitData.DeepCopy();
        unit_code = unitData.UnitCode;

        Title = GetUnitFullName(unit_code);
        InitCheck();
      }

      /// <summary>
      /// Restores a stored selection. The token list has the layout written by SaveSelectionData:
      /// [0] form options, [1] the serialized unit data, [2] the fresh_filter and delivery_plenum
      /// indices.
      /// </summary>
      public Check_RP(List<JToken> selectionObject)
      {
        InitializeComponent();
        // An exception at any step ends the constructor there, and the steps after it, InitCheck
        // included, do not run.
        try
        {
          // Token 1 becomes the unit data. Token 2 must hold integer fresh_filter and
          // delivery_plenum entries, which are the keys SaveSelectionData writes in its extras
          // object.
          UnitData = selectionObject[1].ToObject<sAirRecovery>();
          fresh_filter = (int)selectionObject[2]["fresh_filter"];
          delivery_plenum = (int)selectionObject[2]["delivery_plenum"];

          // The unit code comes from the stored data, not from a separate argument.
          unit_code = UnitData.UnitCode;

          Title = GetUnitFullName(unit_code);
          // Form options are kept as JSON text and only parsed in OnLoad, once the controls exist.
          if (selectionObject[0].HasValues)
          {
            jsonFormOptions = JsonConvert.SerializeObject(selectionObject[0]);
          }
          InitCheck();
        }
        catch
        {
        }
      }

      /// <summary>
      /// Code given to the constructor or read from the unit data. Setup uses it to find the
      /// calculator class.
      /// </summary>
      public string UnitCode
      {
        get { return unit_code; }
      }

      /// <summary>
      /// GetUnitNames fills this in Setup, so it is null before the panel has loaded.
      /// </summary>
      public string UnitShortName
      {
        get { return unit_shortName; }
      }

      /// <summary>
      /// Filled together with the short name in Setup.
      /// </summary>
      public string UnitFullName
      {
        get { return unit_fullName; }
      }

      /// <summary>
      /// Sets the input panel's bottom buttons and attaches its events. Each constructor calls it
      /// once the unit code is known.
      /// </summary>
      private void InitCheck()
      {
        // Every panel starts with super-user mode off.
        MySession.Current.SuperUser = false;

        // Calculate is always offered. The other buttons are added as flags, each only when its
        // feature is switched on.
        ShowButtons = BottomButtons.Calculate;
        if (AppFeatures.ShowMeasures)
        {
          ShowButtons |= BottomButtons.ChangeMeasureSystem;
        }
        if (AppFeatures.ShowDocumentation)
        {
          ShowButtons |= BottomButtons.ShowDocumentation;
          // The documentation button is enabled only when documents exist for this unit.
          BottomButtonEnable(BottomButtons.ShowDocumentation, hasDocuments(unit_code));
        }
        if (Common.showSuperUser)
        {
          ShowButtons |= BottomButtons.SuperUser;
        }

        // The result panel created in Calculate attaches this same handler, so one method serves
        // both panels.
        ClickedButton += BottomButtons_Click;
        SizeChanged += Check_SizeChanged;
      }

      /// <summary>
      /// Builds the configurator and the calculator, sets up the input rows and fills them from
      /// UnitData when there is any. The order matters. FillUpData needs uCalc, the combo indices
      /// are set only after FillUpData gives REPURO rows their items, and the plenum ranges are
      /// refreshed before stored water values are written.
      /// </summary>
      private void Setup()
      {
        //--------------------------------
        //--- Initial window informations

        Common.FindControl<TabPage>(this).Text = Title;
        // Fills the names returned by UnitShortName and UnitFullName.
        GetUnitNames(unit_code, out unit_shortName, out unit_fullName);

        //----------------------------------------------
        //--- Setup configurations and datas parameters

        ExhaustAir.Preset = BasicRPairbox.Presets.Exhaust;
        FreshAir.Preset = BasicRPairbox.Presets.Fresh;

        // FillUpData sets this row up again for REPURO with the filter choices.
        FreshFilter.Setup(new string[] { valnoLio.Selection.Glycol_Ethylene, valnoLio.Selection.Glycol_Propylene }, 0);

        //---------------------------------
        //--- Preparing measure systems

        current_language = null;

        // A reopened selection keeps the system OnLoad restored from its options.
        if (jsonFormOptions == null)
        {
          // International unless the global setting is Imperial or User.
          mSystem = MeasureSystems.International;
          if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.Imperial)
          {
            mSystem = MeasureSystems.Imperial;
          }
          if (Settings.MeasureSystem.SystemIndex == MeasureSystem.Systems.User)
          {
            mSystem = MeasureSystems.UserDefined;
          }
        }
        // Starts from the session converter. UpdateMeasureSystem, called further down, sets it up
        // for mSystem.
        mSystem_converter = MySession.Current.AppSystem;

        //--- Create and initialize panel for calculation

        config = new ConfigBuilder(unit_code);
        // A stored commercial code preselects that model in the configurator.
        if (UnitData != null) config.CommercialCode = UnitData.CommercialCode;
        config.Dock = DockStyle.Top;
        // A user change of option updates the title and, for REPURO, the filter and the flow and
        // pressure limits.
        config.OptionChanged += config_Changed;
        // The configurator goes into the designer panel that sits between the description box and
        // the combo rows.
        panel_configurator.Controls.Add(config);

        result_document = new Document();
        // The calculator class is found by name, "Selection.heat_recovery." plus the unit code,
        // inside the assembly that holds Generic. If no such class exists, CreateInstance returns
        // null and the Init call below throws.
        var uType = typeof(Generic).Assembly.CreateInstance("Selection.heat_recovery." + unit_code);
        uCalc = (Selection.heat_recovery._Base)uType;
        // Init receives the configurator's code, which already reflects any stored model.
        uCalc.Init(unit_code, eSelectionType.Heat_Recovery, config.CommercialCode);
        // Sets the default values and limits of every input row from the calculator just created.
        FillUpData();

        // The filter and the plenum start on the first option, or on a reopened selection's.
        FreshFilter.SelectedIndex = fresh_filter;
        DeliveryPlenum.SelectedIndex = delivery_plenum;
        // Filter changes go through the same handler as option changes, with no option arguments.
        FreshFilter.ItemChanged += (s, a) => config_Changed(s, null);

        config.ReCheck();

        // Runs once so the plenum water ranges match the initial temperatures.
        BIR_ValueChanged(null, null);

        //-- Adding notes
        if (Common.ResX(ResourceManagers.Report_Offer, "note_" + unit_code) != "")
        {
          // Units with a note in the Report_Offer resources get it as an italic label.
          var mTemp = new Label();
          mTemp.Dock = DockStyle.Top;
          mTemp.Text = Common.ResX(ResourceManagers.Report_Offer, "note_" + unit_code);
          // A width limit with zero height lets the note wrap and grow to fit its text.
          mTemp.MaximumSize = new Size(control_container.Width, 0);
          mTemp.Padding = new Padding(0, 16, 0, 16);
          mTemp.AutoSize = true;
          mTemp.Font = new Font(mTemp.Font, FontStyle.Italic);

          // Added after the boxes from OnLoad and then brought to the front, so it docks below
          // them at the bottom of the container.
          control_container.Controls.Add(mTemp);
          mTemp.BringToFront();
        }

        // Gives every row the current system. The buildResults call inside does nothing yet,
        // because no result panel exists.
        UpdateMeasureSystem();
        // A new check has no stored data, so the default values set up above stay in place.
        if (UnitData == null)
        {
          return;
        }

        // From here on the stored data overwrites the defaults that FillUpData set.
        Description_Text.Text = UnitData.Description;

        // The room side feeds the exhaust box and the ambient side feeds the fresh box.
        // SetOperatingData uses the same pairing in the other direction.
        ExhaustAir.AirTemperature.InputValue = UnitData.RoomSide.DryTemperature;
        ExhaustAir.RelativeHumidity.InputValue = UnitData.RoomSide.RelativeHumidity;
        ExhaustAir.AirFlow.InputValue = UnitData.RoomSide.Flow;
        ExhaustAir.EffectivePressure.InputValue = UnitData.RoomSide.EffectivePressure;

        FreshAir.AirTemperature.InputValue = UnitData.AmbientSide.DryTemperature;
        FreshAir.RelativeHumidity.InputValue = UnitData.AmbientSide.RelativeHumidity;
        FreshAir.AirFlow.InputValue = UnitData.AmbientSide.Flow;
        FreshAir.EffectivePressure.InputValue = UnitData.AmbientSide.EffectivePressure;
        // The plenum mode and water ranges follow the reopened temperatures before its water values are set.
        BIR_ValueChanged(null, null);

        // Only the cooling block of the plenum is read back. SetOperatingData writes the same
        // inputs into both blocks, so either block would serve.
        WaterPlenum.DeltaT.InputValue = UnitData.Plenum.DTplenum;
        WaterPlenum.WaterInTemperature.InputValue = UnitData.Plenum.room.cool.temperatureWaterIn;
        if (UnitData.Plenum.room.cool.waterFlowSelected)
        {
          // Exactly one of outlet temperature and water flow is meaningful. The waterFlowSelected
          // flag picks which one, and the other is shown as zero.
          WaterPlenum.WaterOutTemperature.InputValue = 0;
          WaterPlenum.WaterFlow.InputValue = UnitData.Plenum.room.cool.waterFlow;
        }
        else
        {
          WaterPlenum.WaterOutTemperature.InputValue = UnitData.Plenum.room.cool.temperatureWaterOut;
          WaterPlenum.WaterFlow.InputValue = 0;
        }
        // A stored Ethylene stays Ethylene. Any other stored type becomes Propylene in the box.
        WaterPlenum.TypeOfGlycol = (UnitData.Plenum.room.cool.glycol.Type == Aldenex.RalvaNo.GlycolType.Ethylene ? glycolData.GlycolType.Ethylene : glycolData.GlycolType.Propylene);
        WaterPlenum.Glycol.InputValue = (double)UnitData.Plenum.room.cool.glycol.Percentage;

        // Leaves the focus on the caption label rather than on an input row.
        Description_Caption.Focus();
      }

      /// <summary>
      /// Adds the input boxes, applies resources and value handlers, runs the base load and
      /// restores stored options, and only then calls Setup.
      /// </summary>
      protected override void OnLoad(EventArgs e)
      {
        ExhaustAir.Dock = DockStyle.Top;
        // A zero height in MaximumSize limits only the width, so each box can grow to fit its
        // rows.
        ExhaustAir.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
        control_container.Controls.Add(ExhaustAir);

        FreshAir.Dock = DockStyle.Top;
        FreshAir.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
        control_container.Controls.Add(FreshAir);

        WaterPlenum.Dock = DockStyle.Top;
        WaterPlenum.MaximumSize = new Size(MAX_PANEL_WIDTH, 0);
        control_container.Controls.Add(WaterPlenum);

        // Bringing the boxes to the front in this order stacks them exhaust, fresh, plenum from
        // top to bottom under the docked rows.
        ExhaustAir.BringToFront();
        FreshAir.BringToFront();
        WaterPlenum.BringToFront();

        // Applies Report_Offer resources to every control in the container, including the three
        // boxes just added.
        Common.ApplyResourceToControl(ResourceManagers.Report_Offer, control_container);

        // Replaces the caption that the resources gave the exhaust temperature row.
        ExhaustAir.AirTemperature.Caption = valnoLio.Selection.tempAirbsOut;
        Description_Caption.Text = LocMain.Cloud_Description_Watermark;

        // A change to either air temperature recalculates the plenum mode and the water limits.
        ExhaustAir.AirTemperature.ValueChanged += BIR_ValueChanged;
        FreshAir.AirTemperature.ValueChanged += BIR_ValueChanged;

        // Shows or hides the water box when the plenum choice changes.
        DeliveryPlenum.ItemChanged += DeliveryPlenum_ItemChanged;

        // Resources and handlers are set before base.OnLoad so the loaded panel starts with its
        // captions in place.
        base.OnLoad(e);

        // Options saved with version 1 or 2 restore the super-user button and the measure system.
        // Any other version is ignored.
        if (jsonFormOptions != null)
        {
          // The options JSON comes from token 0 of the stored selection, which has the header
          // layout of SaveSelectionData.
          JObject o = JObject.Parse(jsonFormOptions);
          int version = (int)o["version"];
          if (version == 1 || version == 2)
          {
            // The super-user button is switched on only when the stored options contain the key
            // and super-user mode is offered in this build.
            if (o.ContainsKey("button_superuser") && Common.showSuperUser)
            {
              BottomButtonState(BottomButtons.SuperUser, true);
            }
            // The stored integer is cast straight to the enum. Setup keeps this value because
            // jsonFormOptions is set.
            mSystem = (MeasureSystems)(int)o["measure_system"];
          }
        }

        // Setup runs after base.OnLoad, so the input boxes are already in the container when they
        // are filled.
        Setup();
      }



      //-----------------------
      //--- Events Handlers ---
      //-----------------------
      private void Check_SizeChanged(object sender, EventArgs e)
      {
        //--- Resize result page ---
        if (show_results != null && winRender != null && show_results.Visible)
        {
          // Uses the width of this panel's own container, not that of the result panel.
          winRender.ResizeControls(control_container.Width);
        }
      }

      /// <summary>
      /// Hides the water box when "no plenum" is chosen. SetOperatingData and BuildDocument test
      /// the same index to leave the plenum out.
      /// </summary>
      private void DeliveryPlenum_ItemChanged(object sender, BasicComboRow.SelectedItem e)
      {
        // Index 0 is the "no plenum" option.
        WaterPlenum.Visible = (DeliveryPlenum.SelectedIndex != 0);
      }

      /// <summary>
      /// Runs on configurator option changes and on filter changes. For REPURO it passes the filter
      /// to the calculator and then lets the calculator narrow the flow and pressure rows for the
      /// chosen model.
      /// </summary>
      private void config_Changed(object sender, ConfigBuilder.OptionArgs e)
      {
        // The panel title follows the commercial code of the current model.
        Title = config.CommercialCode;

        if (unit_code == "REPURO")
        {
          // Index 0 is the G4 filter and index 1 is F7, matching the order used in FillUpData.
          uCalc.FreshSideFilter = (FreshFilter.SelectedIndex == 0 ? "G4" : "F7");
          // Rows are passed in this order, and UpdateBasicInputRows keeps that order when it
          // writes the calculator's values back.
          UpdateBasicInputRows(ExhaustAir.AirFlow, ExhaustAir.EffectivePressure, FreshAir.AirFlow, FreshAir.EffectivePressure);
        }

        // Repeats the rule of DeliveryPlenum_ItemChanged, so the water box also follows option
        // changes.
        WaterPlenum.Visible = (DeliveryPlenum.SelectedIndex != 0);
      }

      /// <summary>
      /// Handles the buttons of both the input panel and the result panel. Sender is the clicked
      /// button. Setting e.handled marks the click as dealt with here. e.Data carries the new
      /// system or language into this handler, and carries the print stream or documentation keys
      /// back out.
      /// </summary>
      private void BottomButtons_Click(object sender, BackPanel.ButtonsArgs e)
      {
        Control mButton = (Control)sender;

        // A disabled button is ignored. Calculate disables its own button while it runs, so
        // repeated clicks during a calculation do nothing.
        if (!mButton.Enabled)
        { return; }
        //----------------------------
        //--- SAVE TO DISK ---
        //----------------------------
        if (e.FiredButton == BottomButtons.SaveToDisk)
        {
          e.handled = true;
          SaveFileDialog mDialog = new SaveFileDialog();
          // A slash is not valid in a file name, so it is replaced by a dash.
          mDialog.FileName = UnitData.CommercialCode.Replace("/", "-");
          mDialog.DefaultExt = "pdf";
          // Three filter entries: PDF, RTF and Excel, which match the three cases below.
          mDialog.Filter = "Adobe PDF (*.pdf)|*.pdf|Rich Text Format (*.rtf)|*.rtf|Microsoft Excel (*.xlsx)|*.xlsx";
          if (mDialog.ShowDialog(this) == DialogResult.OK)
          {
            // Wait cursor during the export. It is reset after the switch, whichever format was
            // chosen.
            Cursor = Cursors.WaitCursor;
            // FilterIndex is 1-based and follows the order of the entries in Filter.
            switch (mDialog.FilterIndex)
            {
              case 1:
                Common.SavePDF(mDialog.FileName, UnitData.CommercialCode, result_document);
                break;
              case 2:
                Common.SaveRTF(mDialog.FileName, UnitData.CommercialCode, result_document);
                break;
              case 3:
                Common.SaveXLS(mDialog.FileName, UnitData.CommercialCode, result_document);
                break;
            }
            Cursor = Cursors.Default;
          }
        }
        //----------------------------
        //--- SEND VIA MAIL ---
        //----------------------------
        else if (e.FiredButton == BottomButtons.SendViaMail)
        {
          e.handled = true;

          // Sends the current report under the commercial code.
          Common.SendViaMail(UnitData.CommercialCode, result_document, null);
        }
        //----------------------------
        //--- CLOUD UPLOAD ---
        //----------------------------
        else if (e.FiredButton == BottomButtons.CloudUpload)
        {
          e.handled = true;

          // An upload needs a logged-in user and a Yes answer before anything is sent.
          if (!MySession.Current.User.isLogged)
          {
            MessageBox.Show(this, LocMain.Cloud_NotLogged, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
          }

          if (MessageBox.Show(this, LocMain.Cloud_SaveTo, LocMain.Cloud_Title, MessageBoxButtons.YesNo) == DialogResult.No)
          {
            return;
          }

          // UploadToCloud returns -1 on failure, and any other value counts as success.
          if (UploadToCloud() != -1)
          {
            MessageBox.Show(this, LocMain.Cloud_SaveOk, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Question);
          }
          else
          {
            MessageBox.Show(this, LocMain.Cloud_SaveError, LocMain.Cloud_Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }

        else if (e.FiredButton == BottomButtons.SuperUser)
        {
          // Rechecks each visible BasicAWbox in the container. This branch leaves e.handled unset.
          foreach (Control item in control_container.Controls)
          {
            if (item is BasicAWbox && item.Visible)
            {
              (item as BasicAWbox).ReCheck();
            }
          }

          // Hidden sizes in the configurator are shown while the super-user button is on.
          config.ShowHiddenSizes = BottomButtonState(BottomButtons.SuperUser);
        }
        //---------------------------
        //--- COPY TO CLIPBOARD ---
        //---------------------------
        else if (e.FiredButton == BottomButtons.CopyToClipboard)
        {
          e.handled = true;

          // The report is rendered to RTF text under the commercial code.
          var content = Common.SaveRTF(UnitData.CommercialCode, result_document);

          // A RichTextBox turns the RTF into plain text, so the clipboard holds both a formatted
          // and a plain version.
          var mRTF = new System.Windows.Forms.RichTextBox();
          mRTF.Rtf = content;
          DataObject doj = new DataObject();
          doj.SetText(content, TextDataFormat.Rtf);
          doj.SetText(mRTF.Text, TextDataFormat.Text);
          // The data object goes on the clipboard with both formats.
          Clipboard.SetDataObject(doj);
        }
        //---------------------------
        //--- SHOW DOCUMENTATION ---
        //---------------------------
        else if (e.FiredButton == BottomButtons.ShowDocumentation)
        {
          // Passes the unit code and the tab caption on to whoever handles the documentation
          // request.
          e.Data = new string[] { unit_code, Common.FindControl<TabPage>(this).Text };
        }
        //-----------------------
        //--- PRINT PDF ---
        //-----------------------
        else if (e.FiredButton == BottomButtons.Print)
        {
          // The PDF is written into memory rather than to a file. This branch leaves e.handled
          // unset.
          MemoryStream mResult = new MemoryStream();
          // The stream is handed on only when the PDF was written successfully.
          if (Common.SavePDF(mResult, false, UnitData.CommercialCode, result_document))
          {
            e.Data = mResult;
          }
        }
        //-----------------------
        //--- MEASURE SYSTEM CHANGED ---
        //-----------------------
        else if (e.FiredButton == BottomButtons.ChangeMeasureSystem)
        {
          e.handled = true;

          // e.Data holds the newly chosen MeasureSystems value. When it is null nothing changes.
          if (e.Data != null)
          {
            // Picking the system already in use returns early, so the inputs and the report are
            // not rebuilt.
            if (mSystem == MeasureSystems.International && (MeasureSystems)e.Data == MeasureSystems.International)
            { return; }
            if (mSystem == MeasureSystems.Imperial && (MeasureSystems)e.Data == MeasureSystems.Imperial)
            { return; }
            if (mSystem == MeasureSystems.UserDefined && (MeasureSystems)e.Data == MeasureSystems.UserDefined)
            { return; }

            // Storing the new system before UpdateMeasureSystem lets the input rows and the
            // rebuilt report use it.
            mSystem = (MeasureSystems)e.Data;
            UpdateMeasureSystem();
          }
        }
        //-----------------------
        //--- APPLICATION LANGUAGE CHANGED ---
        //-----------------------
        else if (e.FiredButton == BottomButtons.ChangeApplicationLanguage)
        {
          e.handled = true;

          // e.Data holds the chosen language name. When it is null nothing changes.
          if (e.Data != null)
          {
            // A null language means the report uses the application language.
            if ((string)e.Data == MySession.Current.oLang.Application)
            {
              current_language = null;
            }
            else
            {
              current_language = (string)e.Data;
            }
            // Only the report is rebuilt in the new language. The input panel keeps its captions.
            buildResults();
          }
        }
        //----------------------------
        //--- CALCULATE UNIT ---
        //----------------------------
        else if (e.FiredButton == BottomButtons.Calculate)
        {
          //-------------------------------
          //--- Validating entries
          //-------------------------------

          if (!BottomButtonState(BottomButtons.SuperUser))
          {
            // Only visible boxes are checked, so a hidden plenum box with bad values does not
            // block the calculation. Super-user mode skips this check entirely.
            if (control_container.Controls.OfType<BasicRPairbox>().Count(o => o.HasError() && o.Visible == true) > 0 ||
                control_container.Controls.OfType<BasicRPwaterbox>().Count(o => o.HasError() && o.Visible == true) > 0)
            {
              MessageBox.Show(this.FindForm(), LocMain.Selection_MaskErrors, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
              return;
            }
          }

          //-------------------------------
          //--- Unit calculation
          //-------------------------------

          mButton.Enabled = false;
          // From here the click counts as handled, even when the calculation then fails.
          e.handled = true;
          this.Cursor = Cursors.WaitCursor;
          // A new data set is built for each calculation, so results from an earlier run never
          // carry into this one.
          UnitData = new sAirRecovery();
          // The new data set takes the unit code and the model currently chosen in the
          // configurator.
          UnitData.UnitCode = unit_code;
          UnitData.CommercialCode = config.CommercialCode;
          // Copies every input into the new data set. The plenum part is copied only when a plenum
          // is chosen.
          SetOperatingData(UnitData);
          // In super-user mode a failed calculation still produces a report. The errors then
          // appear in a warning box inside the report.
          if (!uCalc.CalculateUnit(UnitData) && !BottomButtonState(BottomButtons.SuperUser))
          {
            Cursor = Cursors.Default;
            // The error text lists every message the calculator left in UnitData.Messages, one per
            // line, below a general no-selection line.
            MessageBox.Show(this.FindForm(), valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages, null, false).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Re-enables the button so the user can change the inputs and try again.
            mButton.Enabled = true;
            return;
          }

          //-------------------------------------
          //--- Setup parameters for results
          //-------------------------------------

          show_results = new BackPanel();
          // The result panel is titled with the commercial code of the calculated model.
          show_results.Title = UnitData.CommercialCode;
          // The result panel always offers save, mail, print, clipboard and language. Cloud,
          // measure system and documentation are added by feature flag.
          show_results.ShowButtons = BottomButtons.SaveToDisk | BottomButtons.SendViaMail | BottomButtons.Print | BottomButtons.CopyToClipboard |
                     BottomButtons.ChangeApplicationLanguage;
          if (AppFeatures.ShowCloud)
          {
            show_results.ShowButtons |= BottomButtons.CloudUpload;
          }
          if (AppFeatures.ShowMeasures)
          {
            show_results.ShowButtons |= BottomButtons.ChangeMeasureSystem;
          }
          // Documentation is offered only if it is enabled on this panel, which InitCheck set from
          // hasDocuments.
          if (BottomButtonEnable(BottomButtons.ShowDocumentation) && AppFeatures.ShowDocumentation)
          {
            show_results.ShowButtons |= BottomButtons.ShowDocumentation;
          }
          // Size navigation is added only when there is more than one size. Menu index 0 is
          // "previous" and index 1 is "next", and SizeMove relies on those indices.
          if (config.SizesNumber != 1)
          {
            show_results.MenuAdd("movePrevious", LocMain.Selection_SizePrevious, SizeMove, false);
            show_results.MenuAdd("moveNext", LocMain.Selection_SizeNext, SizeMove, false);

            // With three sizes and index 0, previous is disabled and next enabled. At index 2 it
            // is the other way round.
            show_results.MenuEnabled(0, config.SizeIndex != 0);
            show_results.MenuEnabled(1, !(config.SizeIndex == config.SizesNumber - 1));
          }
          // Clicks on the result panel reach this handler, so the save and export buttons use this
          // panel's UnitData and result_document.
          show_results.ClickedButton += BottomButtons_Click;
          show_results.ClosingPanel += ClosingResults;
          // The result panel keeps a reference back to this panel in its Tag.
          show_results.Tag = this;

          //-------------------------------------
          //--- Create result page
          //-------------------------------------

          current_language = null;
          // A new result panel always starts in the application language.
          buildResults();

          this.Cursor = Cursors.Default;

          // The result panel opens in the same parent as this panel.
          show_results.Show(Parent);
          mButton.Enabled = true;
        }
      }

      /// <summary>
      /// Frees the browser that holds the report preview when the result panel closes.
      /// </summary>
      private void ClosingResults(object sender, EventArgs e)
      {
        // Any error here, such as an empty container or a first control that is not a WebBrowser,
        // is ignored.
        try
        {
          ((WebBrowser)show_results.control_container.Controls[0]).Dispose();
        }
        catch
        { }
      }

      /// <summary>
      /// Serializes the selection as a three-item JSON array. The items are a header with version,
      /// names, catalog, subtype and measure system, then the full UnitData, then the two combo
      /// indices. The token-list constructor and OnLoad read it back by these positions and keys.
      /// </summary>
      private string SaveSelectionData()
      {
        // The version number here must stay among the values OnLoad accepts, which are 1 and 2.
        JObject selection = new JObject(
          new JProperty("version", 2),
          new JProperty("selName", this.Name),
          new JProperty("unitCode", unit_code),
          new JProperty("comCode", config.CommercialCode),
          new JProperty("unitCatalog", CountryInfo.Catalog),
          new JProperty("unitType", GetSubType(unit_code)),
          new JProperty("measure_system", mSystem)
        );

        // Keys and values here are what the token-list constructor reads into fresh_filter and
        // delivery_plenum.
        JObject extras = new JObject(
          new JProperty("fresh_filter", FreshFilter.SelectedIndex),
          new JProperty("delivery_plenum", DeliveryPlenum.SelectedIndex)
        );

        // UnitData is serialized and parsed again, so it sits in the array as a JSON object and
        // not as a quoted string.
        return JsonConvert.SerializeObject(new List<JToken>() {
          selection,
          JObject.Parse(JsonConvert.SerializeObject(UnitData)),
          extras
        }, Newtonsoft.Json.Formatting.None);
      }

      private int UploadToCloud()
      {
        // -1 means failure, both for an exception and for a failure value returned by the service.
        int result = -1;
        try
        {
          // A new service proxy is created for each upload.
          Magellano.CloudingService.magCloud proxy = new Magellano.CloudingService.magCloud();
          // One call sends the user's credentials, the application version, the unit identifiers,
          // the commercial code, the description and the selection JSON. The service's return
          // value is passed back as the result.
          result = proxy.AddSelection(MySession.Current.User.Email, EncryptString(MySession.Current.User.Password, Fmt_3d(-1d)),
            Common.ApplicationInfo.ProductFullVersion,
            GetSubType(unit_code),
            unit_code,
            CountryInfo.Catalog,
            config.CommercialCode,
            UnitData.Description,
            SaveSelectionData());
        }
        catch (Exception ex)
        {
          // Logs the exception message and reports failure to the caller.
          Logger.WriteLine("Check_RP -> Saving to Cloud: " + ex.Message, true);
          return -1;
        }

        return result;
      }

      /// <summary>
      /// Menu handler. Sender's Name is the key given to MenuAdd, so any item other than moveNext
      /// steps back.
      /// </summary>
      private void SizeMove(object sender, EventArgs e)
      {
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
      /// Steps the configurator one size, recalculates UnitData in place and rebuilds the report.
      /// It does nothing unless the result panel exists and still has a parent.
      /// </summary>
      public void SizeMove(bool next)
      {
        Cursor = Cursors.WaitCursor;

        // A result panel that was never created or has been closed means there is no report to
        // update.
        if (show_results == null || show_results.Parent == null)
        { return; }

        if (next)
        {
          // False means the configurator refused the step. The forced SizeNext(true) is tried only
          // after the user agrees.
          if (!config.SizeNext())
          {
            Cursor = Cursors.Default;
            // When the step fails and the current size is already the last one, it returns
            // silently. Otherwise the user is asked whether to force the step.
            if (config.SizeIndex == config.SizesNumber - 1)
            {
              return;
            }
            // A No answer falls through to the recalculation below at the unchanged size.
            if (MessageBox.Show(this, Common.ResX(valnoLio.Configurator.Error_SizeNext), valnoLio.Selection.Calculate, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
              //--- Try force
              Cursor = Cursors.WaitCursor;
              if (!config.SizeNext(true))
              {
                Cursor = Cursors.Default;
                MessageBox.Show(this, valnoLio.Configurator.Error_SizeMove, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
              }
            }
          }
        }
        else
        {
          // Same flow as the forward step, with the first size as the silent limit.
          if (!config.SizePrevious())
          {
            Cursor = Cursors.Default;
            // When the current size is already the first one, it returns silently.
            if (config.SizeIndex == 0)
            {
              return;
            }
            // A No answer here also falls through and recalculates at the current size.
            if (MessageBox.Show(this, Common.ResX(valnoLio.Configurator.Error_SizePrev), valnoLio.Selection.Calculate, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
              Cursor = Cursors.WaitCursor;
              if (!config.SizePrevious(true))
              {
                Cursor = Cursors.Default;
                MessageBox.Show(this, valnoLio.Configurator.Error_SizeMove, valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
              }
            }
          }
        }

        // The session super-user flag is raised only for the duration of the recalculation and
        // cleared once it succeeds.
        MySession.Current.SuperUser = BottomButtonState(BottomButtons.SuperUser);
        // The configurator's new code becomes the unit's commercial code before the calculation.
        UnitData.CommercialCode = config.CommercialCode;
        // Clears the previous results but keeps the entered conditions, so the new size is
        // calculated with the same inputs.
        UnitData.AmbientSide.ResetButConditions();
        UnitData.RoomSide.ResetButConditions();
        // On failure outside super-user mode the messages are shown and the report is not rebuilt.
        if (!uCalc.CalculateUnit(UnitData) && !BottomButtonState(BottomButtons.SuperUser))
        {
          Cursor = Cursors.Default;
          MessageBox.Show(this, valnoLio.Selection.noSelection + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, Common.GetErrorText(UnitData.Messages, null, false).ToArray()), valnoLio.Selection.Calculate, MessageBoxButtons.OK, MessageBoxIcon.Error);
          return;
        }
        MySession.Current.SuperUser = false;

        // Keeps the menu state in line with the new size: "previous" is disabled at index 0, and
        // "next" is disabled at the last size.
        show_results.MenuEnabled(0, config.SizeIndex != 0);
        show_results.MenuEnabled(1, !(config.SizeIndex == config.SizesNumber - 1));

        config.ReCheck();
        // The result title and the report follow the new size.
        show_results.Title = UnitData.CommercialCode;
        buildResults();
        Cursor = Cursors.Default;
      }

      /// <summary>
      /// Sets the default, minimum and maximum of every input row from the calculator. For REPURO
      /// it also shows and fills the filter and plenum rows. For other units those two rows keep
      /// the state they already had.
      /// </summary>
      private void FillUpData()
      {
        if (unit_code == "REPURO")
        {
          FreshFilter.Visible = true;
          // Filter items are G4 then F7. config_Changed and BuildDocument rely on index 0 being G4
          // and index 1 being F7.
          FreshFilter.Setup(valnoLio.Selection.GroupFreshAirFilter, new string[] { valnoLio.Selection.filterG4, valnoLio.Selection.filterF7 }, 0);

          DeliveryPlenum.Visible = true;
          // Plenum items are none, mono and multi. Index 0 leaves the plenum out everywhere, and
          // index 2 adds the M to the model name in the report.
          DeliveryPlenum.Setup(valnoLio.Selection.GroupDeliveryPlenum, new string[] { valnoLio.Selection.OptionNo, valnoLio.Selection.plenumMono, valnoLio.Selection.plenumMulti }, 0);
        }

        # region -- RoomSide ---
        // Each Setup receives a default, a minimum, a maximum and, as the last argument, the name
        // of the AldenexSystem quantity of the row, or "%" for humidity.
        ExhaustAir.AirTemperature.Setup(uCalc.EXHAUST_TEMPERATURE, uCalc.EXHAUST_TEMPERATURE_MIN, uCalc.EXHAUST_TEMPERATURE_MAX, Common.GetMemberName(() => AldenexSystem.AirTemperature));
        // Humidity limits are fixed at 0 to 100 instead of being taken from the calculator.
        ExhaustAir.RelativeHumidity.Setup(uCalc.EXHAUST_RELATIVE_HUMIDITY, 0, 100, "%");
        ExhaustAir.AirFlow.Setup(uCalc.EXHAUST_FLOW, uCalc.EXHAUST_FLOW_MIN, uCalc.EXHAUST_FLOW_MAX, Common.GetMemberName(() => AldenexSystem.AirFlow));
        ExhaustAir.EffectivePressure.Setup(uCalc.EXHAUST_PRESSURE, uCalc.EXHAUST_PRESSURE_MIN, uCalc.EXHAUST_PRESSURE_MAX, Common.GetMemberName(() => AldenexSystem.AirEffectivePressure));
        #endregion
        # region -- AmbientSide ---
        // The fresh box uses the calculator's FRESH values, set up the same way as the exhaust
        // box.
        FreshAir.AirTemperature.Setup(uCalc.FRESH_TEMPERATURE, uCalc.FRESH_TEMPERATURE_MIN, uCalc.FRESH_TEMPERATURE_MAX, Common.GetMemberName(() => AldenexSystem.AirTemperature));
        FreshAir.RelativeHumidity.Setup(uCalc.FRESH_RELATIVE_HUMIDITY, 0, 100, "%");
        FreshAir.AirFlow.Setup(uCalc.FRESH_FLOW, uCalc.FRESH_FLOW_MIN, uCalc.FRESH_FLOW_MAX, Common.GetMemberName(() => AldenexSystem.AirFlow));
        FreshAir.EffectivePressure.Setup(uCalc.FRESH_PRESSURE, uCalc.FRESH_PRESSURE_MIN, uCalc.FRESH_PRESSURE_MAX, Common.GetMemberName(() => AldenexSystem.AirEffectivePressure));
        #endregion
        # region -- Plenum ---
        // After setup the mode is left as Cooling. BIR_ValueChanged recalculates it from the
        // temperatures.
        plenumMode = uCalc.SetPlenumMode(FreshAir.AirTemperature.InputValue.Value, ExhaustAir.AirTemperature.InputValue.Value);
        // DeltaT limits are fixed at 0 to 100.
        WaterPlenum.DeltaT.Setup(uCalc.PLENUM_DT, 0, 100, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
        // The water in and out limits are read after SetPlenumMode has run for the initial
        // temperatures.
        WaterPlenum.WaterInTemperature.Setup(uCalc.PLENUM_WATER_IN, uCalc.PLENUM_WATER_IN_MIN, uCalc.PLENUM_WATER_IN_MAX, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
        WaterPlenum.WaterOutTemperature.Setup(uCalc.PLENUM_WATER_OUT, uCalc.PLENUM_WATER_OUT_MIN, uCalc.PLENUM_WATER_OUT_MAX, Common.GetMemberName(() => AldenexSystem.WaterTemperature));
        // Water flow has no upper limit.
        WaterPlenum.WaterFlow.Setup(0d, 0d, null, Common.GetMemberName(() => AldenexSystem.WaterFlow));
        // Glycol runs from 0 to 55 percent and starts at 0, which leaves glycol disabled in
        // SetOperatingData.
        WaterPlenum.Glycol.Setup(0, 0, 55, "%");
        plenumMode = OperatingMode.Cooling;
        #endregion
      }

      /// <summary>
      /// Sets up the converter for mSystem, gives each listed row the same system and rebuilds the
      /// report. An unknown system returns before any row changes.
      /// </summary>
      private void UpdateMeasureSystem()
      {
        switch (mSystem)
        {
          case MeasureSystems.Aldenex:
            mSystem_converter.SetAldenexSystem();
            break;
          case MeasureSystems.UserDefined:
            // User-defined replaces the converter with the session's user system instead of
            // reconfiguring the current one.
            mSystem_converter = MySession.Current.UserSystem;
            break;
          case MeasureSystems.Imperial:
            mSystem_converter.SetImperialSystem();
            break;
          case MeasureSystems.International:
            mSystem_converter.SetInternationalSystem();
            break;
          default:
            return;
        }

        // The glycol row is not in this list and keeps its own setting.
        ExhaustAir.AirTemperature.MeasureSystem = mSystem;
        ExhaustAir.RelativeHumidity.MeasureSystem = mSystem;
        ExhaustAir.AirFlow.MeasureSystem = mSystem;
        ExhaustAir.EffectivePressure.MeasureSystem = mSystem;

        FreshAir.AirTemperature.MeasureSystem = mSystem;
        FreshAir.RelativeHumidity.MeasureSystem = mSystem;
        FreshAir.AirFlow.MeasureSystem = mSystem;
        FreshAir.EffectivePressure.MeasureSystem = mSystem;

        WaterPlenum.DeltaT.MeasureSystem = mSystem;
        WaterPlenum.WaterInTemperature.MeasureSystem = mSystem;
        WaterPlenum.WaterOutTemperature.MeasureSystem = mSystem;
        WaterPlenum.WaterFlow.MeasureSystem = mSystem;

        // Rebuilds the report when a result panel exists. Before the first calculation this does
        // nothing.
        buildResults();
      }

      /// <summary>
      /// Does nothing until a result panel exists, so the measure system and language can change
      /// before any calculation.
      /// </summary>
      private void buildResults()
      {
        // No report exists before the first calculation.
        if (show_results == null) { return; }

        // A new document each time, so nothing from the previous build stays in it.
        result_document = new Document();
        BuildDocument(result_document);

        // A new renderer for each build. The field is replaced so that later resizes act on the
        // current preview.
        winRender = new WinFormRenderer2();

        var preview = winRender.Render(result_document, null);
        preview.Dock = DockStyle.Fill;

        WebBrowser oldBrowser = null;
        // The preview sits at index 0 of the result container. The old preview is disposed after
        // Clear, once it has been removed from its parent.
        if (show_results.control_container.Controls.Count > 0)
        {
          // The cast to WebBrowser throws if index 0 holds any other type of control.
          oldBrowser = ((WebBrowser)show_results.control_container.Controls[0]);
        }
        //--- Clear and add new ---
        show_results.Clear();
        if (oldBrowser != null)
        { oldBrowser.Dispose(); }

        show_results.Add(preview);
        // The preview is sized right after it is added. Check_SizeChanged keeps it sized later on.
        winRender.ResizeControls(0);

        // When the session forceHTML flag is set, the preview HTML is also written to a file on
        // the desktop in the page's own encoding.
        if (MySession.Current.forceHTML)
        {
          var b = ((WebBrowser)show_results.control_container.Controls[0]);
          System.IO.File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "goofy.html"), b.Document.Body.Parent.OuterHtml, Encoding.GetEncoding(b.Document.Encoding));
        }
      }

      //-------------------
      private void UpdateBasicInputRows(params BasicInputRow[] args)
      {
        // Copies each row's value and limits into a control_item, in argument order.
        List<control_item> objs = new List<control_item>();
        foreach (var item in args)
        {
          // The InputValue cast throws if a row has no value.
          objs.Add(new control_item()
          {
            value = (double)item.InputValue,
            minimum_value = item.MinimumValue,
            maximum_value = item.MaximumValue
          });
        }

        // The calculator may adjust values and bounds for the chosen model. In super-user mode
        // only the bounds are applied, so the values the user typed are kept.
        uCalc.UpdateOptions(config.CommercialCode, objs);

        // objs[n] belongs to args[n] because both lists keep the order of the arguments.
        for (int n = 0; n < objs.Count; n++)
        {
          if (BottomButtonState(BottomButtons.SuperUser))
          {
            args[n].UpdateBounds(objs[n].minimum_value, objs[n].maximum_value);
          }
          else
          {
            // Outside super-user mode the row takes the calculator's value as well as its limits.
            args[n].Setup(objs[n].value, objs[n].minimum_value, objs[n].maximum_value);
          }
        }
      }

      //---------------
      private void BIR_ValueChanged(object sender, BasicInputRow.ValidatingErrors e)
      {
        // The plenum mode depends on both the fresh and the exhaust temperature. The water
        // temperature defaults and limits are recalculated whenever either temperature changes.
        plenumMode = uCalc.SetPlenumMode(FreshAir.AirTemperature.InputValue.Value, ExhaustAir.AirTemperature.InputValue.Value);
        // Only the water in and out rows are set up again. DeltaT, flow and glycol keep their
        // values.
        WaterPlenum.WaterInTemperature.Setup(uCalc.PLENUM_WATER_IN, uCalc.PLENUM_WATER_IN_MIN, uCalc.PLENUM_WATER_IN_MAX);
        WaterPlenum.WaterOutTemperature.Setup(uCalc.PLENUM_WATER_OUT, uCalc.PLENUM_WATER_OUT_MIN, uCalc.PLENUM_WATER_OUT_MAX);
      }

      //--- Set operating data
      private void SetOperatingData(sAirRecovery unitDS)
      {
        // Writes the panel inputs into unitDS. Only Calculate calls it, each time with a new
        // sAirRecovery.
        unitDS.Description = Description_Text.Text;

        // ResetAll clears a side before its four conditions are set.
        unitDS.RoomSide.ResetAll();
        // Temperatures are rounded to 5 decimals to drop conversion noise.
        unitDS.RoomSide.DryTemperature = Math.Round((double)ExhaustAir.AirTemperature.InputValue, 5);
        // Humidity and pressure are taken as entered, without rounding.
        unitDS.RoomSide.RelativeHumidity = (double)ExhaustAir.RelativeHumidity.InputValue;
        // Air flow is truncated to an integer. For example, 250.7 becomes 250.
        unitDS.RoomSide.Flow = (int)ExhaustAir.AirFlow.InputValue;
        unitDS.RoomSide.EffectivePressure = (double)ExhaustAir.EffectivePressure.InputValue;

        // The ambient side is filled from the fresh box in the same way.
        unitDS.AmbientSide.ResetAll();
        unitDS.AmbientSide.DryTemperature = Math.Round((double)FreshAir.AirTemperature.InputValue, 5);
        unitDS.AmbientSide.RelativeHumidity = (double)FreshAir.RelativeHumidity.InputValue;
        unitDS.AmbientSide.Flow = (int)FreshAir.AirFlow.InputValue;
        unitDS.AmbientSide.EffectivePressure = (double)FreshAir.EffectivePressure.InputValue;

        // With index 0 the plenum part is not touched, so HasPlenum is not set here.
        if (DeliveryPlenum.SelectedIndex != 0)
        {
          unitDS.Plenum.ResetAll();
          unitDS.Plenum.HasPlenum = true;
          // The temperature difference is rounded to 5 decimals like the air temperatures.
          unitDS.Plenum.DTplenum = Math.Round(WaterPlenum.DeltaT.InputValue.Value, 5);
          // The plenum is sized on the fresh air flow.
          unitDS.Plenum.selection.airFlow = unitDS.AmbientSide.Flow;
          unitDS.Plenum.room.cool.temperatureWaterIn = Math.Round(WaterPlenum.WaterInTemperature.InputValue.Value, 5);
          unitDS.Plenum.room.cool.glycol.Type = WaterPlenum.GlycolType.SelectedIndex == 0 ? Aldenex.RalvaNo.GlycolType.Ethylene : Aldenex.RalvaNo.GlycolType.Ethylene;
          // The percentage is copied as entered. A value of 0 also turns glycolEnabled off on the
          // next line.
          unitDS.Plenum.room.cool.glycol.Percentage = WaterPlenum.Glycol.InputValue.Value;
          // Glycol is enabled only for a percentage above zero.
          unitDS.Plenum.room.cool.glycolEnabled = WaterPlenum.Glycol.InputValue.Value > 0d;
          // Method index 1 means the water flow is given. Any other index means the outlet
          // temperature is given. Both the cooling and heating blocks are filled, so either mode
          // can be reported.
          if (WaterPlenum.CalculationMethod.SelectedIndex == 1)
          {
            unitDS.Plenum.room.cool.temperatureWaterOut = 0d;
            unitDS.Plenum.room.cool.waterFlow = WaterPlenum.WaterFlow.InputValue.Value;
            unitDS.Plenum.room.cool.waterFlowSelected = true;
          }
          else
          {
            unitDS.Plenum.room.cool.waterFlow = 0d;
            unitDS.Plenum.room.cool.waterFlowSelected = false;
            unitDS.Plenum.room.cool.temperatureWaterOut = Math.Round(WaterPlenum.WaterOutTemperature.InputValue.Value, 5);
          }

          // The heating block repeats the cooling inputs: the same inlet temperature, glycol
          // values and calculation method.
          unitDS.Plenum.room.heat.temperatureWaterIn = Math.Round(WaterPlenum.WaterInTemperature.InputValue.Value, 5);
          unitDS.Plenum.room.heat.glycol.Type = WaterPlenum.GlycolType.SelectedIndex == 0 ? Aldenex.RalvaNo.GlycolType.Ethylene : Aldenex.RalvaNo.GlycolType.Ethylene;
          unitDS.Plenum.room.heat.glycol.Percentage = WaterPlenum.Glycol.InputValue.Value;
          unitDS.Plenum.room.heat.glycolEnabled = WaterPlenum.Glycol.InputValue.Value > 0d;
          if (WaterPlenum.CalculationMethod.SelectedIndex == 1)
          {
            unitDS.Plenum.room.heat.temperatureWaterOut = 0d;
            unitDS.Plenum.room.heat.waterFlow = WaterPlenum.WaterFlow.InputValue.Value;
            unitDS.Plenum.room.heat.waterFlowSelected = true;
          }
          else
          {
            unitDS.Plenum.room.heat.waterFlow = 0d;
            unitDS.Plenum.room.heat.waterFlowSelected = false;
            unitDS.Plenum.room.heat.temperatureWaterOut = Math.Round(WaterPlenum.WaterOutTemperature.InputValue.Value, 5);
          }
        }
      }




      /// <summary>
      /// Fills the report from UnitData and the panel state. It writes the model line, description
      /// and embedded selection, then warning boxes, certifications and notes, the optional plenum
      /// table, and the summary, exhaust and fresh tables with their fan tables. Each number goes
      /// through mDot, which converts it with mSystem_converter and formats it for
      /// current_language.
      /// </summary>
      private void BuildDocument(Document document)
      {
        Table mTable;
        TableRow mRow;
        Paragraph mTemp;

        // 5 is the bottom gap of a table followed by its fan table, and 15 the gap after a
        // finished block.
        int mvSpace = 5;
        int mhSpace = 15;
        FloatingDot mDot = new FloatingDot();
        mDot.SetConversions(mSystem_converter);      // Aldenex values conversions
        mDot.SetLocalization(current_language);  // Double/Integer separator

        mDot.ParseCertifications(UnitData.Certifications);

        // The report header shows the commercial code, and the footnote holds a disclaimer text
        // from the resources.
        document.Owner = null;
        document.Language = current_language;
        document.Title = UnitData.CommercialCode;
        document.CustomizeHeaderSection = UnitData.CommercialCode;
        document.PrintDisclaimerFootNote = Common.ResX(ResourceManagers.Report_Offer, "prw_Disclaimer_NoBindingData", current_language);

        document.Add(new Section(Common.ResX(ResourceManagers.Main, "Title", current_language)));

        // The model line is bold, starting with the label and the commercial code. The REPURO
        // suffix below is appended to this same paragraph.
        mTemp = new Paragraph(Common.ResX(ResourceManagers.Report_Offer, "Model", current_language) + UnitData.CommercialCode, TextFormat.Bold);
        mTemp.Margin = new Padding(0, 0, 0, mhSpace);
        // Builds the model suffix from the options. F7 filter, multi plenum and size 450 or larger
        // give "<code> +FF7 + PLSM650W". With G4, mono plenum and a smaller size the result is
        // "<code> + PLS350W".
        if (unit_code == "REPURO")
        {
          if (FreshFilter.SelectedIndex == 1)
            mTemp.Value.Add(" +FF7");
          if (DeliveryPlenum.SelectedIndex != 0)
          {
            mTemp.Value.Add(" + PLS");
            if (DeliveryPlenum.SelectedIndex == 2)
              mTemp.Value.Add("M");
            if (config.IsSizeEqualToOrGreaterThan("450"))
              mTemp.Value.Add("650");
            else
              mTemp.Value.Add("350");
            mTemp.Value.Add("W");
          }
        }
        document.Add(mTemp);

        // The text box is tested, but the printed text comes from UnitData.Description, which
        // Calculate copied from it.
        if (!String.IsNullOrEmpty(Description_Text.Text))
        {
          mTemp = new Paragraph(Common.ResX(ResourceManagers.Cloud, "Cloud_Description", current_language) + ": " + UnitData.Description);
          mTemp.Margin = new Padding(0, 0, 0, mhSpace);
          document.Add(mTemp);
        }

        // The selection JSON is embedded in the document so the saved report can be reloaded.
        document.SelectionData = SaveSelectionData();

        //--- If unit is on discontinued stocks......

        if (IsOOP(unit_code))
        {
          // Warning box with the Discontinued text. It is added whenever IsOOP returns true for
          // the unit code.
          Box mBox = new Box();
          mBox.Preset = Box.Presets.Warning;
          mBox.Padding = new Padding(20);
          mBox.Margin = new Padding(0, 0, 0, mhSpace);
          mBox.Value.Add(new FormattedText(Common.ResX(ResourceManagers.Cloud, "Discontinued", current_language), TextFormat.Bold));
          document.Add(mBox);
        }

        //---------------------------------------------
        //--- If super user mode, add error messages
        //---------------------------------------------
        if (BottomButtonState(BottomButtons.SuperUser) && UnitData.Messages.HasErrors())
        {
          // In super-user mode, errors from a failed calculation go into this box under the
          // resource heading lines.
          Box mBox = new Box();
          mBox.Preset = Box.Presets.Warning;
          mBox.Padding = new Padding(20);
          mBox.Margin = new Padding(0, 0, 0, mhSpace);
          // The resource text is split into lines on "<br>", and empty pieces are dropped.
          foreach (var item in Common.ResX(ResourceManagers.Report_Offer, "SuperUser", current_language).Split(new string[] { "<br>" }, StringSplitOptions.RemoveEmptyEntries))
          {
            mBox.Value.Add(new FormattedText(item, TextFormat.Bold));
            mBox.Value.Add(new NewLine());
          }

          // Error lines are separated by line breaks, with none after the last.
          var mLines = Common.GetErrorText(UnitData.Messages.GetErrors(), current_language);
          for (int n = 0; n < mLines.Count; n++)
          {
            if (n > 0)
            { mBox.Value.Add(new NewLine()); }
            mBox.Value.Add(mLines[n]);
          }
          document.Add(mBox);
        }

        //-----------------------------------------------------------
        //--- If Extract Flow or Fresh Flow is too low or too high
        //-----------------------------------------------------------
        if (UnitData.Messages.FindAll(o => o.IsWarning && ((o.message == eCalcMessages.FlowRate_underminimum)
                      || (o.message == eCalcMessages.FlowRate_overmaximum)
                      || (o.message == eCalcMessages.FlowRate_InvalidForSelectedUnit)
                      || (o.message == eCalcMessages.Temperature_InvalidForSelectedUnit)
                      || (o.message == eCalcMessages.RelativeHumidity_InvalidForSelectedUnit)
                      || (o.message == eCalcMessages.WarmLab_CoolingMode))).Count > 0)
        {
          // A single italic alert paragraph is added when any warning of the listed kinds exists,
          // however many there are.
          mTemp = new Paragraph();
          mTemp.Format = TextFormat.Italic;
          mTemp.Margin = new Padding(0, 0, 0, mhSpace);
          mTemp.Value.Add(Common.ResX(ResourceManagers.Report_Offer, "alert_waterFlowOutOfSimulatedBoundaries", current_language));
          document.Add(mTemp);
        }

        if (UnitData.Certifications != null)
        {
          // A table with only a caption serves as the section heading. The logos go into the
          // paragraph after it.
          mTable = new Table(Common.ResX(ResourceManagers.Cloud, "Section_Certifications", current_language));
          mTable.Margin = new Padding(0, 0, 0, mhSpace);
          document.Add(mTable);

          mTemp = new Paragraph();
          mTemp.FontSize = document.FontSize_Notes;
          mTemp.Format = TextFormat.Italic;
          mTemp.Margin = new Padding(0, mvSpace, 0, mhSpace);
          foreach (var cert in UnitData.Certifications)
          {
            // Only the EUROVENT logo is followed by its explanatory text.
            var img = new PageDocument.Document.Image(GetImage(ImageSource.Certifications, cert));
            // Logos are kept to a height of 9 with a right gap of 25 between them.
            img.MaxHeight = 9;
            img.Margin = new Padding(0, 0, 25, 0);
            if (cert == "EUROVENT")
            {
              mTemp.Value.Add(img);
              mTemp.Value.Add(new NewLine());
              mTemp.Value.Add(new NewLine());
              mTemp.Value.Add(Common.ResX(ResourceManagers.Report_Offer, "prw_LogoEurovent", current_language));
            }
            else
            {
              mTemp.Value.Add(img);
            }
          }
          document.Add(mTemp);
        }

        // The notes come from the calculator, and the heading is added only when there is at least
        // one note.
        var mNotes = uCalc.GetNotes(false, current_language);
        if (mNotes.Count > 0)
        {
          mTable = new Table(Common.ResX(ResourceManagers.Cloud, "Section_Notes", current_language));
          mTable.Margin = new Padding(0, 0, 0, mhSpace);
          document.Add(mTable);
          document.AddRange(mNotes);
        }

        //----------------------------
        //--- Plenum ---
        //----------------------------
        if (DeliveryPlenum.SelectedIndex != 0)
        {
          // Three-column layout shared by each key-value table: caption 55, unit label 15 and a
          // right-aligned value 30, with the first two columns grey.
          mTable = new Table(Common.ResX(ResourceManagers.Report_Offer, "GroupDeliveryPlenum", current_language));
          mTable.BorderedRows = true;
          mTable.Columns.Add(new TableTextColumn("caption", 55));
          mTable.Columns.Add(new TableTextColumn("label", 15));
          mTable.Columns.Add(new TableTextColumn("value", 30, System.Drawing.StringAlignment.Far));
          mTable.Columns[0].CellBackgroundColor = TableColumnGray;
          mTable.Columns[1].CellBackgroundColor = TableColumnGray;

          // Results come from the plenum results, inlet conditions from the room blocks of the
          // plenum.
          var rData = UnitData.Plenum.results;

          // The plenum mode decides whether cooling or heating results are shown. Only the first
          // runset is reported.
          if (plenumMode == OperatingMode.Cooling)
          {

            // Blue for cooling and red for heating, on the caption header and on the value cells.
            mTable.Columns[0].HeaderBackgroundColor = TableColumnBlue;
            mTable.Columns[2].CellBackgroundColor = TableColumnBlue;

            // Each row converts one value, then reads its unit symbol and formatted text from
            // mDot.
            mDot.Convert(rData.runsets[0].cool.powerTotal.value, FloatingDot.Units.CoolingCapacity_terminal);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "CoolingPower", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].cool.powerSensible.value, FloatingDot.Units.CoolingCapacity_terminal);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "CoolingSensiblePower", current_language), mDot.Symbol, mDot.ToString());

            // Inlet air conditions come from the room block. Outlet and water results come from
            // the first runset.
            mDot.Convert(UnitData.Plenum.room.cool.temperatureAirDryBulb, FloatingDot.Units.Temperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsIn", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(UnitData.Plenum.room.cool.relativeHumidity, FloatingDot.Units.RelativeHumidity);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "relHumidityIn", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(UnitData.Plenum.room.cool.temperatureAirWetBulb, FloatingDot.Units.Temperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbuIn", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].cool.outletTemperatureAirDB, FloatingDot.Units.Temperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsOut", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].cool.outletRelativeHumidity, FloatingDot.Units.RelativeHumidity);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "relHumidityOut", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].cool.outletTemperatureAirWB, FloatingDot.Units.Temperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbuOut", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(UnitData.Plenum.room.cool.temperatureWaterIn, FloatingDot.Units.WaterTemperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempWaterIn", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].cool.temperatureWaterOut, FloatingDot.Units.WaterTemperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempWaterOut", current_language), mDot.Symbol, mDot.ToString());

            // Shows the glycol type name, a percent symbol and the percentage with no decimals.
            mTable.NewRow(UnitData.Plenum.room.cool.glycol.Type == GlycolType.Ethylene ? Common.ResX(ResourceManagers.Report_Offer, "Glycol_Ethylene", current_language) : Common.ResX(ResourceManagers.Report_Offer, "Glycol_Propylene", current_language), Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_0d(UnitData.Plenum.room.cool.glycol.Percentage));

            mDot.Convert(rData.runsets[0].cool.waterFlow, FloatingDot.Units.WaterFlow);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "WaterFlow", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].cool.pressureDrop, FloatingDot.Units.WaterPressure);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "WaterPressureDrops", current_language), mDot.Symbol, mDot.ToString());
          }
          else
          {
            mTable.Columns[0].HeaderBackgroundColor = TableColumnRed;
            mTable.Columns[2].CellBackgroundColor = TableColumnRed;

            // The heating table has fewer rows: no sensible power and no humidity or wet-bulb
            // values.
            mDot.Convert(rData.runsets[0].heat.power.value, FloatingDot.Units.HeatPower);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "HeatingPower", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(UnitData.Plenum.room.heat.temperatureAirDryBulb, FloatingDot.Units.Temperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsIn", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].heat.outletTemperatureAirDB, FloatingDot.Units.Temperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsOut", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(UnitData.Plenum.room.heat.temperatureWaterIn, FloatingDot.Units.WaterTemperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempWaterIn", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].heat.temperatureWaterOut, FloatingDot.Units.WaterTemperature);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempWaterOut", current_language), mDot.Symbol, mDot.ToString());

            mTable.NewRow(UnitData.Plenum.room.heat.glycol.Type == GlycolType.Ethylene ? Common.ResX(ResourceManagers.Report_Offer, "Glycol_Ethylene", current_language) : Common.ResX(ResourceManagers.Report_Offer, "Glycol_Propylene", current_language), Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_0d(UnitData.Plenum.room.heat.glycol.Percentage));

            mDot.Convert(rData.runsets[0].heat.waterFlow, FloatingDot.Units.WaterFlow);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "WaterFlow", current_language), mDot.Symbol, mDot.ToString());

            mDot.Convert(rData.runsets[0].heat.pressureDrop, FloatingDot.Units.WaterPressure);
            mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "WaterPressureDrops", current_language), mDot.Symbol, mDot.ToString());
          }

          document.Add(mTable);
        }

        // The page break applies only when the report is printed, not in the on-screen preview.
        document.Add(new PageDocument.Document.PageBreak() { ShowOnPrintOnly = true });

        //---------------------------------
        //--- Unit Header ---
        //---------------------------------

        mTable = new Table(Common.ResX(ResourceManagers.Cloud, "Section_SelectionData", current_language));
        // Summary of the unit: recovered heating power, absorbed electric power, efficiency,
        // specific fan power and water produced.
        mTable.Margin = new Padding(0, 0, 0, mvSpace);
        mTable.BorderedRows = true;
        mTable.Columns.Add(new TableTextColumn("caption", 55));
        mTable.Columns.Add(new TableTextColumn("label", 15));
        mTable.Columns.Add(new TableTextColumn("value", 30, System.Drawing.StringAlignment.Far));
        mTable.Columns[0].CellBackgroundColor = TableColumnGray;
        mTable.Columns[1].CellBackgroundColor = TableColumnGray;
        mDot.Convert(UnitData.Capacity, FloatingDot.Units.HeatPower);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "RecHeatingPower", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.AbsorbedPower, FloatingDot.Units.ElectricPower);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "AbsorbedPower", current_language), mDot.Symbol, mDot.ToString());
        // Efficiency is printed with no decimals.
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "RecoveryEfficiency", current_language), Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_0d(UnitData.Efficiency));
        // Specific fan power is absorbed power divided by fresh air flow converted to cubic metres
        // per hour. For example, 150 / 300 m³/h gives 0.50. A zero fresh flow divides by zero.
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "RecoverySFP", current_language), (Common.Usymb[(int)Common.ForceUnits.W] + " / " + Common.Usymb[(int)Common.ForceUnits.m3_h]), Fmt_2d(UnitData.AbsorbedPower / Generic.ConvertTo((double)UnitData.AmbientSide.Flow, AldenexSystem.AirFlow, FlowRate.CubicMeterPerHour).Value));
        // Moisture is converted and shown as a water flow.
        mDot.Convert(UnitData.Moisture, FloatingDot.Units.WaterFlow);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "WaterProduced", current_language), mDot.Symbol, mDot.ToString());
        document.Add(mTable);

        //----------------------------
        //--- Room Side ---
        //----------------------------

        mTable = new Table(Common.ResX(ResourceManagers.Report_Offer, "GroupExhaustSide", current_language));
        mTable.Margin = new Padding(0, 0, 0, mvSpace);
        mTable.BorderedRows = true;
        mTable.Columns.Add(new TableTextColumn("caption", 55));
        mTable.Columns.Add(new TableTextColumn("label", 15));
        mTable.Columns.Add(new TableTextColumn("value", 30, System.Drawing.StringAlignment.Far));
        mTable.Columns[0].CellBackgroundColor = TableColumnGray;
        mTable.Columns[1].CellBackgroundColor = TableColumnGray;
        // Inlet rows show the values the user entered. Outlet rows come from the calculation.
        mDot.Convert(UnitData.RoomSide.DryTemperature, FloatingDot.Units.Temperature);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsIn", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.RoomSide.RelativeHumidity, FloatingDot.Units.RelativeHumidity);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "relHumidityIn", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.RoomSide.Flow, FloatingDot.Units.AirFlow);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "RequiredAirFlow", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.RoomSide.EffectivePressure, FloatingDot.Units.AirPressure);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "RequiredPressure", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.RoomSide.OutletDryTemperature, FloatingDot.Units.Temperature);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsOut", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.RoomSide.OutletRelativeHumidity, FloatingDot.Units.RelativeHumidity);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "relHumidityOut", current_language), mDot.Symbol, mDot.ToString());
        document.Add(mTable);

        // Fan table with a shown header row and four equal columns: speed, air flow, pressure and
        // sound power.
        mTable = new Table();
        mTable.Margin = new Padding(0, 0, 0, mhSpace);
        mTable.BorderedRows = true;
        mTable.ShowHeaderText = true;
        mTable.Columns.Add(new TableTextColumn("fs", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "FanSpeed", current_language), HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n], HeaderFormat = TextFormat.Bold });
        // Converting 1 only serves to obtain the unit symbol of the current system.
        mTable.Columns.Add(new TableTextColumn("af", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "AirFlow", current_language), HeaderUnit = Generic.ConvertTo(1d, AldenexSystem.AirFlow, mSystem_converter.AirFlow).UnitSymbol, HeaderFormat = TextFormat.Bold });
        mTable.Columns.Add(new TableTextColumn("ep", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "EffectivePressure_air", current_language), HeaderUnit = Generic.ConvertTo(1d, AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).UnitSymbol, HeaderFormat = TextFormat.Bold });
        mTable.Columns.Add(new TableTextColumn("sp", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "SoundPower", current_language), HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dBA], HeaderFormat = TextFormat.Bold });
        int mskip = 1;
        // Thins the fan table by the number of points minus one. For 1 to 6 points every point is
        // shown. For 7 to 11 points every 2nd is shown, for 12 to 16 every 3rd, and for 17 to 21
        // every 4th. For example, 21 points give indices 0, 4, 8, 12, 16 and 20. More than 21
        // points falls to the default, so every point is shown.
        switch (UnitData.RoomSide.OutletFanData.Count - 1)
        {
          case 16:
          case 17:
          case 18:
          case 19:
          case 20:
            mskip = 4;
            break;
          case 11:
          case 12:
          case 13:
          case 14:
          case 15:
            mskip = 3;
            break;
          case 6:
          case 7:
          case 8:
          case 9:
          case 10:
            mskip = 2;
            break;
          default:
            mskip = 1;
            break;
        }
        // Shows indices 0, mskip, 2·mskip and so on. The last point appears only when Count-1 is a
        // multiple of mskip. With 20 points, mskip is 4 and indices 0, 4, 8, 12 and 16 are shown,
        // so index 19 is not.
        for (int n = 0; n < UnitData.RoomSide.OutletFanData.Count; n += mskip)
        {
          mRow = mTable.NewRow();
          // Fan speed uses the default ToString. Sound power is printed with two decimals and no
          // conversion.
          mRow[0].Cell.Add(UnitData.RoomSide.OutletFanData[n].FanSpeed.ToString());
          mDot.Convert(UnitData.RoomSide.OutletFanData[n].AirFlow, FloatingDot.Units.AirFlow);
          mRow[1].Cell.Add(mDot.ToString());
          mDot.Convert(UnitData.RoomSide.OutletFanData[n].EffectivePressure, FloatingDot.Units.AirPressure);
          mRow[2].Cell.Add(mDot.ToString());
          mRow[3].Cell.Add(Fmt_2d(UnitData.RoomSide.OutletFanData[n].SoundPower));
          mTable.Rows.Add(mRow);
        }
        document.Add(mTable);

        //----------------------------
        //--- Ambient Side ---
        //----------------------------

        mTable = new Table(Common.ResX(ResourceManagers.Report_Offer, "GroupFreshAirSide", current_language));
        // Fresh side key-value table, laid out like the exhaust side.
        mTable.Margin = new Padding(0, 0, 0, mvSpace);
        mTable.BorderedRows = true;
        mTable.Columns.Add(new TableTextColumn("caption", 55));
        mTable.Columns.Add(new TableTextColumn("label", 15));
        mTable.Columns.Add(new TableTextColumn("value", 30, System.Drawing.StringAlignment.Far));
        mTable.Columns[0].CellBackgroundColor = TableColumnGray;
        mTable.Columns[1].CellBackgroundColor = TableColumnGray;
        mDot.Convert(UnitData.AmbientSide.DryTemperature, FloatingDot.Units.Temperature);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsIn", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.AmbientSide.RelativeHumidity, FloatingDot.Units.RelativeHumidity);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "relHumidityIn", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.AmbientSide.Flow, FloatingDot.Units.AirFlow);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "RequiredAirFlow", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.AmbientSide.EffectivePressure, FloatingDot.Units.AirPressure);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "RequiredPressure", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.AmbientSide.OutletDryTemperature, FloatingDot.Units.Temperature);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "tempAirbsOut", current_language), mDot.Symbol, mDot.ToString());
        mDot.Convert(UnitData.AmbientSide.OutletRelativeHumidity, FloatingDot.Units.RelativeHumidity);
        mTable.NewRow(Common.ResX(ResourceManagers.Report_Offer, "relHumidityOut", current_language), mDot.Symbol, mDot.ToString());

        document.Add(mTable);

        // Fan table for the fresh side, built like the exhaust one.
        mTable = new Table();
        mTable.Margin = new Padding(0, 0, 0, mhSpace);
        mTable.BorderedRows = true;
        mTable.ShowHeaderText = true;
        mTable.Columns.Add(new TableTextColumn("fs", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "FanSpeed", current_language), HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n], HeaderFormat = TextFormat.Bold });
        mTable.Columns.Add(new TableTextColumn("af", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "AirFlow", current_language), HeaderUnit = Generic.ConvertTo(1d, AldenexSystem.AirFlow, mSystem_converter.AirFlow).UnitSymbol, HeaderFormat = TextFormat.Bold });
        mTable.Columns.Add(new TableTextColumn("ep", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "EffectivePressure_air", current_language), HeaderUnit = Generic.ConvertTo(1d, AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure).UnitSymbol, HeaderFormat = TextFormat.Bold });
        mTable.Columns.Add(new TableTextColumn("sp", 25, System.Drawing.StringAlignment.Center) { HeaderText = Common.ResX(ResourceManagers.Report_Offer, "SoundPower", current_language), HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dBA], HeaderFormat = TextFormat.Bold });
        mskip = 1;
        // Same thinning rule as the exhaust fan table. With 16 points, every 3rd is shown: 0, 3,
        // 6, 9, 12, 15.
        switch (UnitData.AmbientSide.OutletFanData.Count - 1)
        {
          case 16:
          case 17:
          case 18:
          case 19:
          case 20:
            mskip = 4;
            break;
          case 11:
          case 12:
          case 13:
          case 14:
          case 15:
            mskip = 3;
            break;
          case 6:
          case 7:
          case 8:
          case 9:
          case 10:
            mskip = 2;
            break;
          default:
            mskip = 1;
            break;
        }
        // Same stepping as the exhaust fan table, over the ambient side points.
        for (int n = 0; n < UnitData.AmbientSide.OutletFanData.Count; n += mskip)
        {
          mRow = mTable.NewRow();
          mRow[0].Cell.Add(UnitData.AmbientSide.OutletFanData[n].FanSpeed.ToString());
          mDot.Convert(UnitData.AmbientSide.OutletFanData[n].AirFlow, FloatingDot.Units.AirFlow);
          mRow[1].Cell.Add(mDot.ToString());
          mDot.Convert(UnitData.AmbientSide.OutletFanData[n].EffectivePressure, FloatingDot.Units.AirPressure);
          mRow[2].Cell.Add(mDot.ToString());
          mRow[3].Cell.Add(Fmt_2d(UnitData.AmbientSide.OutletFanData[n].SoundPower));
          mTable.Rows.Add(mRow);

        }
        document.Add(mTable);
      }

      /// <summary>
      /// Disposes the components container when there is one, then the base panel.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        if (disposing && (components != null))
        {
          components.Dispose();
        }
        base.Dispose(disposing);
      }

      /// <summary>
      /// Designer layout. It creates the description box, the configurator panel and the filter and
      /// plenum combo rows, all docked to the top of control_container, and fixes the container
      /// width at 512. The combo rows start with no items and index -1 until Setup and FillUpData
      /// fill them.
      /// </summary>
      private void InitializeComponent()
      {
        this.panel_configurator = new System.Windows.Forms.Panel();
        this.FreshFilter = new Magellano.Tools.BasicComboRow();
        this.Description_box = new System.Windows.Forms.Panel();
        this.Description_innerBox = new System.Windows.Forms.Panel();
        this.Description_Text = new System.Windows.Forms.TextBox();
        this.Description_Caption = new System.Windows.Forms.Label();
        this.DeliveryPlenum = new Magellano.Tools.BasicComboRow();
        this.control_container.SuspendLayout();
        this.data_container.SuspendLayout();
        this.Description_box.SuspendLayout();
        this.Description_innerBox.SuspendLayout();
        this.SuspendLayout();
        // 
        // panel_left
        // 
        this.panel_left.Size = new System.Drawing.Size(333, 519);
        // 
        // control_container
        // 
        this.control_container.Controls.Add(this.DeliveryPlenum);
        this.control_container.Controls.Add(this.FreshFilter);
        this.control_container.Controls.Add(this.panel_configurator);
        this.control_container.Controls.Add(this.Description_box);
        this.control_container.MaximumSize = new System.Drawing.Size(512, 0);
        this.control_container.MinimumSize = new System.Drawing.Size(512, 0);
        this.control_container.Size = new System.Drawing.Size(512, 240);
        // 
        // data_container
        // 
        this.data_container.Size = new System.Drawing.Size(528, 520);
        this.data_container.Controls.SetChildIndex(this.control_container, 0);
        // 
        // panel_configurator
        // 
        this.panel_configurator.AutoSize = true;
        this.panel_configurator.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        this.panel_configurator.BackColor = System.Drawing.Color.White;
        this.panel_configurator.Dock = System.Windows.Forms.DockStyle.Top;
        this.panel_configurator.Location = new System.Drawing.Point(0, 86);
        this.panel_configurator.MinimumSize = new System.Drawing.Size(0, 16);
        this.panel_configurator.Name = "panel_configurator";
        this.panel_configurator.Size = new System.Drawing.Size(512, 16);
        this.panel_configurator.TabIndex = 1;
        // 
        // FreshFilter
        // 
        this.FreshFilter.BackColor = System.Drawing.Color.White;
        this.FreshFilter.Caption = "caption";
        this.FreshFilter.Dock = System.Windows.Forms.DockStyle.Top;
        this.FreshFilter.Hidden = new bool[0];
        this.FreshFilter.Items = new string[0];
        this.FreshFilter.Location = new System.Drawing.Point(0, 102);
        this.FreshFilter.Name = "FreshFilter";
        this.FreshFilter.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
        this.FreshFilter.SelectedIndex = -1;
        this.FreshFilter.Size = new System.Drawing.Size(512, 61);
        this.FreshFilter.TabIndex = 2;
        this.FreshFilter.TextNote = "";
        // 
        // Description_box
        // 
        this.Description_box.Controls.Add(this.Description_innerBox);
        this.Description_box.Controls.Add(this.Description_Caption);
        this.Description_box.Dock = System.Windows.Forms.DockStyle.Top;
        this.Description_box.Location = new System.Drawing.Point(0, 25);
        this.Description_box.Name = "Description_box";
        this.Description_box.Padding = new System.Windows.Forms.Padding(7, 0, 7, 0);
        this.Description_box.Size = new System.Drawing.Size(512, 61);
        this.Description_box.TabIndex = 0;
        // 
        // Description_innerBox
        // 
        this.Description_innerBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.Description_innerBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.Description_innerBox.Controls.Add(this.Description_Text);
        this.Description_innerBox.Location = new System.Drawing.Point(10, 26);
        this.Description_innerBox.Name = "Description_innerBox";
        this.Description_innerBox.Size = new System.Drawing.Size(493, 29);
        this.Description_innerBox.TabIndex = 1;
        // 
        // Description_Text
        // 
        this.Description_Text.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
        this.Description_Text.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.Description_Text.Location = new System.Drawing.Point(8, 7);
        this.Description_Text.MaxLength = 255;
        this.Description_Text.Name = "Description_Text";
        this.Description_Text.Size = new System.Drawing.Size(476, 13);
        this.Description_Text.TabIndex = 0;
        // 
        // Description_Caption
        // 
        this.Description_Caption.AutoSize = true;
        this.Description_Caption.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.Description_Caption.ForeColor = System.Drawing.Color.SteelBlue;
        this.Description_Caption.Location = new System.Drawing.Point(7, 4);
        this.Description_Caption.Name = "Description_Caption";
        this.Description_Caption.Size = new System.Drawing.Size(54, 17);
        this.Description_Caption.TabIndex = 0;
        this.Description_Caption.Text = "caption";
        // 
        // DeliveryPlenum
        // 
        this.DeliveryPlenum.BackColor = System.Drawing.Color.White;
        this.DeliveryPlenum.Caption = "caption";
        this.DeliveryPlenum.Dock = System.Windows.Forms.DockStyle.Top;
        this.DeliveryPlenum.Hidden = new bool[0];
        this.DeliveryPlenum.Items = new string[0];
        this.DeliveryPlenum.Location = new System.Drawing.Point(0, 163);
        this.DeliveryPlenum.Name = "DeliveryPlenum";
        this.DeliveryPlenum.Padding = new System.Windows.Forms.Padding(7, 16, 7, 7);
        this.DeliveryPlenum.SelectedIndex = -1;
        this.DeliveryPlenum.Size = new System.Drawing.Size(512, 61);
        this.DeliveryPlenum.TabIndex = 3;
        this.DeliveryPlenum.TextNote = "";
        // 
        // Check_RP
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.Name = "Check_RP";
        this.Size = new System.Drawing.Size(890, 519);
        this.control_container.ResumeLayout(false);
        this.control_container.PerformLayout();
        this.data_container.ResumeLayout(false);
        this.data_container.PerformLayout();
        this.Description_box.ResumeLayout(false);
        this.Description_box.PerformLayout();
        this.Description_innerBox.ResumeLayout(false);
        this.Description_innerBox.PerformLayout();
        this.ResumeLayout(false);

      }
    }
}

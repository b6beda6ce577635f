/*
 * Builds the printable report for the selected unit by appending sections, tables, charts and
 * notes, in a fixed order, to the PageDocument it is given. All content comes from the panel's
 * state: performanceResults[0] supplies room conditions, the runsets that become table rows and
 * chart curves, and the fan-curve coefficients. Controls such as GroupVentilation, flangeConfig,
 * UnitPriceGrid and soundFucker decide which columns, rows and notes appear. One FloatingDot
 * instance, set up at the start, converts every physical value into the user's unit system and
 * provides the matching symbol. As a side effect the method refills the perfGridIndexes field,
 * which maps each runset to its visible row in the performance tables.
 */
using System;
using System.Linq;
using System.Web;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using zentaVio;
using static zentaVio.Generic;
using Aldenex;
using Aldenex.RalvaNo;
using static Aldenex.Configurator.ConfigHelpers;
using Aldenex.Utilities;
using Aldenex.ChillerSelector;
using static Aldenex.ChillerSelector.Calculator.SoundData;
using static PageDocument.Document;

namespace Magellano.Tools {
    public partial class Check_FC : BackPanel {
        #region PDF DOCUMENT

        /// <summary>
        /// Adds every block of the report to document in reading order, so moving a block moves it
        /// in the printout. performanceResults[0] is read without any guard, and the selected
        /// runset is found through runsets.indexSet. The method therefore needs at least one
        /// result, a non-empty runset list and a valid indexSet. The local variables doc, row and
        /// para are reused for each new block; every block is finished and added before the
        /// variable is assigned again.
        /// </summary>
        private void BuildDocument(PageDocument.Document document) {
            PageDocument.Document.Table doc;
            PageDocument.Document.TableRow row;
            PageDocument.Document.Paragraph para;
            // Spacing in points: nTableGap (5) goes under tables and tight notes, nParagraphGap
            // (15) under paragraphs that close a section. Both are floats but are cast to int
            // wherever they feed a Padding.
            float nTableGap = 5;
            float nParagraphGap = 15;
            string sPowerSupply = null;
            // Shared converter for the whole report. Each Convert call stores a converted value
            // that the following Symbol and ToString calls read. Every Convert must therefore come
            // right before the row or header that uses it; reordering these pairs would print one
            // quantity with another quantity's value or unit.
            FloatingDot susd = new FloatingDot();
            susd.SetConversions(mSystem_converter);
            susd.SetLocalization(current_language);

            // Certifications is parsed before any content is built. The same Certifications list
            // is checked for null and iterated again in the certification block further down.
            susd.ParseCertifications(Certifications);

            // Document-level metadata: no owner, the panel's language, and UnitTitle as both the
            // title and the custom header text.
            document.Owner = null;
            document.Language = current_language;
            document.Title = UnitTitle;

            document.CustomizeHeaderSection = UnitTitle;

            // The disclaimer footnote text is taken from the prw resources in the current
            // language; this and every other ResX call here looks up a localized string by key.
            document.PrintDisclaimerFootNote = Common.ResX(ResourceManagers.prw_manager, "prw_Disclaimer_NoBindingData", current_language);

            // Opening section heading. Everything that follows is added beneath it until the
            // technical-description section near the end.
            document.Add(new PageDocument.Document.Section(Common.ResX(ResourceManagers.fc_manager, "Title", current_language)));

            // Bold model line that starts with the localized "Model" label followed by UnitTitle.
            // Any extra item codes are appended to this same paragraph below.
            para = new PageDocument.Document.Paragraph(Common.ResX(ResourceManagers.prw_manager, "Model", current_language) + UnitTitle, PageDocument.Document.TextFormat.Bold);
            para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);

            // Each non-empty item code from item_2 through item_5 is trimmed and appended with a "
            // + " separator. For example, UnitTitle plus item_2 "KIT " gives "...UnitTitle + KIT".
            if (!string.IsNullOrEmpty(performanceResults[0].unitSetPerformance.unit.item_2)) {
                para.Value.Add(" + " + performanceResults[0].unitSetPerformance.unit.item_2.Trim());
            }
            if (!string.IsNullOrEmpty(performanceResults[0].unitSetPerformance.unit.item_3)) {
                para.Value.Add(" + " + performanceResults[0].unitSetPerformance.unit.item_3.Trim());
            }
            if (!string.IsNullOrEmpty(performanceResults[0].unitSetPerformance.unit.item_4)) {
                // item_4 is left out of the model line when unit_code starts with "FCY". For any
                // other unit code it is appended like the other items.
                if (!unit_code.StartsWith("FCY")) {
                    para.Value.Add(" + " + performanceResults[0].unitSetPerformance.unit.item_4.Trim());
                }
            }
            if (!string.IsNullOrEmpty(performanceResults[0].unitSetPerformance.unit.item_5)) {
                para.Value.Add(" + " + performanceResults[0].unitSetPerformance.unit.item_5.Trim());
            }
            // Four-pipe plants without resistance get the plant type added in brackets.
            if (performanceResults[0].room.systemPipesType == UnitSystemPipesType.FourPipe) {
                para.Value.Add(" (" + valnoLio.Selection.PlantType_4pipes + ")");
            }

            document.Add(para);

            // Configured units receive an encoded sid code that records the application version,
            // user, catalog, the configuration codes and the price items.
            if (hasConfig) {
                // sid code
                sidKey key = new sidKey();
                key.AppVersion = Common.ApplicationInfo.ProductVersion;
                key.UserId = MySession.Current.User.ID;
                key.Catalog = CountryInfo.Catalog;
                key.UnitCode = config.UnitCode;
                key.CommercialCode = config.CommercialCode;
                key.GenericModel = config.GenericModel;
                // Flange data goes into the key only while the flange editor is visible; otherwise
                // FlangeConfigurations stays at the sidKey default.
                if (flangeConfig.Visible) {
                    key.FlangeConfigurations = flangeConfig.FlangesPattern;
                }
                key.Prices = UnitPriceGrid.GetItems();
                // The key is built either way, but it is encoded and stored on the document only
                // when the SuperUser bottom button is off. In super-user mode document.sidCode
                // stays unset.
                if (!BottomButtonState(BottomButtons.SuperUser)) {
                    document.sidCode = key.Encode();
                }
            }

            // Serialized selection data from SaveSelectionData goes with the document. It is
            // separate from the visible content.
            document.SelectionData = SaveSelectionData();

            // The user description is printed only when its text box is non-empty. Its top margin
            // is (int)nTableGap * 2 = 10 and its bottom margin is nParagraphGap = 15.
            if (!string.IsNullOrEmpty(Description_Text.Text)) {
                para = new PageDocument.Document.Paragraph(Common.ResX(ResourceManagers.common_manager, "Cloud_Description", current_language) + ": " + Description_Text.Text);
                para.Margin = new System.Windows.Forms.Padding(0, (int)(nTableGap) * 2, 0, (int)nParagraphGap);
                document.Add(para);
            }

            // When IsOOP() holds for the unit code, a bold warning box with the localized
            // "Discontinued" text is placed ahead of the rest of the content.
            if (unit_code.IsOOP()) {
                PageDocument.Document.Box boxDiscontinuedUnit = new PageDocument.Document.Box();
                boxDiscontinuedUnit.Preset = PageDocument.Document.Box.Presets.Warning;
                boxDiscontinuedUnit.Padding = new System.Windows.Forms.Padding(20);
                boxDiscontinuedUnit.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                boxDiscontinuedUnit.Value.Add(new PageDocument.Document.FormattedText(Common.ResX(ResourceManagers.common_manager, "Discontinued", current_language), PageDocument.Document.TextFormat.Bold));
                document.Add(boxDiscontinuedUnit);
            }

            // The alert box is always created, but it reaches the document only if at least one
            // message is added to it. This lets more conditional alerts be added without changing
            // the final check.
            PageDocument.Document.Box boxAlert = new PageDocument.Document.Box();
            boxAlert.Preset = PageDocument.Document.Box.Presets.Alert;
            boxAlert.Padding = new System.Windows.Forms.Padding(20);
            boxAlert.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
            boxAlert.GapBetweenValues = true;

            // The null-conditional Trim means a null item_4 yields null, which never equals
            // "open_all", so no alert is added. The localized alert text is formatted with
            // flangeConfig.MaxInlineFlanges as its {0} argument.
            if (performanceResults[0].unitSetPerformance.unit.item_4?.Trim() == "open_all") {
                boxAlert.Value.Add(new PageDocument.Document.FormattedText(string.Format(Common.ResX(ResourceManagers.prw_manager, "alert_ConfH_performances", current_language), flangeConfig.MaxInlineFlanges)));
            }

            // An empty alert box would print as an empty frame, so it is added only when it holds
            // content.
            if (boxAlert.Value.Count > 0) {
                document.Add(boxAlert);
            }

            // Configured units get a print-only picture and field table followed by flange
            // details. Units without a configuration fall through to the version table in the
            // else-if branch instead.
            if (hasConfig) {
                doc = new PageDocument.Document.Table();
                doc.BorderedRows = true;
                doc.ShowOnPrintOnly = true;
                // Column widths 25 + 30 + 45 add up to 100 and appear to be percentages of the
                // table width. The image and caption columns are shaded gray.
                doc.Columns.Add(new PageDocument.Document.TableImageColumn("image", 25, StringAlignment.Center));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 30, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("label", 45, StringAlignment.Near));
                doc.Columns[0].CellBackgroundColor = TableColumnGray;
                doc.Columns[1].CellBackgroundColor = TableColumnGray;

                // Each tuple is a (caption, value) pair already localized by config.GetFields, and
                // each one becomes a row below the first.
                List<Tuple<string, string>> FieldsToPrint = config.GetFields(current_language);

                row = doc.NewRow();
                // The image cell spans the first row plus one row per field so the picture sits
                // beside all of them. For example, 4 fields give a RowSpan of 5.
                row[0].RowSpan = FieldsToPrint.Count + 1;
                PageDocument.Document.Image imageUnit = new PageDocument.Document.Image((System.Drawing.Image)zentaVio.Generic.GetImage(ImageSource.Model, unit_code));
                // The first row carries the unit image, the "UnitCode" caption and the short unit
                // name. Later rows pass null for the image column because that cell is covered by
                // the span.
                row.ItemArray(imageUnit, Common.ResX(ResourceManagers.common_manager, "UnitCode", current_language), unit_code.GetUnitShortName());
                doc.Rows.Add(row);

                // One row per configured field. The value is prefixed with "<!>" before being
                // handed to the table.
                foreach (Tuple<string, string> FieldToPrint in FieldsToPrint) {
                    doc.NewRow(
                        null,
                        FieldToPrint.Item1,
                        "<!>" + FieldToPrint.Item2
                    );
                }
                document.Add(doc);

                // Italic note in the notes font saying the picture is for reference only. It is
                // print-only like the table above it and has a small top gap and a paragraph gap
                // below.
                para = new PageDocument.Document.Paragraph(Common.ResX(ResourceManagers.common_manager, "PictureForReference", current_language), PageDocument.Document.TextFormat.Italic);
                para.FontSize = document.FontSize_Notes;
                para.Margin = new System.Windows.Forms.Padding(0, (int)nTableGap, 0, (int)nParagraphGap);
                para.ShowOnPrintOnly = true;
                document.Add(para);

                // The flange table and its notes are printed only while the flange editor is
                // visible. The same flag controls whether flange data was put into the sid key.
                if (flangeConfig.Visible) {
                    doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.fc_manager, "Flanges", current_language));
                    doc.ShowHeaderText = true;
                    doc.BorderedRows = true;
                    doc.ShowOnPrintOnly = true;
                    // Sixteen value columns, value_00 to value_15, hold the flange pattern by
                    // position. Four are hidden (value_10, value_11, value_14, value_15). The
                    // visible widths 4×9 + 8×8 add up to 100.
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_00", 9, StringAlignment.Center) { HeaderText = "A1", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_01", 9, StringAlignment.Center) { HeaderText = "A2", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_02", 9, StringAlignment.Center) { HeaderText = "A3", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_03", 9, StringAlignment.Center) { HeaderText = "A4", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_04", 8, StringAlignment.Center) { HeaderText = "M1", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_05", 8, StringAlignment.Center) { HeaderText = "M2", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_06", 8, StringAlignment.Center) { HeaderText = "M3", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_07", 8, StringAlignment.Center) { HeaderText = "M4", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_08", 8, StringAlignment.Center) { HeaderText = "S1", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_09", 8, StringAlignment.Center) { HeaderText = "S2", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_10", 8, StringAlignment.Center) { Hide = true });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_11", 8, StringAlignment.Center) { Hide = true });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_12", 8, StringAlignment.Center) { HeaderText = "D1", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_13", 8, StringAlignment.Center) { HeaderText = "D2", HeaderBackgroundColor = TableColumnGray });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_14", 8, StringAlignment.Center) { Hide = true });
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("value_15", 8, StringAlignment.Center) { Hide = true });

                    // A single row is built from FlangesPattern converted to strings. Entry k
                    // lands in column value_k, hidden columns included, so the pattern order must
                    // match the column order.
                    doc.NewRow(flangeConfig.FlangesPattern.Select(o => o.ToString()).ToArray());

                    document.Add(doc);

                    // First flange note: the compact legend text in italics and the notes font,
                    // with no bottom margin so the next note follows closely.
                    para = new PageDocument.Document.Paragraph();
                    para.Format = PageDocument.Document.TextFormat.Italic;
                    para.FontSize = document.FontSize_Notes;
                    para.Margin = new System.Windows.Forms.Padding(0, (int)nTableGap, 0, 0);
                    para.ShowOnPrintOnly = true;
                    para.Value.Add(Common.ResX(ResourceManagers.fc_manager, "Flanges_LegendCompact", current_language));
                    document.Add(para);

                    para = new PageDocument.Document.Paragraph();
                    para.Format = PageDocument.Document.TextFormat.Italic;
                    para.FontSize = document.FontSize_Notes;
                    para.Margin = new System.Windows.Forms.Padding(0, (int)nTableGap, 0, (int)nParagraphGap);
                    para.ShowOnPrintOnly = true;

                    // Second flange note: the configuration bitmap capped at 48 high, then the
                    // tips text and the unit-view text, each on its own line.
                    para.Value.Add(new PageDocument.Document.Image(flangeConfig.ConfigurationBitmap) { MaxHeight = 48 });
                    para.Value.Add(new PageDocument.Document.NewLine());
                    para.Value.Add(Common.ResX(ResourceManagers.fc_manager, "Flanges_TipsBox", current_language));
                    para.Value.Add(new PageDocument.Document.NewLine());
                    para.Value.Add(Common.ResX(ResourceManagers.fc_manager, "Flanges_UnitView", current_language));
                    para.Value.Add(new PageDocument.Document.NewLine());

                    // Each non-error flange message adds one localized line. Its resource key is
                    // "Flanges_" followed by the message's ToString text. Error messages are
                    // filtered out.
                    foreach (var item in flangeConfig.Messages.Where(o => !o.isError).ToList()) {
                        para.Value.Add(Common.ResX(ResourceManagers.fc_manager, "Flanges_" + item.Message.ToString(), current_language));
                        para.Value.Add(new PageDocument.Document.NewLine());
                    }

                    document.Add(para);
                }
            } else if (VersionLabel.SelectedValue != null) {
                // Without a configuration, a print-only table shows the description of the
                // selected version. This branch runs only when VersionLabel has a selection.
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.common_manager, "VersionLabel", current_language));
                doc.ShowOnPrintOnly = true;
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 100, StringAlignment.Near));
                // The description key is unit_code + "_" + version. An empty version is replaced
                // by "°", so "FCZI" with an empty version gives "FCZI_°" and version "A" gives
                // "FCZI_A". The raw version string is also passed to BuildDescVersionItem.
                doc.NewRow(BuildDescVersionItem(unit_code + "_" + (VersionLabel.SelectedValue.ToString() == "" ? "°" : VersionLabel.SelectedValue.ToString()), VersionLabel.SelectedValue.ToString(), current_language));
                document.Add(doc);
            }

            // For configured units the picture, field and flange tables end the first page, and
            // prices and performance start on a new one.
            if (hasConfig) {
                document.Add(new PageDocument.Document.PageBreak());
            }

            // The full price table needs both ShowPricesOnPrintOutput and ShowPrices. If either is
            // off, the else branch prints the same items with quantities only and no amounts.
            if (UnitPriceGrid.ShowPricesOnPrintOutput && UnitPriceGrid.ShowPrices) {
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.common_manager, "PricesAndAccessories", current_language));
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                doc.BorderedRows = true;
                doc.ShowHeaderText = true;
                // Caption, quantity and price columns at 60/20/20. The price is right-aligned, and
                // its header unit is the grid's currency.
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 60, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("quantity", 20, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("value", 20, StringAlignment.Far));
                doc.Columns[0].HeaderBackgroundColor = TableColumnGray;
                doc.Columns[0].CellBackgroundColor = TableColumnGray;
                doc.Columns[0].HeaderText = Common.ResX(ResourceManagers.common_manager, "UnitCode", current_language);
                doc.Columns[0].HeaderUnit = null;
                doc.Columns[0].HeaderFormat = PageDocument.Document.TextFormat.Bold;
                doc.Columns[1].HeaderText = Common.ResX(ResourceManagers.prw_manager, "Quantity", current_language);
                doc.Columns[1].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n];
                doc.Columns[1].HeaderFormat = PageDocument.Document.TextFormat.Bold;
                doc.Columns[2].HeaderText = Common.ResX(ResourceManagers.common_manager, "Price", current_language);
                doc.Columns[2].HeaderUnit = UnitPriceGrid.Currency;
                doc.Columns[2].HeaderFormat = PageDocument.Document.TextFormat.Bold;

                // Each price-grid item is read as a tuple. Item1 is the accessory name or "unit",
                // Item2 the unit caption, Item5 the quantity and Item6 the price.
                foreach (var item in UnitPriceGrid.GetItems()) {
                    if(item.Item1 == "unit") {
                        // The "#,##0.##" format groups thousands and keeps at most two decimals.
                        // For example, 1234.5 prints as "1,234.5" in a culture with comma
                        // grouping; separators follow the current culture.
                        doc.NewRow(item.Item2, item.Item5.ToString(), item.Item6.ToString("#,##0.##"));
                    } else {
                        // Accessory captions come from the UnitAccessories entry whose Name equals
                        // Item1. The title is then localized with GetTitle.
                        doc.NewRow(
                            UnitAccessories.Find(o => o.Name == item.Item1).GetTitle(current_language),
                            item.Item5.ToString(),
                            item.Item6.ToString("#,##0.##")
                        );
                    }
                }

                // The grand total row has an empty quantity cell and the grid's GrandTotal in the
                // same number format as the item prices.
                doc.NewRow(
                    Common.ResX(ResourceManagers.common_manager, "PriceGrandTotal", current_language),
                    string.Empty,
                    UnitPriceGrid.GrandTotal.ToString("#,##0.##")
                );

                // The last row just added is the total row. Its caption cell is white with no
                // bottom border and right-aligned so it reads as a label, while the quantity and
                // price cells stay gray.
                doc.Rows[doc.Rows.Count - 1][0].Cell.BackgroundColor = System.Drawing.Color.White;
                doc.Rows[doc.Rows.Count - 1][0].Cell.Borders.Bottom = false;
                doc.Rows[doc.Rows.Count - 1][0].Cell.Align = StringAlignment.Far;
                doc.Rows[doc.Rows.Count - 1][1].Cell.BackgroundColor = TableColumnGray;
                doc.Rows[doc.Rows.Count - 1][2].Cell.BackgroundColor = TableColumnGray;

                document.Add(doc);
            } else {
                // Quantity-only variant: captioned "PriceCaption", with a description column at 60
                // and a right-aligned quantity column at 40.
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.common_manager, "PriceCaption", current_language));
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                doc.BorderedRows = true;
                doc.ShowHeaderText = true;
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 60, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("quantity", 40, StringAlignment.Far));
                doc.Columns[0].HeaderBackgroundColor = TableColumnGray;
                doc.Columns[0].CellBackgroundColor = TableColumnGray;
                doc.Columns[0].HeaderText = Common.ResX(ResourceManagers.common_manager, "Cloud_Description", current_language);
                doc.Columns[0].HeaderUnit = null;
                doc.Columns[0].HeaderFormat = PageDocument.Document.TextFormat.Bold;
                doc.Columns[1].HeaderText = Common.ResX(ResourceManagers.prw_manager, "Quantity", current_language);
                doc.Columns[1].HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n];
                doc.Columns[1].HeaderFormat = PageDocument.Document.TextFormat.Bold;

                // Same item walk as the priced table, minus the price: the unit row uses Item2 and
                // accessory rows use their localized title.
                foreach (var item in UnitPriceGrid.GetItems()) {
                    if (item.Item1 == "unit") {
                        doc.NewRow(item.Item2, item.Item5.ToString());
                    } else {
                        doc.NewRow(
                            UnitAccessories.Find(o => o.Name == item.Item1).GetTitle(current_language),
                            item.Item5.ToString()
                        );
                    }
                }

                document.Add(doc);
            }

            // The certification block appears only when Certifications is non-null. An empty list
            // still prints the heading and an empty paragraph.
            if (Certifications != null) {
                // A table with a caption and no columns works as a section heading. The logos go
                // into the paragraph that follows.
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.common_manager, "Section_Certifications", current_language));
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                document.Add(doc);

                para = new PageDocument.Document.Paragraph();
                para.FontSize = document.FontSize_Notes;
                para.Format = PageDocument.Document.TextFormat.Italic;
                para.Margin = new System.Windows.Forms.Padding(0, (int)nTableGap, 0, (int)nParagraphGap);

                // Each certification code is drawn as a logo capped at 9 high with a 25 right
                // margin, so the logos sit side by side on one line.
                foreach (var item in Certifications) {
                    PageDocument.Document.Image cert = new PageDocument.Document.Image((System.Drawing.Image)zentaVio.Generic.GetImage(ImageSource.Certification, item));
                    cert.MaxHeight = 9;
                    cert.Margin = new System.Windows.Forms.Padding(0, 0, 25, 0);

                    // The "EUROVENT" logo is followed by a line break and the localized Eurovent
                    // logo text, which breaks the row of logos at that point.
                    if (item == "EUROVENT") {
                        para.Value.Add(cert);
                        para.Value.Add(new PageDocument.Document.NewLine());
                        para.Value.Add(Common.ResX(ResourceManagers.prw_manager, "prw_LogoEurovent", current_language));
                    } else {
                        para.Value.Add(cert);
                    }
                }

                document.Add(para);
            }

            // The notes section is always printed. Its heading table is followed by a paragraph
            // holding the calculation engine version and any selection notes.
            doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.common_manager, "Section_Notes", current_language));
            doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
            document.Add(doc);

            para = new PageDocument.Document.Paragraph();
            para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
            // The engine line takes its version from GetRalvaNoVersion at print time, for example
            // "...: RalvaNo v" followed by that version string.
            para.Value.Add(Common.ResX(ResourceManagers.common_manager, "CalculationEngine", current_language) + ": RalvaNo v" + Aldenex.RalvaNo.Extensions.GetRalvaNoVersion());
            para.Value.Add(new PageDocument.Document.NewLine());

            // selectionNote is added only when non-empty, followed by its own line break.
            if (!string.IsNullOrEmpty(selectionNote)) {
                para.Value.Add(selectionNote);
                para.Value.Add(new PageDocument.Document.NewLine());
            }

            // The dip-switch note applies only to the four listed unit codes and only when an
            // effective pressure was forced in unitSelection.
            if (unit_code == "FCXI" || unit_code == "FCZI" || unit_code == "FCZI_60HZ_SA" || unit_code == "FCZSI") {
                if (unitSelection.prevalenceForced != null) {
                    para.Value.Add(Common.ResX(ResourceManagers.prw_manager, "note_FCXI_setDipSwitch", current_language));
                }
            }

            document.Add(para);

            // The three sound-power spectrum flags start from the selected runset's "elaborated"
            // flags and are narrowed below by the usability of each octave band.
            bool isElaboratedSoundSuctionBody = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPowerOctaveBandSuctionBody;
            bool isElaboratedSoundDischargeBody = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPowerOctaveBandDischarge;
            bool isElaboratedSoundTotal = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPowerOctaveBandTotal;
            // The seven octave bands are checked in turn. Once a flag is false its if is skipped,
            // so one unusable band keeps it false. For example, suction usable on bands 0–5 but
            // not band 6 ends false.
            for (int i = 0; i < 7; i++) {
                if (isElaboratedSoundSuctionBody) {
                    isElaboratedSoundSuctionBody &= performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandSuctionBody[i].usable;
                }
                if (isElaboratedSoundDischargeBody) {
                    isElaboratedSoundDischargeBody &= performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandDischarge[i].usable;
                }
                if (isElaboratedSoundTotal) {
                    isElaboratedSoundTotal &= performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandTotal[i].usable;
                }
            }

            // The sound-power charts are printed if any one of the three spectra is complete.
            bool WASoundSpectrum = isElaboratedSoundSuctionBody || isElaboratedSoundDischargeBody || isElaboratedSoundTotal;

            bool isElaboratedSPSuctionBody = false;
            bool isElaboratedSPDischargeBody = false;
            bool isElaboratedSPTotal = false;
            // Sound pressure starts from the SoundPressure bottom button. When the button is off,
            // the three pressure flags stay false, so no NR column and no pressure charts appear.
            bool WASoundPressure = BottomButtonState(BottomButtons.SoundPressure);
            if (WASoundPressure) {
                // Same band-by-band narrowing as for sound power, applied to the pressure spectra
                // of the selected runset.
                isElaboratedSPSuctionBody = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPressureOctaveBandSuctionBody;
                isElaboratedSPDischargeBody = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPressureOctaveBandDischarge;
                isElaboratedSPTotal = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPressureOctaveBandTotal;
                for (int i = 0; i < 7; i++) {
                    if (isElaboratedSPSuctionBody) {
                        isElaboratedSPSuctionBody &= performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPressureOctaveBandSuctionBody[i].usable;
                    }
                    if (isElaboratedSPDischargeBody) {
                        isElaboratedSPDischargeBody &= performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPressureOctaveBandDischarge[i].usable;
                    }
                    if (isElaboratedSPTotal) {
                        isElaboratedSPTotal &= performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPressureOctaveBandTotal[i].usable;
                    }
                }
                // WASoundPressure is reset to whether any pressure spectrum is complete. A pressed
                // button with no usable spectrum therefore prints nothing.
                WASoundPressure = isElaboratedSPSuctionBody || isElaboratedSPDischargeBody || isElaboratedSPTotal;
            }

            // Cooling block: a table of room and water inputs, then a performance table with one
            // row per runset.
            if (performanceResults[0].room.cool.enabled) {
                // perfGridIndexes gets one slot per runset. When cooling is enabled it is filled
                // only here; the heating tables later just set row visibility.
                perfGridIndexes = new int[performanceResults[0].runsets.Count];

                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.prw_manager, "Cooling", current_language));
                doc.CaptionBackgroundColor = TableColumnBlue;
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                doc.BorderedRows = true;
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
                doc.Columns[0].HeaderBackgroundColor = TableColumnBlue;
                doc.Columns[0].CellBackgroundColor = TableColumnGray;
                doc.Columns[1].CellBackgroundColor = TableColumnGray;
                doc.Columns[2].CellBackgroundColor = TableColumnBlue;

                // Airflow and forced pressure rows are printed only when the selection fixed them.
                // The null checks protect the casts from nullable to double.
                if(!(performanceResults[0].unitSelection.airFlow is null) ) {
                    susd.Convert((double)performanceResults[0].unitSelection.airFlow, FloatingDot.Units.AirFlow);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language), susd.Symbol, susd.ToString());
                }
                if (!(performanceResults[0].unitSelection.prevalenceForced is null)) {
                    susd.Convert((double)performanceResults[0].unitSelection.prevalenceForced, FloatingDot.Units.AirEffectivePressure);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language), susd.Symbol, susd.ToString());
                }
                // Inlet dry-bulb, wet-bulb, humidity and water temperature rows are always
                // printed, each converted right before its row.
                susd.Convert(performanceResults[0].room.cool.temperatureAirDryBulb, FloatingDot.Units.Temperature);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempAirbsIn", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].room.cool.temperatureAirWetBulb, FloatingDot.Units.Temperature);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempAirbuIn", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].room.cool.relativeHumidity, FloatingDot.Units.Humidity);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "relHumidityIn", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].room.cool.temperatureWaterIn, FloatingDot.Units.WaterTemperature);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempWaterIn", current_language), susd.Symbol, susd.ToString());
                // The water side shows whichever value was not calculated. If water flow was the
                // selected input it is printed here, and the performance table shows outlet water
                // temperature; otherwise the outlet temperature is printed here and the table
                // shows flow.
                if (performanceResults[0].room.cool.waterFlowSelected) {
                    susd.Convert(performanceResults[0].room.cool.waterFlow, FloatingDot.Units.WaterFlow);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "WaterFlow", current_language), susd.Symbol, susd.ToString());
                } else {
                    susd.Convert(performanceResults[0].room.cool.temperatureWaterOut, FloatingDot.Units.WaterTemperature);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempWaterOut", current_language), susd.Symbol, susd.ToString());
                }
                // Any glycol type other than Ethylene is printed with the propylene caption. Both
                // use the percentage symbol and Fmt_0d for the value.
                if (performanceResults[0].room.cool.glycol.Type == GlycolType.Ethylene) {
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "Glycol_Ethylene", current_language), Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_0d(performanceResults[0].room.cool.glycol.Percentage));
                } else {
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "Glycol_Propylene", current_language), Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_0d(performanceResults[0].room.cool.glycol.Percentage));
                }
                document.Add(doc);

                // The named performance table. FullRowSelect and FixedSelectedRowIndex below
                // highlight the runset in use.
                doc = new PageDocument.Document.Table();
                doc.Name = "cooling_performances";
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                doc.ShowHeaderText = true;
                doc.FullRowSelect = true;
                doc.BorderedRows = true;

                // Base count of 11 columns: speed, one air column, LwA, Pe, Pf, Ps, Db, Wb, Rh,
                // water and Dp.
                int nColumns = 11;

                // One more column when the NR column is added.
                if (isElaboratedSPTotal) {
                    nColumns++;
                }
                // SelectedIndex 2 adds both Qa and Ep instead of a single air column, so the count
                // grows by one.
                if (GroupVentilation.SelectedIndex == 2) {
                    nColumns++;
                }

                // Integer share per column. With 11 columns, 100 / 11 = 9.
                int nHalfSize = 100 / nColumns;
                // The remainder goes to the first column so widths add up to 100. For 11 columns,
                // 9 × 11 = 99, so the first column gets 9 + 1 = 10. For 12 columns, 8 × 12 = 96
                // and the first column gets 12.
                int iWidthHalf = nHalfSize * nColumns < 100 ? nHalfSize + (100 - nHalfSize * nColumns) : nHalfSize;

                // The first column shows the fan speed step for multispeed motors and the control
                // voltage for other engine types, and takes the wider iWidthHalf share.
                if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("fs", iWidthHalf, StringAlignment.Center) { HeaderText = "Fs", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                } else {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("vi", iWidthHalf, StringAlignment.Center) { HeaderText = "Vi", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.V], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }

                // Air column choice. Index 1 shows airflow Qa, index 2 shows Qa and Ep, any other
                // index shows effective pressure Ep. If the group is hidden, airflow Qa is shown.
                if (GroupVentilation.Visible) {
                    switch (GroupVentilation.SelectedIndex) {
                        case 1:
                            // Converting 1 only sets the unit symbol for the header. The same
                            // trick is used for every converted header below.
                            susd.Convert(1, FloatingDot.Units.AirFlow);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                        case 2:
                            susd.Convert(1, FloatingDot.Units.AirFlow);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            susd.Convert(1, FloatingDot.Units.AirEffectivePressure);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("ep", nHalfSize, StringAlignment.Center) { HeaderText = "Ep", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                        default:
                            susd.Convert(1, FloatingDot.Units.AirEffectivePressure);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("ep", nHalfSize, StringAlignment.Center) { HeaderText = "Ep", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                    }
                } else {
                    susd.Convert(1, FloatingDot.Units.AirFlow);
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }

                // LwA always follows the air columns. Its header unit is the dBA symbol rather
                // than a converted unit.
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("lw", nHalfSize, StringAlignment.Center) { HeaderText = "LwA", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dBA], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                // The NR header gets a trailing "*" when the soundFucker value is in use. The
                // matching cells are then recalculated from sound power, and the legend adds an
                // explanatory note.
                if (isElaboratedSPTotal) {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("nr", nHalfSize, StringAlignment.Center) { HeaderText = "NR" + (soundFucker.Visible && soundFucker.InputValue > 0 ? "*" : ""), HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dB], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }
                // Pe uses ElectricPower here, while the heating tables use HeatingElectricPower.
                // Pf and Ps share the cooling capacity symbol.
                susd.Convert(1, FloatingDot.Units.ElectricPower);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("pe", nHalfSize, StringAlignment.Center) { HeaderText = "Pe", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.CoolingCapacity_terminal);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("pf", nHalfSize, StringAlignment.Center) { HeaderText = "Pf", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("ps", nHalfSize, StringAlignment.Center) { HeaderText = "Ps", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.Temperature);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("db", nHalfSize, StringAlignment.Center) { HeaderText = "Db", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("wb", nHalfSize, StringAlignment.Center) { HeaderText = "Wb", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.Humidity);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("rh", nHalfSize, StringAlignment.Center) { HeaderText = "Rh", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                // The header choice mirrors the input table: a selected water flow means the table
                // reports outlet water temperature Tw, otherwise water flow Qw.
                if (performanceResults[0].room.cool.waterFlowSelected) {
                    susd.Convert(1, FloatingDot.Units.WaterTemperature);
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("tw", nHalfSize, StringAlignment.Center) { HeaderText = "Tw", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                } else {
                    susd.Convert(1, FloatingDot.Units.WaterFlow);
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("qw", nHalfSize, StringAlignment.Center) { HeaderText = "Qw", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }
                susd.Convert(1, FloatingDot.Units.Pressure);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("dp", nHalfSize, StringAlignment.Center) { HeaderText = "Dp", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });

                // idx counts visible rows, so perfGridIndexes[i] records where runset i appears
                // among the visible rows.
                int idx = 0;
                for (int i = 0; i < performanceResults[0].runsets.Count; i++) {
                    int col = 0;
                    row = doc.NewRow();

                    // A runset is shown only if it is usable and its airflow, rounded to whole
                    // units, lies within its own min/max. For example, 349.6 rounds to 350 and
                    // passes a max of 350.
                    if (performanceResults[0].runsets[i].attributes.usable && Math.Round(performanceResults[0].runsets[i].airFlow.value, 0) >= performanceResults[0].runsets[i].airFlowMin && Math.Round(performanceResults[0].runsets[i].airFlow.value, 0) <= performanceResults[0].runsets[i].airFlowMax) {
                        row.Hide = false;
                        // Visible runsets get consecutive positions. For runsets 0–4 with runset 2
                        // hidden, perfGridIndexes becomes [0, 1, -1, 2, 3].
                        perfGridIndexes[i] = idx;
                        idx++;
                    } else {
                        // Hidden rows stay in the table and keep their place, so row numbers keep
                        // matching runset numbers for FixedSelectedRowIndex. They are marked -1 in
                        // the mapping.
                        row.Hide = true;
                        perfGridIndexes[i] = -1;
                    }

                    // Multispeed rows are labelled V1, V2, … from the runset position. Other
                    // engines print the runset's control value.
                    if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                        row[col].Cell.Add("V" + (i + 1));
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "FanSpeed", current_language);
                    } else {
                        row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].attributes.value));
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "InverterFanSupplyControl", current_language);
                    }
                    // col moves after each filled cell and must follow the same order and
                    // conditions as the headers above. An extra or missing increment shifts every
                    // later value into the wrong column.
                    col++;

                    // The cell branches mirror the header switch: index 1 adds airflow, index 2
                    // adds airflow then pressure, any other index adds pressure, and a hidden
                    // group adds airflow.
                    if (GroupVentilation.Visible) {
                        switch (GroupVentilation.SelectedIndex) {
                            case 1:
                                susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                                col++;
                                break;
                            case 2:
                                susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                                col++;
                                susd.Convert(performanceResults[0].runsets[i].prevalence.value, FloatingDot.Units.AirEffectivePressure);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language);
                                col++;
                                break;
                            default:
                                susd.Convert(performanceResults[0].runsets[i].prevalence.value, FloatingDot.Units.AirEffectivePressure);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language);
                                col++;
                                break;
                        }
                    } else {
                        susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                        row[col].Cell.Add(susd.ToString());
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                        col++;
                    }

                    // A sound power of exactly 0 prints as "-" instead of a number.
                    if (performanceResults[0].runsets[i].soundPower.value == 0) {
                        row[col].Cell.Add("-");
                    } else {
                        row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].soundPower.value));
                    }

                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "SoundPower", current_language);
                    col++;

                    // NR cells exist only when the NR column was added. col advances once whatever
                    // the cell shows.
                    if (isElaboratedSPTotal) {
                        // With a positive soundFucker value, NR is recalculated from the runset's
                        // total sound-power bands instead of the stored pressure index. Comparing
                        // the nullable InputValue with 0 is false for null, so .Value is read only
                        // when a value exists.
                        if (soundFucker.Visible && soundFucker.InputValue > 0) {
                            double[] newSP = new double[performanceResults[0].runsets[i].soundPressureOctaveBandTotal.Length];
                            double[] spWA = new double[performanceResults[0].runsets[i].soundPressureOctaveBandTotal.Length];

                            for (int ii = 0; ii < 7; ii++) {
                                // Each of the seven bands is reduced by the input value and
                                // floored at 0. For example, bands of 52 and 38 with an input of
                                // 40 give 12 and 0.
                                spWA[ii] = performanceResults[0].runsets[i].soundPowerOctaveBandTotal[ii].value - soundFucker.InputValue.Value;
                                if (spWA[ii] < 0) {
                                    spWA[ii] = 0;
                                }
                            }

                            // TodB converts the seven adjusted bands, and the first seven results
                            // are copied into newSP. newSP is sized from the pressure band array
                            // and only its first seven slots are written.
                            Array.Copy(SoundSpectrum.TodB(spWA.Take(spWA.Length).ToArray()), newSP, 7);

                            // The NR value is computed from the converted spectrum against
                            // nrPoints. A negative result is printed as 0.
                            double nr = SoundSpectrum.CalculateNR(newSP, nrPoints);

                            row[col].Cell.Add(Fmt_1d(nr < 0 ? 0 : nr));
                        } else {
                            // Without the soundFucker value, the stored NR index is printed if it
                            // is usable; otherwise the cell shows "-".
                            if (performanceResults[0].runsets[i].soundNRIndexTotal.usable) {
                                row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].soundNRIndexTotal.value));
                            } else {
                                row[col].Cell.Add("-");
                            }
                        }
                        col++;
                    }

                    // The remaining cells fill absorbed power, total and sensible cooling, outlet
                    // dry-bulb, wet-bulb and humidity in header order. Each value is converted
                    // right before its cell.
                    susd.Convert(performanceResults[0].runsets[i].electricalConsuption.value, FloatingDot.Units.ElectricPower);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AbsorbedPower", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].cool.powerTotal.value, FloatingDot.Units.CoolingCapacity_terminal);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "CoolingPower", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].cool.powerSensible.value, FloatingDot.Units.CoolingCapacity_terminal);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "CoolingSensiblePower", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].cool.outletTemperatureAirDB, FloatingDot.Units.Temperature);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempAirbsOut", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].cool.outletTemperatureAirWB, FloatingDot.Units.Temperature);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempAirbuOut", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].cool.outletRelativeHumidity, FloatingDot.Units.Humidity);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "relHumidityOut", current_language);
                    col++;
                    // The water cell follows the same rule as the Tw/Qw header: outlet water
                    // temperature when flow was the input, computed water flow otherwise.
                    if (performanceResults[0].room.cool.waterFlowSelected) {
                        susd.Convert(performanceResults[0].runsets[i].cool.temperatureWaterOut, FloatingDot.Units.WaterTemperature);
                        row[col].Cell.Add(susd.ToString());
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempWaterOut", current_language);
                    } else {
                        susd.Convert(performanceResults[0].runsets[i].cool.waterFlow, FloatingDot.Units.WaterFlow);
                        row[col].Cell.Add(susd.ToString());
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "WaterFlow", current_language);
                    }
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].cool.pressureDrop, FloatingDot.Units.Pressure);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "WaterPressureDrops", current_language);

                    doc.Rows.Add(row);
                }

                // The selected row is the runset index, not the visible position, which works
                // because hidden rows keep their place.
                doc.FixedSelectedRowIndex = performanceResults[0].runsets.indexSet;

                document.Add(doc);
            }

            // The heating block reuses the cooling layout with heating inputs and outputs.
            if (performanceResults[0].room.heat.enabled) {
                // If cooling is off, nothing has sized perfGridIndexes yet, so it is created here
                // and filled by this table's loop.
                if (!performanceResults[0].room.cool.enabled) {
                    perfGridIndexes = new int[performanceResults[0].runsets.Count];
                }

                // Inverter units start the heating block on a new page, print-only.
                if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Inverter) {
                    document.Add(new PageDocument.Document.PageBreak() { ShowOnPrintOnly = true });
                }

                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.prw_manager, "Heating", current_language));
                // When an electric heater is present, the caption gains the localized water-coil
                // suffix, because a separate electric-heater table follows.
                if (hasElectricHeater) {
                    doc.Caption += " (" + Common.ResX(ResourceManagers.accessory_manager, "WaterCoil", current_language) + ")";
                }
                doc.CaptionBackgroundColor = TableColumnRed;
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                doc.BorderedRows = true;
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
                doc.Columns[0].HeaderBackgroundColor = TableColumnRed;
                doc.Columns[0].CellBackgroundColor = TableColumnGray;
                doc.Columns[1].CellBackgroundColor = TableColumnGray;
                doc.Columns[2].CellBackgroundColor = TableColumnRed;

                // The heating input table repeats the optional airflow and pressure rows, then
                // inlet air temperature, humidity and water temperature. It has no wet-bulb row.
                if (!(performanceResults[0].unitSelection.airFlow is null)) {
                    susd.Convert((double)performanceResults[0].unitSelection.airFlow, FloatingDot.Units.AirFlow);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language), susd.Symbol, susd.ToString());
                }
                if (!(performanceResults[0].unitSelection.prevalenceForced is null)) {
                    susd.Convert((double)performanceResults[0].unitSelection.prevalenceForced, FloatingDot.Units.AirEffectivePressure);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language), susd.Symbol, susd.ToString());
                }
                susd.Convert(performanceResults[0].room.heat.temperatureAirDryBulb, FloatingDot.Units.Temperature);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempAirbsIn", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].room.heat.relativeHumidity, FloatingDot.Units.Humidity);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "relHumidityIn", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].room.heat.temperatureWaterIn, FloatingDot.Units.WaterTemperature);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempWaterIn", current_language), susd.Symbol, susd.ToString());
                if (performanceResults[0].room.heat.waterFlowSelected) {
                    susd.Convert(performanceResults[0].room.heat.waterFlow, FloatingDot.Units.WaterFlow);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "WaterFlow", current_language), susd.Symbol, susd.ToString());
                } else {
                    susd.Convert(performanceResults[0].room.heat.temperatureWaterOut, FloatingDot.Units.WaterTemperature);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempWaterOut", current_language), susd.Symbol, susd.ToString());
                }
                // As in cooling, any glycol type that is not Ethylene is printed with the
                // propylene caption.
                if (performanceResults[0].room.heat.glycol.Type == GlycolType.Ethylene) {
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "Glycol_Ethylene", current_language), Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_0d(performanceResults[0].room.heat.glycol.Percentage));
                } else {
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "Glycol_Propylene", current_language), Common.Usymb[(int)Common.ForceUnits.Percentage], Fmt_0d(performanceResults[0].room.heat.glycol.Percentage));
                }
                document.Add(doc);

                doc = new PageDocument.Document.Table();
                doc.Name = "heating_performances";
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                doc.ShowHeaderText = true;
                doc.FullRowSelect = true;
                doc.BorderedRows = true;

                // Ten base columns for heating: speed, one air column, LwA, Pe, Pt, Db, Wb, Rh,
                // water and Dp. With exactly 10 columns each gets 100 / 10 = 10 and the first
                // column gets no remainder.
                int nColumns = 10;

                if (isElaboratedSPTotal) {
                    nColumns++;
                }
                if (GroupVentilation.SelectedIndex == 2) {
                    nColumns++;
                }

                int nHalfSize = 100 / nColumns;
                int iWidthHalf = nHalfSize * nColumns < 100 ? nHalfSize + (100 - nHalfSize * nColumns) : nHalfSize;

                if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("fs", iWidthHalf, StringAlignment.Center) { HeaderText = "Fs", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                } else {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("vi", iWidthHalf, StringAlignment.Center) { HeaderText = "Vi", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.V], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }

                if (GroupVentilation.Visible) {
                    switch (GroupVentilation.SelectedIndex) {
                        case 1:
                            susd.Convert(1, FloatingDot.Units.AirFlow);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                        case 2:
                            susd.Convert(1, FloatingDot.Units.AirFlow);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            susd.Convert(1, FloatingDot.Units.AirEffectivePressure);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("ep", nHalfSize, StringAlignment.Center) { HeaderText = "Ep", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                        default:
                            susd.Convert(1, FloatingDot.Units.AirEffectivePressure);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("ep", nHalfSize, StringAlignment.Center) { HeaderText = "Ep", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                    }
                } else {
                    susd.Convert(1, FloatingDot.Units.AirFlow);
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }

                doc.Columns.Add(new PageDocument.Document.TableTextColumn("lw", nHalfSize, StringAlignment.Center) { HeaderText = "LwA", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dBA], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                if (isElaboratedSPTotal) {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("nr", nHalfSize, StringAlignment.Center) { HeaderText = "NR" + (soundFucker.Visible && soundFucker.InputValue > 0 ? "*" : ""), HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dB], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }
                // Heating uses the HeatingElectricPower symbol for Pe and the heating capacity
                // symbol for Pt.
                susd.Convert(1, FloatingDot.Units.HeatingElectricPower);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("pe", nHalfSize, StringAlignment.Center) { HeaderText = "Pe", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.HeatingCapacity_terminal);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("pt", nHalfSize, StringAlignment.Center) { HeaderText = "Pt", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.Temperature);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("db", nHalfSize, StringAlignment.Center) { HeaderText = "Db", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("wb", nHalfSize, StringAlignment.Center) { HeaderText = "Wb", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.Humidity);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("rh", nHalfSize, StringAlignment.Center) { HeaderText = "Rh", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                if (performanceResults[0].room.heat.waterFlowSelected) {
                    susd.Convert(1, FloatingDot.Units.WaterTemperature);
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("tw", nHalfSize, StringAlignment.Center) { HeaderText = "Tw", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                } else {
                    susd.Convert(1, FloatingDot.Units.WaterFlow);
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("qw", nHalfSize, StringAlignment.Center) { HeaderText = "Qw", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }
                susd.Convert(1, FloatingDot.Units.Pressure);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("dp", nHalfSize, StringAlignment.Center) { HeaderText = "Dp", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });

                // Rows are built in the same column order as the heading: speed, air, LwA,
                // optional NR, Pe, Pt, outlet air values, water, Dp.
                int idx = 0;
                for (int i = 0; i < performanceResults[0].runsets.Count; i++) {
                    int col = 0;
                    row = doc.NewRow();
                    // With cooling on, perfGridIndexes already holds the cooling mapping, so this
                    // loop only sets visibility. Its test compares the unrounded airflow with the
                    // limits.
                    if (performanceResults[0].room.cool.enabled) {
                        if(performanceResults[0].runsets[i].attributes.usable && performanceResults[0].runsets[i].airFlow.value >= performanceResults[0].runsets[i].airFlowMin && performanceResults[0].runsets[i].airFlow.value <= performanceResults[0].runsets[i].airFlowMax) {
                            row.Hide = false;
                        } else {
                            row.Hide = true;
                        }
                    } else if (performanceResults[0].runsets[i].attributes.usable && performanceResults[0].runsets[i].airFlow.value >= performanceResults[0].runsets[i].airFlowMin && performanceResults[0].runsets[i].airFlow.value <= performanceResults[0].runsets[i].airFlowMax) {
                        // With cooling off, this table provides the mapping: consecutive positions
                        // for visible runsets and -1 for hidden ones, as in the cooling loop.
                        row.Hide = false;
                        perfGridIndexes[i] = idx;
                        idx++;
                    } else {
                        row.Hide = true;
                        perfGridIndexes[i] = -1;
                    }

                    if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                        row[col].Cell.Add("V" + (i + 1));
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "FanSpeed", current_language);
                    } else {
                        row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].attributes.value));
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "InverterFanSupplyControl", current_language);
                    }
                    col++;

                    if (GroupVentilation.Visible) {
                        switch (GroupVentilation.SelectedIndex) {
                            case 1:
                                susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                                col++;
                                break;
                            case 2:
                                susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                                col++;
                                susd.Convert(performanceResults[0].runsets[i].prevalence.value, FloatingDot.Units.AirEffectivePressure);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language);
                                col++;
                                break;
                            default:
                                susd.Convert(performanceResults[0].runsets[i].prevalence.value, FloatingDot.Units.AirEffectivePressure);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language);
                                col++;
                                break;
                        }
                    } else {
                        susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                        row[col].Cell.Add(susd.ToString());
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                        col++;
                    }

                    // "-" for a zero sound power, as in cooling.
                    if (performanceResults[0].runsets[i].soundPower.value == 0) {
                        row[col].Cell.Add("-");
                    } else {
                        row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].soundPower.value));
                    }
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "SoundPower", current_language);
                    col++;

                    // Same NR handling as in cooling: recalculated from the power bands when the
                    // soundFucker value is positive, otherwise the stored index or "-".
                    if (isElaboratedSPTotal) {
                        if (soundFucker.Visible && soundFucker.InputValue > 0) {
                            double[] newSP = new double[performanceResults[0].runsets[i].soundPressureOctaveBandTotal.Length];
                            double[] spWA = new double[performanceResults[0].runsets[i].soundPressureOctaveBandTotal.Length];

                            for (int ii = 0; ii < 7; ii++) {
                                spWA[ii] = performanceResults[0].runsets[i].soundPowerOctaveBandTotal[ii].value - soundFucker.InputValue.Value;
                                if (spWA[ii] < 0) {
                                    spWA[ii] = 0;
                                }
                            }

                            Array.Copy(SoundSpectrum.TodB(spWA.Take(spWA.Length).ToArray()), newSP, 7);

                            double nr = SoundSpectrum.CalculateNR(newSP, nrPoints);

                            row[col].Cell.Add(Fmt_1d(nr < 0 ? 0 : nr));
                        } else {
							if (performanceResults[0].runsets[i].soundNRIndexTotal.usable) {
								row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].soundNRIndexTotal.value));
							} else {
								row[col].Cell.Add("-");
							}
						}
                        col++;
                    }

                    // The heating Pe cell uses the ElectricPower conversion even though its header
                    // used HeatingElectricPower to get its symbol.
                    susd.Convert(performanceResults[0].runsets[i].electricalConsuption.value, FloatingDot.Units.ElectricPower);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AbsorbedPower", current_language);
                    col++;
                    // Heating output cells: the heat output, then outlet dry-bulb, wet-bulb and
                    // humidity.
                    susd.Convert(performanceResults[0].runsets[i].heat.power.value, FloatingDot.Units.HeatingCapacity_terminal);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "HeatingPower", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].heat.outletTemperatureAirDB, FloatingDot.Units.Temperature);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempAirbsOut", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].heat.outletTemperatureAirWB, FloatingDot.Units.Temperature);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempAirbuOut", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].heat.outletRelativeHumidity, FloatingDot.Units.Humidity);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "relHumidityOut", current_language);
                    col++;
                    // The water cell shows outlet temperature or flow, whichever was not the
                    // selected input, matching the Tw/Qw header.
                    if (performanceResults[0].room.heat.waterFlowSelected) {
                        susd.Convert(performanceResults[0].runsets[i].heat.temperatureWaterOut, FloatingDot.Units.WaterTemperature);
                        row[col].Cell.Add(susd.ToString());
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempWaterOut", current_language);
                    } else {
                        susd.Convert(performanceResults[0].runsets[i].heat.waterFlow, FloatingDot.Units.WaterFlow);
                        row[col].Cell.Add(susd.ToString());
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "WaterFlow", current_language);
                    }
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].heat.pressureDrop, FloatingDot.Units.Pressure);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "WaterPressureDrops", current_language);

                    doc.Rows.Add(row);
                }

                // The highlighted row is the selected runset index, as in cooling.
                doc.FixedSelectedRowIndex = performanceResults[0].runsets.indexSet;

                document.Add(doc);
            }

            // A third table reports performance on the electric heater, using the heat values with
            // RX in their names. It is added only when heating is enabled and a heater is present.
            if (performanceResults[0].room.heat.enabled && hasElectricHeater) {
                // perfGridIndexes is re-created only when cooling is off. Its values then come
                // from the same usable and airflow test as the heating table, so the result does
                // not change.
                if (!performanceResults[0].room.cool.enabled) {
                    perfGridIndexes = new int[performanceResults[0].runsets.Count];
                }

                if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Inverter) {
                    document.Add(new PageDocument.Document.PageBreak() { ShowOnPrintOnly = true });
                }

                // The caption is the localized "Heating" followed by the electric-heater name in
                // brackets.
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.prw_manager, "Heating", current_language));
                doc.Caption += " (" + Common.ResX(ResourceManagers.accessory_manager, "ElectricHeater", current_language) + ")";
                doc.CaptionBackgroundColor = TableColumnRed;
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                doc.BorderedRows = true;
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
                doc.Columns[0].HeaderBackgroundColor = TableColumnRed;
                doc.Columns[0].CellBackgroundColor = TableColumnGray;
                doc.Columns[1].CellBackgroundColor = TableColumnGray;
                doc.Columns[2].CellBackgroundColor = TableColumnRed;

                // Electric heating inputs list only the optional airflow and pressure, inlet air
                // temperature and humidity. The heater uses no water, so there are no water or
                // glycol rows.
                if (!(performanceResults[0].unitSelection.airFlow is null)) {
                    susd.Convert((double)performanceResults[0].unitSelection.airFlow, FloatingDot.Units.AirFlow);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language), susd.Symbol, susd.ToString());
                }
                if (!(performanceResults[0].unitSelection.prevalenceForced is null)) {
                    susd.Convert((double)performanceResults[0].unitSelection.prevalenceForced, FloatingDot.Units.AirEffectivePressure);
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language), susd.Symbol, susd.ToString());
                }
                susd.Convert(performanceResults[0].room.heat.temperatureAirDryBulb, FloatingDot.Units.Temperature);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "tempAirbsIn", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].room.heat.relativeHumidity, FloatingDot.Units.Humidity);
                doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "relHumidityIn", current_language), susd.Symbol, susd.ToString());
                document.Add(doc);


                doc = new PageDocument.Document.Table();
                doc.Name = "electric_heating_performances";
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                doc.ShowHeaderText = true;
                doc.FullRowSelect = true;
                doc.BorderedRows = true;

                // Eight base columns: speed, one air column, LwA, Pe, Pt, Db, Wb and Rh. For 8
                // columns 100 / 8 = 12 and 12 × 8 = 96, so the first column gets 12 + 4 = 16.
                int nColumns = 8;

                if (isElaboratedSPTotal) {
                    nColumns++;
                }
                if (GroupVentilation.SelectedIndex == 2) {
                    nColumns++;
                }

                int nHalfSize = 100 / nColumns;
                int iWidthHalf = nHalfSize * nColumns < 100 ? nHalfSize + (100 - nHalfSize * nColumns) : nHalfSize;

                if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("fs", iWidthHalf, StringAlignment.Center) { HeaderText = "Fs", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.n], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                } else {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("vi", iWidthHalf, StringAlignment.Center) { HeaderText = "Vi", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.V], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }

                if (GroupVentilation.Visible) {
                    switch (GroupVentilation.SelectedIndex) {
                        case 1:
                            susd.Convert(1, FloatingDot.Units.AirFlow);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                        case 2:
                            susd.Convert(1, FloatingDot.Units.AirFlow);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            susd.Convert(1, FloatingDot.Units.AirEffectivePressure);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("ep", nHalfSize, StringAlignment.Center) { HeaderText = "Ep", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                        default:
                            susd.Convert(1, FloatingDot.Units.AirEffectivePressure);
                            doc.Columns.Add(new PageDocument.Document.TableTextColumn("ep", nHalfSize, StringAlignment.Center) { HeaderText = "Ep", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                            break;
                    }
                } else {
                    susd.Convert(1, FloatingDot.Units.AirFlow);
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("qa", nHalfSize, StringAlignment.Center) { HeaderText = "Qa", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }

                doc.Columns.Add(new PageDocument.Document.TableTextColumn("lw", nHalfSize, StringAlignment.Center) { HeaderText = "LwA", HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dBA], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                if (isElaboratedSPTotal) {
                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("nr", nHalfSize, StringAlignment.Center) { HeaderText = "NR" + (soundFucker.Visible && soundFucker.InputValue > 0 ? "*" : ""), HeaderUnit = Common.Usymb[(int)Common.ForceUnits.dB], IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                }
                // Pe and Pt headers take the heating unit symbols, as in the water heating table.
                susd.Convert(1, FloatingDot.Units.HeatingElectricPower);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("pe", nHalfSize, StringAlignment.Center) { HeaderText = "Pe", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.HeatingCapacity_terminal);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("pt", nHalfSize, StringAlignment.Center) { HeaderText = "Pt", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.Temperature);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("db", nHalfSize, StringAlignment.Center) { HeaderText = "Db", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("wb", nHalfSize, StringAlignment.Center) { HeaderText = "Wb", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });
                susd.Convert(1, FloatingDot.Units.Humidity);
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("rh", nHalfSize, StringAlignment.Center) { HeaderText = "Rh", HeaderUnit = susd.Symbol, IsSortable = false, HeaderFormat = PageDocument.Document.TextFormat.Bold, HeaderBackgroundColor = TableColumnGray });

                // The row loop follows the same visibility rules as the heating table: visibility
                // only when cooling is on, visibility plus the mapping when it is off.
                int idx = 0;
                for (int i = 0; i < performanceResults[0].runsets.Count; i++) {
                    int col = 0;
                    row = doc.NewRow();
                    if (performanceResults[0].room.cool.enabled) {
                        if(performanceResults[0].runsets[i].attributes.usable && performanceResults[0].runsets[i].airFlow.value >= performanceResults[0].runsets[i].airFlowMin && performanceResults[0].runsets[i].airFlow.value <= performanceResults[0].runsets[i].airFlowMax) {
                            row.Hide = false;
                        } else {
                            row.Hide = true;
                        }
                    } else if (performanceResults[0].runsets[i].attributes.usable && performanceResults[0].runsets[i].airFlow.value >= performanceResults[0].runsets[i].airFlowMin && performanceResults[0].runsets[i].airFlow.value <= performanceResults[0].runsets[i].airFlowMax) {
                        row.Hide = false;
                        perfGridIndexes[i] = idx;
                        idx++;
                    } else {
                        row.Hide = true;
                        perfGridIndexes[i] = -1;
                    }

                    if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                        row[col].Cell.Add("V" + (i + 1));
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "FanSpeed", current_language);
                    } else {
                        row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].attributes.value));
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "InverterFanSupplyControl", current_language);
                    }
                    col++;

                    if (GroupVentilation.Visible) {
                        switch (GroupVentilation.SelectedIndex) {
                            case 1:
                                susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                                col++;
                                break;
                            case 2:
                                susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                                col++;
                                susd.Convert(performanceResults[0].runsets[i].prevalence.value, FloatingDot.Units.AirEffectivePressure);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language);
                                col++;
                                break;
                            default:
                                susd.Convert(performanceResults[0].runsets[i].prevalence.value, FloatingDot.Units.AirEffectivePressure);
                                row[col].Cell.Add(susd.ToString());
                                row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language);
                                col++;
                                break;
                        }
                    } else {
                        susd.Convert(performanceResults[0].runsets[i].airFlow.value, FloatingDot.Units.AirFlow);
                        row[col].Cell.Add(susd.ToString());
                        row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language);
                        col++;
                    }

                    // Zero sound power prints as "-".
                    if (performanceResults[0].runsets[i].soundPower.value == 0) {
                        row[col].Cell.Add("-");
                    } else {
                        row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].soundPower.value));
                    }
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "SoundPower", current_language);
                    col++;

                    // NR cell rules are the same as in the other two tables.
                    if (isElaboratedSPTotal) {
                        if (soundFucker.Visible && soundFucker.InputValue > 0) {
                            double[] newSP = new double[performanceResults[0].runsets[i].soundPressureOctaveBandTotal.Length];
                            double[] spWA = new double[performanceResults[0].runsets[i].soundPressureOctaveBandTotal.Length];

                            for (int ii = 0; ii < 7; ii++) {
                                spWA[ii] = performanceResults[0].runsets[i].soundPowerOctaveBandTotal[ii].value - soundFucker.InputValue.Value;
                                if (spWA[ii] < 0) {
                                    spWA[ii] = 0;
                                }
                            }

                            Array.Copy(SoundSpectrum.TodB(spWA.Take(spWA.Length).ToArray()), newSP, 7);

                            double nr = SoundSpectrum.CalculateNR(newSP, nrPoints);

                            row[col].Cell.Add(Fmt_1d(nr < 0 ? 0 : nr));
                        } else {
                            if (performanceResults[0].runsets[i].soundNRIndexTotal.usable) {
                                row[col].Cell.Add(Fmt_1d(performanceResults[0].runsets[i].soundNRIndexTotal.value));
                            } else {
                                row[col].Cell.Add("-");
                            }
                        }
                        col++;
                    }

                    susd.Convert(performanceResults[0].runsets[i].electricalConsuption.value, FloatingDot.Units.ElectricPower);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "AbsorbedPower", current_language);
                    col++;
                    // Heater output, with powerRX as the heat and the RX outlet dry-bulb, wet-bulb
                    // and humidity. There is no water or Dp cell, matching the eight-column
                    // heading.
                    susd.Convert(performanceResults[0].runsets[i].heat.powerRX.value, FloatingDot.Units.HeatingCapacity_terminal);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "HeatingPower", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].heat.outletRXTemperatureAirDB, FloatingDot.Units.Temperature);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempAirbsOut", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].heat.outletRXTemperatureAirWB, FloatingDot.Units.Temperature);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "tempAirbuOut", current_language);
                    col++;
                    susd.Convert(performanceResults[0].runsets[i].heat.outletRXRelativeHumidity, FloatingDot.Units.Humidity);
                    row[col].Cell.Add(susd.ToString());
                    row[col].Cell.ToolTip = Common.ResX(ResourceManagers.prw_manager, "relHumidityOut", current_language);

                    doc.Rows.Add(row);
                }

                // Highlights the selected runset row as in the other performance tables.
                doc.FixedSelectedRowIndex = performanceResults[0].runsets.indexSet;

                document.Add(doc);
            }

            // Shared legend for the abbreviations in the performance tables, printed once after
            // all of them in the small italic notes font.
            para = new PageDocument.Document.Paragraph();
            para.Format = PageDocument.Document.TextFormat.Italic;
            para.FontSize = document.FontSize_Notes;
            para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);

            // The first entry explains the speed column that was actually used: Fs for multispeed,
            // Vi otherwise.
            if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                para.Value.Add("Fs: " + Common.ResX(ResourceManagers.prw_manager, "FanSpeed", current_language) + "; ");
            } else {
                para.Value.Add("Vi: " + Common.ResX(ResourceManagers.prw_manager, "InverterFanSupplyControl", current_language) + "; ");
            }

            // Ep is listed when the selection has both airflow and installation type and
            // unitSelection is ducted. Qa is listed when either value is null. With both set and a
            // non-ducted installation, neither entry appears.
            if ( !(performanceResults[0].unitSelection.airFlow is null) && !(performanceResults[0].unitSelection.installationType is null)) {
                if (unitSelection.installationType == UnitInstallationType.Ducted) {
                    para.Value.Add("Ep: " + Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language) + "; ");
                }
            } else {
                para.Value.Add("Qa: " + Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language) + "; ");
            }

            // The remaining entries are always listed, including ones that may not appear in any
            // table, such as NR without sound pressure or Pf without cooling. The last entry ends
            // with a full stop.
            para.Value.Add("LwA: " + Common.ResX(ResourceManagers.prw_manager, "SoundPower", current_language) + "; ");
            para.Value.Add("NR: " + Common.ResX(ResourceManagers.prw_manager, "NoiseRating", current_language) + "; ");
            para.Value.Add("Pe: " + Common.ResX(ResourceManagers.prw_manager, "AbsorbedPower", current_language) + "; ");
            para.Value.Add("Pf: " + Common.ResX(ResourceManagers.prw_manager, "TotalCoolingPower", current_language) + "; ");
            para.Value.Add("Ps: " + Common.ResX(ResourceManagers.prw_manager, "CoolingSensiblePower", current_language) + "; ");
            para.Value.Add("Pt: " + Common.ResX(ResourceManagers.prw_manager, "HeatingPower", current_language) + "; ");
            para.Value.Add("Db: " + Common.ResX(ResourceManagers.prw_manager, "tempAirbsOut", current_language) + "; ");
            para.Value.Add("Wb: " + Common.ResX(ResourceManagers.prw_manager, "tempAirbuOut", current_language) + "; ");
            para.Value.Add("Rh: " + Common.ResX(ResourceManagers.prw_manager, "relHumidityOut", current_language) + "; ");
            para.Value.Add("Tw: " + Common.ResX(ResourceManagers.prw_manager, "tempWaterOut", current_language) + "; ");
            para.Value.Add("Qw: " + Common.ResX(ResourceManagers.prw_manager, "WaterFlow", current_language) + "; ");
            para.Value.Add("Dp: " + Common.ResX(ResourceManagers.prw_manager, "WaterPressureDrops", current_language) + ".");
            // When the soundFucker value is active, a reference note after a blank line explains
            // the "*" on the NR header.
            if (soundFucker.Visible && soundFucker.InputValue > 0) {
                para.Value.Add(new PageDocument.Document.NewLine());
                para.Value.Add(new PageDocument.Document.NewLine());
                para.Value.Add(Common.ResX(ResourceManagers.common_manager, "soundFucker_noteRef", current_language));
            }
            document.Add(para);

            // The fan chart is drawn only for ducted installations. Its axes are airflow and
            // effective pressure, in the user's units.
            if ((performanceResults[0].unitPerformance.installationType == UnitInstallationType.Ducted)) {
                // Axis titles take their unit symbols from converting 1 internal unit into the
                // user's system. The three booleans are passed straight to the Chart constructor.
                PageDocument.Document.Chart chart = new PageDocument.Document.Chart(Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language) + " / " + Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language), Common.ResX(ResourceManagers.prw_manager, "AirFlow", current_language) + " [" + zentaVio.Generic.AldenexSystem.AirFlow.ConvertTo(1, mSystem_converter.AirFlow).UnitSymbol + "]", Common.ResX(ResourceManagers.prw_manager, "EffectivePressure_air", current_language) + "[" + zentaVio.Generic.AldenexSystem.AirEffectivePressure.ConvertTo(1, mSystem_converter.AirEffectivePressure).UnitSymbol + "]", false, false, true);
                chart.Name = "fanperformances_chart";
                chart.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                // The chart spans 95 % of the width and 50 % of the height. It has a top legend
                // and an X cursor that snaps to data points and shows tooltips.
                chart.PercentageWidth = 95;
                chart.PercentageHeight = 50;
                chart.LegendDocking = PageDocument.Charting.Docking.Top;
                chart.LegendAlignment = StringAlignment.Center;
                chart.ShowCursors = PageDocument.Document.GridCursors.CursorX;
                chart.BindVerticalCursorToDataPoints = true;
                chart.ShowTooltipsWithCursor = true;

                // Working lists for one curve at a time. They are cleared for each runset and
                // reused by the limit curve and the operating-point series further down.
                List<double> listXAxisValues = new List<double>();
                List<double> listYAxisValues = new List<double>();

                // Coefficient samples by speed step. Each entry is {speed x, coefficient}, where
                // A, F1, F2 and F3 are the cubic, square, linear and constant terms of the
                // pressure–airflow polynomial.
                List<double[]> list_A = new List<double[]>();
                List<double[]> list_F1 = new List<double[]>();
                List<double[]> list_F2 = new List<double[]>();
                List<double[]> list_F3 = new List<double[]>();

                // Legend format: whole numbers for multispeed steps, such as "V3", and one decimal
                // for other engines, such as "V7.5".
                string fmtStrSeriesLegend;
                if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                    fmtStrSeriesLegend = "{0}";
                } else {
                    fmtStrSeriesLegend = "{0:0.0}";
                }

                // Nine samples are read from rows 0–8 of coeffCurveAFP, with speed 1 to 9 as the x
                // value, so coeffCurveAFP must have at least nine rows.
                for (int speed = 1; speed <= 9; speed++) {
                    double curveX = speed;

                    // For inverter units the first sample sits at x = 1.4 instead of 1, so
                    // interpolation starts from that point.
                    if (speed == 1 && performanceResults[0].unitPerformance.engineType == UnitEngineType.Inverter) {
                        curveX = 1.4;
                    }

                    list_A.Add(new double[] { curveX, performanceResults[0].unitPerformance.coeffCurveAFP[speed - 1, 0] });
                    list_F1.Add(new double[] { curveX, performanceResults[0].unitPerformance.coeffCurveAFP[speed - 1, 1] });
                    list_F2.Add(new double[] { curveX, performanceResults[0].unitPerformance.coeffCurveAFP[speed - 1, 2] });
                    list_F3.Add(new double[] { curveX, performanceResults[0].unitPerformance.coeffCurveAFP[speed - 1, 3] });
                }

                // Each runset becomes one fan curve, sampled across the unit's airflow range from
                // the runset's own minimum upward.
                for (int fan = 0; fan < performanceResults[0].runsets.Count; fan++) {
                    int points = 0;
                    // The first sample is the runset's airFlowMin. Later samples follow a fixed
                    // grid over the unit's whole range.
                    double airFlowSteps = performanceResults[0].runsets[fan].airFlowMin;
                    
                    // curveLimitAFPMin is reset for every sample, so a point above the limit
                    // affects only that point.
                    bool curveLimitAFPMin = false;
                    double XResult;
                    double YResult = 0;

                    listXAxisValues.Clear();
                    listYAxisValues.Clear();

                    // Sampling stops once the step passes the unit's airFlowMax. Because the grid
                    // has 40 equal intervals, the last point lands on airFlowMax itself unless
                    // rounding pushes it past.
                    while (airFlowSteps <= performanceResults[0].unitPerformance.airFlowMax) {
                        points++;

                        // Grid points below the runset's own minimum are skipped, so each curve
                        // starts at that runset's lowest allowed airflow.
                        if (airFlowSteps >= performanceResults[0].runsets[fan].airFlowMin) {

                            double A;
                            double F1;
                            double F2;
                            double F3;

                            // Multispeed runsets select the coefficients of their step directly,
                            // using attributes.value − 1 as the index, so the value must be a
                            // whole number from 1 to 9.
                            if (performanceResults[0].unitPerformance.engineType == UnitEngineType.Multispeed) {
                                A = list_A[(int)performanceResults[0].runsets[fan].attributes.value - 1][1];
                                F1 = list_F1[(int)performanceResults[0].runsets[fan].attributes.value - 1][1];
                                F2 = list_F2[(int)performanceResults[0].runsets[fan].attributes.value - 1][1];
                                F3 = list_F3[(int)performanceResults[0].runsets[fan].attributes.value - 1][1];
                            } else {
                                // Other engines interpolate each coefficient separately over the
                                // nine samples at the runset's control value. This gives curves
                                // for control values between the tabulated steps.
                                NewtonInterpolator nip_A = new NewtonInterpolator();
                                nip_A.setListSamples(list_A);
                                A = nip_A.Calculate(performanceResults[0].runsets[fan].attributes.value);
                            
                                NewtonInterpolator nip_F1 = new NewtonInterpolator();
                                nip_F1.setListSamples(list_F1);
                                F1 = nip_F1.Calculate(performanceResults[0].runsets[fan].attributes.value);
                            
                                NewtonInterpolator nip_F2 = new NewtonInterpolator();
                                nip_F2.setListSamples(list_F2);
                                F2 = nip_F2.Calculate(performanceResults[0].runsets[fan].attributes.value);
                            
                                NewtonInterpolator nip_F3 = new NewtonInterpolator();
                                nip_F3.setListSamples(list_F3);
                                F3 = nip_F3.Calculate(performanceResults[0].runsets[fan].attributes.value);
                            }

                            XResult = airFlowSteps;
                            // Cubic fan curve at this airflow: Y = A·x³ + F1·x² + F2·x + F3. For
                            // example, A = 0, F1 = −0.001, F2 = 0, F3 = 100 at x = 200 gives 100 −
                            // 40 = 60.
                            YResult = A * Math.Pow(XResult, 3) + F1 * Math.Pow(XResult, 2) + F2 * Math.Pow(XResult, 1) + F3 * Math.Pow(XResult, 0);

                            curveLimitAFPMin = false;
                            // When the unit defines a minimum-airflow limit, points whose pressure
                            // exceeds k·x² (k = coeffKCurveLimitAFPMin) are dropped. For example,
                            // k = 0.002 at x = 100 gives a limit of 20.
                            if (performanceResults[0].unitPerformance.curveLimitAFPMin) {
                                double limit = performanceResults[0].unitPerformance.coeffKCurveLimitAFPMin * Math.Pow(airFlowSteps, 2);
                                if (YResult > limit) {
                                    curveLimitAFPMin = true;
                                }

                            }

                            // A point is kept only if pressure and airflow are positive, it is
                            // under the limit, and not all four coefficients are zero. A runset
                            // with all-zero coefficients draws nothing.
                            if ((YResult > 0) && (airFlowSteps > 0) && (!curveLimitAFPMin) && !((A == 0) && (F1 == 0) && (F2 == 0) && (F3 == 0))) {
                                listXAxisValues.Add(airFlowSteps);
                                listYAxisValues.Add(YResult);
                            }
                        }
                        // Next grid point: unit min + (range / 40) × points. For a unit range of
                        // 100–500 the step is 10, so the samples after the first are 110, 120, and
                        // so on.
                        airFlowSteps = performanceResults[0].unitPerformance.airFlowMin + (((performanceResults[0].unitPerformance.airFlowMax - performanceResults[0].unitPerformance.airFlowMin) / 40) * points);
                    }

                    // Runsets with no surviving points add no series, so gaps in the data do not
                    // leave empty legend entries.
                    if (listXAxisValues.Count > 0 && listYAxisValues.Count > 0) {
                        // Points are converted from internal units to the user's system when the
                        // series is created. Legend entries read "V" plus the formatted control
                        // value.
                        chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                            xValue = zentaVio.Generic.convertArray(listXAxisValues.ToArray(), zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow),
                            yValue = zentaVio.Generic.convertArray(listYAxisValues.ToArray(), zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure),
                            Legend = "V" + string.Format(fmtStrSeriesLegend, performanceResults[0].runsets[fan].attributes.value),
                            ChartType = PageDocument.Charting.SeriesChartType.Spline
                        });
                    }
                }

                // The grid setup is tested against the point lists, which at this point hold the
                // last runset's points because they are cleared each pass.
                if (listXAxisValues.Count > 0) {
                    // xRange runs from the first x of the first series to the last x of the last
                    // series, read after conversion into the user's units.
                    double xRange = ((double[])chart.Series.Last().xValue).Last() - ((double[])chart.Series.First().xValue).First();
                    double majorGrid = 500;

                    // Grid spacing by range: under 0.5 → 0.1, under 500 → 25, under 1200 → 100,
                    // under 2500 → 250, otherwise 500. For example, a range of 800 gives 100.
                    if (xRange < 0.5) {
                        majorGrid = 0.1;
                    } else if (xRange < 500) {
                        majorGrid = 25;
                    } else if (xRange < 1200) {
                        majorGrid = 100;
                    } else if (xRange < 2500) {
                        majorGrid = 250;
                    }

                    // The spacing is converted from internal airflow units to the user's and
                    // truncated to int, and the same value drives the grid, the tick marks and the
                    // label interval.
                    chart.AxisXMajorGridInterval = (int)zentaVio.Generic.AldenexSystem.AirFlow.ConvertTo(majorGrid, mSystem_converter.AirFlow).Value;
                    chart.AxisXMajorTickMarkInterval = (int)zentaVio.Generic.AldenexSystem.AirFlow.ConvertTo(majorGrid, mSystem_converter.AirFlow).Value;
                    chart.AxisXLabelStyleInterval = (int)zentaVio.Generic.AldenexSystem.AirFlow.ConvertTo(majorGrid, mSystem_converter.AirFlow).Value;

                    // Moves the X minimum to the largest multiple of majorGrid below the first
                    // plotted airflow. For example, a first x of 130 with a grid of 25 gives 125.
                    // If the first x is 0 or less, AxisXMinimum is not set.
                    for (double start = 0; start < ((double[])chart.Series.First().xValue).First(); start += majorGrid) {
                        chart.AxisXMinimum = start;
                    }
                }

                // When the unit has a minimum-airflow limit, the limit parabola k·x² is drawn as a
                // dotted orange series up to the last runset's minimum airflow.
                if (performanceResults[0].unitPerformance.curveLimitAFPMin) {
                    // Starting one MAX_HEAT_DT below the unit minimum makes the first pass inside
                    // the loop land exactly on the unit minimum.
                    double airFlowSteps = performanceResults[0].unitPerformance.airFlowMin - MAX_HEAT_DT;
                    listXAxisValues = new List<double>();
                    listYAxisValues = new List<double>();

                    // Steps are MAX_HEAT_DT apart. The last step is clamped to the last runset's
                    // airFlowMin, so the curve ends exactly there, and that clamp also ends the
                    // loop.
                    while (airFlowSteps < performanceResults[0].runsets.Last().airFlowMin) {
                        airFlowSteps += MAX_HEAT_DT;
                        if (airFlowSteps >= performanceResults[0].runsets.Last().airFlowMin) {
                            airFlowSteps = performanceResults[0].runsets.Last().airFlowMin;
                        }

                        listXAxisValues.Add(airFlowSteps);
                        // Pressure uses the same k·x² expression as the point filter, so the
                        // dotted curve marks the boundary the fan curves were cut at.
                        listYAxisValues.Add(performanceResults[0].unitPerformance.coeffKCurveLimitAFPMin * Math.Pow(airFlowSteps, 2));
                    }

                    if (listXAxisValues.Count > 0) {
                        // The limit series hides its legend behaviour and tooltips. Like the other
                        // series, it is converted into the user's units.
                        chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                            xValue = zentaVio.Generic.convertArray(listXAxisValues.ToArray(), zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow),
                            yValue = zentaVio.Generic.convertArray(listYAxisValues.ToArray(), zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure),
                            Legend = Common.ResX(ResourceManagers.prw_manager, "AirFlowCurveLimit", current_language),
                            DisableLegendBehavior = true,
                            ShowToolTip = false,
                            Color = System.Drawing.Color.Orange,
                            ChartType = PageDocument.Charting.SeriesChartType.Spline,
                            BorderStyle = PageDocument.Charting.DashStyleType.Dot
                        });
                    }
                }

                // Operating-point marker by ventilation mode. Mode 0 draws a red vertical line at
                // the entered airflow, from the last pressure of the first series to the last
                // pressure of the last series.
                if (GroupVentilation.SelectedIndex == 0) {
                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = zentaVio.Generic.convertArray(new double[] { FanData_AirFlow.InputValue.Value, FanData_AirFlow.InputValue.Value }, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow),
                        yValue = zentaVio.Generic.convertArray(new double[] { ((double[])chart.Series.First().yValue).Last(), ((double[])chart.Series.Last().yValue).Last() }, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure),
                        Legend = string.Empty,
                        ShowToolTip = false,
                        Color = System.Drawing.Color.Red,
                        ChartType = PageDocument.Charting.SeriesChartType.Spline
                    });
                } else if (GroupVentilation.SelectedIndex == 1 && listXAxisValues.Count > 0) {
                    // Mode 1 draws a red horizontal line at the entered pressure, from the axis
                    // minimum to the last x in listXAxisValues. That list holds the limit curve if
                    // one was drawn, otherwise the last runset's curve.
                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = zentaVio.Generic.convertArray(new double[] { (double)chart.AxisXMinimum, listXAxisValues.Last() }, zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow),
                        yValue = zentaVio.Generic.convertArray(new double[] { FanData_Heads.InputValue.Value, FanData_Heads.InputValue.Value }, zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure),
                        Legend = string.Empty,
                        ShowToolTip = false,
                        Color = System.Drawing.Color.Red,
                        ChartType = PageDocument.Charting.SeriesChartType.Spline
                    });
                } else if (GroupVentilation.SelectedIndex == 2) {
                    // Mode 2 builds one working polyline through the runsets' operating points and
                    // inserts the selection point among them.
                    int markerIdx = -1;
                    listXAxisValues.Clear();
                    listYAxisValues.Clear();

                    for (int fan = 0; fan < performanceResults[0].runsets.Count; fan++) {
                        // The selection point is inserted once, before the first runset with more
                        // airflow than the selection, and its index is stored for FixedMarkerAt.
                        // If the selection airflow is null, the lifted comparison is false and no
                        // point is inserted.
                        if (performanceResults[0].runsets[fan].airFlow.value > performanceResults[0].unitSelection.airFlow && markerIdx == -1) {
                            listXAxisValues.Add(performanceResults[0].unitSelection.airFlow.Value);
                            listYAxisValues.Add(performanceResults[0].unitSelection.prevalenceForced.Value);
                            markerIdx = listXAxisValues.Count - 1;
                        }
                        // Only runsets whose airflow lies within the unit's min/max range add a
                        // point to the polyline.
                        if (performanceResults[0].unitPerformance.airFlowMin <= performanceResults[0].runsets[fan].airFlow.value && performanceResults[0].unitPerformance.airFlowMax >= performanceResults[0].runsets[fan].airFlow.value) {
                            listXAxisValues.Add(performanceResults[0].runsets[fan].airFlow.value);
                            listYAxisValues.Add(performanceResults[0].runsets[fan].prevalence.value);
                        }
                    }

                    // The polyline has bullet markers and a fixed marker on the selection point.
                    // markerIdx stays −1 when no point was inserted.
                    if (listXAxisValues.Count > 0 && listYAxisValues.Count > 0) {
                        chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                            xValue = zentaVio.Generic.convertArray(listXAxisValues.ToArray(), zentaVio.Generic.AldenexSystem.AirFlow, mSystem_converter.AirFlow),
                            yValue = zentaVio.Generic.convertArray(listYAxisValues.ToArray(), zentaVio.Generic.AldenexSystem.AirEffectivePressure, mSystem_converter.AirEffectivePressure),
                            Legend = Common.ResX(ResourceManagers.common_manager, "Envelope_work", current_language),
                            ShowToolTip = false,
                            ChartType = PageDocument.Charting.SeriesChartType.Spline,
                            MarkerStyle = PageDocument.Charting.MarkerStyle.Bullet,
                            FixedMarkerAt = markerIdx
                        });
                    }
                }

                // The chart goes into a one-column table that must not break across pages. It is
                // added only if at least one series was drawn.
                if (chart.Series.Count > 0) {
                    doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.common_manager, "Section_FanCharts", current_language));
                    doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                    doc.DontBreak = true;
                    doc.Columns.Add(new PageDocument.Document.TableChartColumn("charts", 100));
                    doc.NewRow(chart);
                    document.Add(doc);
                }
            }

            // One shared heading covers the sound-power and sound-pressure blocks that follow. It
            // is printed when either of them will appear.
            if (WASoundSpectrum || WASoundPressure) {
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.common_manager, "Section_SoundCharts", current_language));
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap * 2);
                document.Add(doc);
            }

            // Sound-power block: a dBA spectrum chart plus a table of its values. Spectra that are
            // not elaborated are printed as single LwA rows instead.
            if (WASoundSpectrum) {
                PageDocument.Document.Chart chart = new PageDocument.Document.Chart(Common.ResX(ResourceManagers.chiller_manager, "SoundPower", current_language) + " " + Common.Usymb[(int)Common.ForceUnits.dBA] + " - " + Common.ResX(ResourceManagers.chiller_manager, "SoundSpectrum", current_language), Common.Usymb[(int)Common.ForceUnits.Hz], Common.Usymb[(int)Common.ForceUnits.dBA], false, false, false);
                // Seven octave-band labels plus the overall LwA, eight x positions in total. The
                // spectrum arrays below use the same length.
                string[] labels = new string[] { "125", "250", "500", "1000", "2000", "4000", "8000", "LwA" };

                chart.Name = "soundpower_chart";
                chart.PercentageWidth = 95;
                chart.PercentageHeight = 35;
                chart.LegendDocking = PageDocument.Charting.Docking.Bottom;
                chart.LegendAlignment = StringAlignment.Center;
                chart.ShowAxisXTitle = false;

                // Fallback table for runsets that only have an overall LwA value. It is used only
                // when no spectrum series is drawn.
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.chiller_manager, "SoundPower", current_language));
                doc.Margin = new System.Windows.Forms.Padding(0, (int)nTableGap, 0, (int)nTableGap);
                doc.BorderedRows = true;
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 70, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Center));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("value", 15, StringAlignment.Far));

                double[] spectrum;

                // The unnarrowed elaborated flag of the selected runset chooses between a spectrum
                // series and a single LwA row. Negative band values are clipped to 0.
                if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPowerOctaveBandSuctionBody) {
                    spectrum = new double[labels.Length];
                    for (int i = 0; i < 7; i++) {
                        spectrum[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandSuctionBody[i].value;
                        if (spectrum[i] < 0) { spectrum[i] = 0; }
                    }
                    // Slot 7 holds LwA only when it is usable. Otherwise it keeps its default of 0
                    // and plots as 0.
                    if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwASuctionBody.usable) {
                        spectrum[7] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwASuctionBody.value;
                        if (spectrum[7] < 0) { spectrum[7] = 0; }
                    }

                    // Chart values are rounded to one decimal. The table below shows them with the
                    // "0.#" format.
                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labels,
                        yValue = spectrum.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_SuctionBody", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                } else if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwASuctionBody != null && performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwASuctionBody.usable) {
                    // Without an elaborated spectrum, a usable suction-body LwA becomes a single
                    // row in dBA. The null check comes before the usable check.
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "Sound_SuctionBody", current_language), Common.Usymb[(int)Common.ForceUnits.dBA], Fmt_1d(performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwASuctionBody.value));

                }

                // Discharge and total follow the same pattern as suction: a chart series when the
                // spectrum is elaborated, otherwise a single LwA row if usable.
                if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPowerOctaveBandDischarge) {
                    spectrum = new double[labels.Length];
                    for (int i = 0; i < 7; i++) {
                        spectrum[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandDischarge[i].value;
                        if (spectrum[i] < 0) { spectrum[i] = 0; }
                    }
                    if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwADischarge.usable) {
                        spectrum[7] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwADischarge.value;
                        if (spectrum[7] < 0) { spectrum[7] = 0; }
                    }

                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labels,
                        yValue = spectrum.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_Discharge", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                } else if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwADischarge != null && performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwADischarge.usable) {
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "Sound_Discharge", current_language), Common.Usymb[(int)Common.ForceUnits.dBA], Fmt_1d(performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwADischarge.value));

                }

                if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].isElaboratedSoundPowerOctaveBandTotal) {
                    spectrum = new double[labels.Length];
                    for (int i = 0; i < 7; i++) {
                        spectrum[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandTotal[i].value;
                        if (spectrum[i] < 0) { spectrum[i] = 0; }
                    }
                    if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwATotal.usable) {
                        spectrum[7] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwATotal.value;
                        if (spectrum[7] < 0) { spectrum[7] = 0; }
                    }

                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labels,
                        yValue = spectrum.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_Total", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                } else if (performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwATotal != null && performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwATotal.usable) {
                    doc.NewRow(Common.ResX(ResourceManagers.prw_manager, "Sound_Total", current_language), Common.Usymb[(int)Common.ForceUnits.dBA], Fmt_1d(performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerLwATotal.value));
                }

                // When any spectrum series exists, the chart is printed followed by a value table.
                // The single-value rows are not added in this case.
                if (chart.Series.Count > 0) {
                    para = new PageDocument.Document.Paragraph();
                    para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                    para.Value.Add(chart);
                    document.Add(para);

                    doc = new PageDocument.Document.Table();
                    doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                    doc.BorderedRows = true;
                    doc.ShowHeaderText = true;

                    string[] iArr;
                    // Header labels come from the first series' x values. Strings are used
                    // directly and numbers are formatted "0.#".
                    if (chart.Series[0].XValueType == typeof(string)) {
                        iArr = (string[])chart.Series[0].xValue;
                    } else {
                        iArr = ((double[])chart.Series[0].xValue).Select(o => o.ToString("0.#")).ToArray();
                    }

                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 20, StringAlignment.Near));
                    for (int c = 0; c < iArr.Length; c++) {
                        // Eight columns share 80 % after the 20 % caption column, so each gets 80
                        // / 8 = 10.
                        doc.Columns.Add(new PageDocument.Document.TableTextColumn("values_" + iArr[c].ToString(), 80 / iArr.Length, StringAlignment.Center) { HeaderText = iArr[c].ToString() });
                    }

                    // One row per series: the legend first, then each value formatted "0.#". For
                    // example, 47.25 shows as "47.3".
                    foreach (var sr in chart.Series) {
                        double[] sspec = (double[])sr.yValue;
                        string[] po = new string[iArr.Length + 1];
                        po[0] = sr.Legend;
                        // The Y-axis title, when set, is appended to the caption as " - title -".
                        if (!string.IsNullOrEmpty(chart.AxisYTitle)) {
                            po[0] += " - " + chart.AxisYTitle + " -";
                        }

                        for (int yv = 0; yv < iArr.Length; yv++) {
                            po[yv + 1] = sspec[yv].ToString("0.#");
                        }

                        doc.NewRow(po);
                    }

                    document.Add(doc);

                    // Fan-speed note in the small italic font, after the sound-power table.
                    para = new PageDocument.Document.Paragraph(Common.ResX(ResourceManagers.prw_manager, "SoundNote_FanSpeed", current_language), PageDocument.Document.TextFormat.Italic, document.FontSize_Notes);
                    para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                    document.Add(para);

                } else if (doc.Rows.Count > 0) {
                    // Without any spectrum series, the fallback table is printed only if it
                    // received at least one LwA row.
                    document.Add(doc);
                }
            }

            // Sound-pressure block: a dB spectrum with Lp and NR values, and an A-weighted
            // spectrum that is printed with its value table.
            if (WASoundPressure) {
                PageDocument.Document.Chart chartA = new PageDocument.Document.Chart(Common.ResX(ResourceManagers.chiller_manager, "SoundPressure", current_language) + " " + Common.Usymb[(int)Common.ForceUnits.dB] + " - " + Common.ResX(ResourceManagers.chiller_manager, "SoundSpectrum", current_language), Common.Usymb[(int)Common.ForceUnits.Hz], Common.Usymb[(int)Common.ForceUnits.dB], false, false, false);
                PageDocument.Document.Chart chart = new PageDocument.Document.Chart(Common.ResX(ResourceManagers.chiller_manager, "SoundPressure", current_language) + " " + Common.Usymb[(int)Common.ForceUnits.dBA] + " - " + Common.ResX(ResourceManagers.chiller_manager, "SoundSpectrum", current_language), Common.Usymb[(int)Common.ForceUnits.Hz], Common.Usymb[(int)Common.ForceUnits.dBA], false, false, false);
                // dB labels: seven bands plus Lp and NR (9 slots). dBA labels: seven bands plus
                // LpA (8 slots). The spectrum arrays are sized from these lengths.
                string[] labels = new string[] { "125", "250", "500", "1000", "2000", "4000", "8000", "Lp", "NR" };
                string[] labelsDbA = new string[] { "125", "250", "500", "1000", "2000", "4000", "8000", "LpA" };

                chartA.Name = "soundpressure_chart";
                chartA.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                chartA.PercentageWidth = 95;
                chartA.PercentageHeight = 40;
                chartA.LegendDocking = PageDocument.Charting.Docking.Bottom;
                chartA.LegendAlignment = StringAlignment.Center;
                chartA.ShowAxisXTitle = false;

                chart.Name = "soundpressureA_chart";
                chart.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                chart.PercentageWidth = 95;
                chart.PercentageHeight = 40;
                chart.LegendDocking = PageDocument.Charting.Docking.Bottom;
                chart.LegendAlignment = StringAlignment.Center;
                chart.ShowAxisXTitle = false;

                // Each enabled spectrum (suction, discharge, total) fills a 9-slot dB array and an
                // 8-slot dBA array.
                if (isElaboratedSPSuctionBody) {
                    double[] spectrumWdB, spectrumWdBA;
                    spectrumWdB = new double[labels.Length];
                    spectrumWdBA = new double[labels.Length - 1];
                    // With a positive soundFucker value, the dBA bands are the power bands minus
                    // that value, floored at 0, and the dB bands come from TodB. Otherwise the
                    // stored pressure bands are used as dB and converted with TodBA.
                    if (soundFucker.InputValue > 0) {
                        for (int i = 0; i < 7; i++) {
                            spectrumWdBA[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandSuctionBody[i].value - soundFucker.InputValue.Value;
                            if (spectrumWdBA[i] < 0) { spectrumWdBA[i] = 0; }
                        }
                        // Take(Length − 1) keeps the seven band slots of the 8-slot dBA array
                        // before conversion.
                        Array.Copy(SoundSpectrum.TodB(spectrumWdBA.Take(spectrumWdBA.Length - 1).ToArray()), spectrumWdB, 7);
                    } else {
                        for (int i = 0; i < 7; i++) {
                            spectrumWdB[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPressureOctaveBandSuctionBody[i].value;
                        }
                        // Take(Length − 2) keeps the seven band slots of the 9-slot dB array. The
                        // converted values fill the first seven dBA slots.
                        Array.Copy(SoundSpectrum.TodBA(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray()), spectrumWdBA, 7);
                    }

                    // Slot 7 holds the Lp of the seven dB bands and slot 8 their NR against
                    // nrPoints. Both use only the bands, never the derived slots.
                    spectrumWdB[7] = SoundSpectrum.CalculateLp(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray());
                    spectrumWdB[8] = SoundSpectrum.CalculateNR(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray(), nrPoints);

                    // The last dBA slot holds the LpA computed from its seven bands.
                    spectrumWdBA[spectrumWdBA.Length - 1] = SoundSpectrum.CalculateLp(spectrumWdBA.Take(spectrumWdBA.Length - 1).ToArray());

                    chartA.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labels,
                        yValue = spectrumWdB.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_SuctionBody", current_language),
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labelsDbA,
                        yValue = spectrumWdBA.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_SuctionBody", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                }
                // Discharge spectrum, built the same way as suction from the discharge power or
                // pressure bands.
                if (isElaboratedSPDischargeBody) {
                    double[] spectrumWdB, spectrumWdBA;
                    spectrumWdB = new double[labels.Length];
                    spectrumWdBA = new double[labels.Length - 1];
                    if (soundFucker.InputValue > 0) {
                        for (int i = 0; i < 7; i++) {
                            spectrumWdBA[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandDischarge[i].value - soundFucker.InputValue.Value;
                            if (spectrumWdBA[i] < 0) { spectrumWdBA[i] = 0; }
                        }
                        Array.Copy(SoundSpectrum.TodB(spectrumWdBA.Take(spectrumWdBA.Length - 1).ToArray()), spectrumWdB, 7);
                    } else {
                        for (int i = 0; i < 7; i++) {
                            spectrumWdB[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPressureOctaveBandDischarge[i].value;
                        }
                        Array.Copy(SoundSpectrum.TodBA(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray()), spectrumWdBA, 7);
                    }

                    spectrumWdB[7] = SoundSpectrum.CalculateLp(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray());
                    spectrumWdB[8] = SoundSpectrum.CalculateNR(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray(), nrPoints);

                    spectrumWdBA[spectrumWdBA.Length - 1] = SoundSpectrum.CalculateLp(spectrumWdBA.Take(spectrumWdBA.Length - 1).ToArray());

                    chartA.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labels,
                        yValue = spectrumWdB.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_Discharge", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labelsDbA,
                        yValue = spectrumWdBA.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_Discharge", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                }
                // Total spectrum, built the same way from the total bands.
                if (isElaboratedSPTotal) {
                    double[] spectrumWdB, spectrumWdBA;
                    spectrumWdB = new double[labels.Length];
                    spectrumWdBA = new double[labels.Length - 1];
                    if (soundFucker.InputValue > 0) {
                        for (int i = 0; i < 7; i++) {
                            spectrumWdBA[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPowerOctaveBandTotal[i].value - soundFucker.InputValue.Value;
                            if (spectrumWdBA[i] < 0) { spectrumWdBA[i] = 0; }
                        }
                        Array.Copy(SoundSpectrum.TodB(spectrumWdBA.Take(spectrumWdBA.Length - 1).ToArray()), spectrumWdB, 7);
                    } else {
                        for (int i = 0; i < 7; i++) {
                            spectrumWdB[i] = performanceResults[0].runsets[performanceResults[0].runsets.indexSet].soundPressureOctaveBandTotal[i].value;
                        }
                        Array.Copy(SoundSpectrum.TodBA(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray()), spectrumWdBA, 7);
                    }

                    spectrumWdB[7] = SoundSpectrum.CalculateLp(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray());
                    spectrumWdB[8] = SoundSpectrum.CalculateNR(spectrumWdB.Take(spectrumWdB.Length - 2).ToArray(), nrPoints);

                    spectrumWdBA[spectrumWdBA.Length - 1] = SoundSpectrum.CalculateLp(spectrumWdBA.Take(spectrumWdBA.Length - 1).ToArray());

                    chartA.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labels,
                        yValue = spectrumWdB.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_Total", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                    chart.Series.Add(new zentaVio.Generic.ChartSerie() {
                        xValue = labelsDbA,
                        yValue = spectrumWdBA.Select(o => Math.Round(o, 1)).ToArray(),
                        Legend = Common.ResX(ResourceManagers.prw_manager, "Sound_Total", current_language),
                        MarkerStyle = PageDocument.Charting.MarkerStyle.None,
                        ChartType = PageDocument.Charting.SeriesChartType.Line
                    });
                }

                // The A-weighted chart and its table are printed only when at least one spectrum
                // was added.
                if (chart.Series.Count > 0) {
                    para = new PageDocument.Document.Paragraph();
                    para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nParagraphGap);
                    para.Value.Add(chart);
                    document.Add(para);

                    doc = new PageDocument.Document.Table();
                    doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                    doc.BorderedRows = true;
                    doc.ShowHeaderText = true;

                    string[] iArr = chart.Series[0].xValue.Cast<string>().ToArray();
                    // Header labels follow the first series' x values as in the sound-power table.
                    // With the eight dBA labels, each column gets 80 / 8 = 10.
                    if (chart.Series[0].XValueType == typeof(string)) {
                        iArr = (string[])chart.Series[0].xValue;
                    } else {
                        iArr = ((double[])chart.Series[0].xValue).Select(o => o.ToString("0.#")).ToArray();
                    }

                    doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 20, StringAlignment.Near));
                    for (int c = 0; c < iArr.Length; c++) {
                        doc.Columns.Add(new PageDocument.Document.TableTextColumn("values_" + iArr[c].ToString(), 80 / iArr.Length, StringAlignment.Center) { HeaderText = iArr[c].ToString() });
                    }

                    foreach (var sr in chart.Series) {
                        double[] sspec = (double[])sr.yValue;
                        string[] po = new string[iArr.Length + 1];
                        po[0] = sr.Legend;
                        if (!string.IsNullOrEmpty(chart.AxisYTitle)) {
                            po[0] += " - " + chart.AxisYTitle + " -";
                        }

                        for (int yv = 0; yv < iArr.Length; yv++) {
                            po[yv + 1] = sspec[yv].ToString("0.#");
                        }

                        doc.NewRow(po);
                    }

                    document.Add(doc);

                    // The note starts with the fan-speed text and a line break, then adds either
                    // the soundFucker note or the room parameters.
                    para = new PageDocument.Document.Paragraph(Common.ResX(ResourceManagers.prw_manager, "SoundNote_FanSpeed", current_language), PageDocument.Document.TextFormat.Italic, document.FontSize_Notes);
                    para.Value.Add(new PageDocument.Document.NewLine());
                    // With the soundFucker value active, the note is formatted with
                    // soundFucker.RoundedValue. Otherwise the room parameters used for the
                    // pressure values are listed.
                    if (soundFucker.Visible && soundFucker.InputValue > 0) {
                        para.Value.Add(new PageDocument.Document.NewLine());
                        para.Value.Add(string.Format(Common.ResX(ResourceManagers.common_manager, "soundFucker_note", current_language), soundFucker.RoundedValue));
                    } else {
                        susd.Convert(soundParams.RoomVolume, FloatingDot.Units.Volume);
                        para.Value.Add(Common.ResX(ResourceManagers.common_manager, "SoundParameters_Volume", current_language) + ": " + susd.ToString() + " " + susd.Symbol + "; ");

                        // Room height and source distance are multiplied by 1000 before being
                        // converted as MediumSmall lengths, and each item is printed with its
                        // converted symbol.
                        susd.Convert(soundParams.RoomHeight * 1000, FloatingDot.Units.MediumSmall);
                        para.Value.Add(Common.ResX(ResourceManagers.common_manager, "SoundParameters_Height", current_language) + ": " + susd.ToString() + " " + susd.Symbol + "; ");

                        susd.Convert(soundParams.DistanceFrom * 1000, FloatingDot.Units.MediumSmall);
                        para.Value.Add(Common.ResX(ResourceManagers.common_manager, "SoundParameters_DistanceFrom", current_language) + ": " + susd.ToString() + " " + susd.Symbol + "; ");

                        // Reverberation time is printed with the seconds symbol and the direction
                        // factor through Fmt_0d. The list has no closing separator.
                        para.Value.Add(Common.ResX(ResourceManagers.common_manager, "SoundParameters_ReverbTime", current_language) + ": " + Fmt_1d(soundParams.ReverberationTime) + " " + Common.Usymb[(int)Common.ForceUnits.s] + "; ");

                        para.Value.Add(Common.ResX(ResourceManagers.common_manager, "SoundParameters_DirFactor", current_language) + ": " + Fmt_0d(soundParams.DirectionFactor));
                    }
                    para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                    document.Add(para);
                }
            }

            // The electrical section always holds one row: the power supply in readable form. The
            // same text is passed to the technical document below.
            doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.chiller_manager, "Title_ElectricSection", current_language));
            doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
            doc.BorderedRows = true;
            doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
            doc.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
            doc.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
            doc.Columns[0].CellBackgroundColor = TableColumnGray;
            doc.Columns[1].CellBackgroundColor = TableColumnGray;

            sPowerSupply = DBManager.ConvertPowerSupplyToHumanString(performanceResults[0].unitPerformance.powerSupply);
            doc.NewRow(Common.ResX(ResourceManagers.chiller_manager, "PowerSupply", current_language), string.Empty, sPowerSupply);

            if (doc.Rows.Count > 0) {
                document.Add(doc);
            }

            // Dimensions are printed only when height, length and depth of the first unit are all
            // positive. A zero in any of them leaves out the table, the notes and the drawing.
            if (performanceResults[0].units[0].dimensions.height.value > 0 && performanceResults[0].units[0].dimensions.length.value > 0 && performanceResults[0].units[0].dimensions.depth.value > 0) {
                doc = new PageDocument.Document.Table(Common.ResX(ResourceManagers.chiller_manager, "Title_SizeSection", current_language));
                doc.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                doc.BorderedRows = true;
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("caption", 55, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("label", 15, StringAlignment.Near));
                doc.Columns.Add(new PageDocument.Document.TableTextColumn("value", 30, StringAlignment.Far));
                doc.Columns[0].CellBackgroundColor = TableColumnGray;
                doc.Columns[1].CellBackgroundColor = TableColumnGray;

                // Height, length and depth become dimensions A, B and C, each converted as
                // MediumSmall.
                susd.Convert(performanceResults[0].units[0].dimensions.height.value, FloatingDot.Units.MediumSmall);
                doc.NewRow(Common.ResX(ResourceManagers.chiller_manager, "Dimension_A", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].units[0].dimensions.length.value, FloatingDot.Units.MediumSmall);
                doc.NewRow(Common.ResX(ResourceManagers.chiller_manager, "Dimension_B", current_language), susd.Symbol, susd.ToString());
                susd.Convert(performanceResults[0].units[0].dimensions.depth.value, FloatingDot.Units.MediumSmall);
                doc.NewRow(Common.ResX(ResourceManagers.chiller_manager, "Dimension_C", current_language), susd.Symbol, susd.ToString());

                document.Add(doc);

                // Two size notes follow the table: dimensions exclude accessories, and size and
                // weight exclude packaging.
                para = new PageDocument.Document.Paragraph();
                para.Format = PageDocument.Document.TextFormat.Italic;
                para.FontSize = document.FontSize_Notes;
                para.Margin = new System.Windows.Forms.Padding(0, 0, 0, (int)nTableGap);
                para.Value.Add(Common.ResX(ResourceManagers.prw_manager, "alert_size_Wo_Accessories", current_language));
                para.Value.Add(new PageDocument.Document.NewLine());
                para.Value.Add(Common.ResX(ResourceManagers.prw_manager, "SizeAndWeight_NoPackaged", current_language));

                document.Add(para);

                // The drawing image is added only when unitDrawing names one.
                if (!string.IsNullOrEmpty(unitDrawing)) {
                    para = new PageDocument.Document.Paragraph();
                    para.Value.Add(new PageDocument.Document.Image((System.Drawing.Image)zentaVio.Generic.GetImage(ImageSource.Drawing, unitDrawing)));
                    document.Add(para);
                }

            }

            // The technical description is included only when the TechnicalDoc bottom button is
            // on. It starts on a new printed page under its own section heading.
            if (BottomButtonState(BottomButtons.TechnicalDoc)) {
                document.Add(new PageDocument.Document.PageBreak { ShowOnPrintOnly = true });
                document.Add(new PageDocument.Document.Section(Common.ResX(ResourceManagers.common_manager, "Section_TechnicalDescription", current_language)));

                // Configured units build the description from config.engine, the power supply text
                // and the nominal ratings converted into the user's units.
                if (hasConfig) {
                    document.AddRange(
                        zentaVio.Generic.GetTechnicalDocument(
                            current_language,
                            config.engine,
                            sPowerSupply,
                            nominal_data.coolTotal,
                            nominal_data.coolSensible,
                            nominal_data.coolAirTempDB,
                            nominal_data.coolAirTempWB,
                            nominal_data.coolWaterIn,
                            nominal_data.coolWaterOut,
                            nominal_data.heatTotal,
                            nominal_data.heatAirTemp,
                            nominal_data.heatWaterIn,
                            nominal_data.heatWaterOut,
                            nominal_data.heat70Total,
                            mSystem_converter
                        )
                    );
                } else {
                    // In this branch hasConfig is false, so the size always comes from
                    // UnitSizeLabel. The flag argument is true only for plant type "4T" with no
                    // valve accessory kit on the first unit performance.
                    document.AddRange(
                        zentaVio.Generic.GetTechnicalDocument(
                            current_language,
                            unit_code,
                            ((UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).codes,
                            performanceResults[0].unitSetPerformance.unit.item.Trim(),
                            hasConfig ? config.GetKey("size") : UnitSizeLabel.SelectedValue.ToString(),
                            GetShortVersion(),
                            sPowerSupply,
                            ((UnitVersion.VersionInfo)ApplicationLabel.SelectedValue).plantType == "4T" && string.IsNullOrEmpty(unitPerformances[0].accessoryKitValve),
                            nominal_data.coolTotal,
                            nominal_data.coolSensible,
                            nominal_data.coolAirTempDB,
                            nominal_data.coolAirTempWB,
                            nominal_data.coolWaterIn,
                            nominal_data.coolWaterOut,
                            nominal_data.heatTotal,
                            nominal_data.heatAirTemp,
                            nominal_data.heatWaterIn,
                            nominal_data.heatWaterOut,
                            nominal_data.heat70Total,
                            mSystem_converter
                        )
                    );
                }
            }
        }

        #endregion
    }
}

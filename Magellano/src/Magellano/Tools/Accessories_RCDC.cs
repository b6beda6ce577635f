/*
 * Shows a unit's visible accessories as a checklist and writes the chosen quantities back when the
 * dialog is accepted. FillList builds a CheckBox for each accessory whose code is shorter than
 * five characters and a RadioButton for each longer code. All of them sit in the same flow panel,
 * so the radio buttons form one exclusive group. Every click reruns updateAvailability, which
 * enables, disables or clears dependent options and sets each box's Tag to the quantity it stands
 * for. On closing with OK, each control reports its Tag as the quantity when checked and zero
 * otherwise, so FillList must run before the form is shown.
 */
using static Aldenex.RCDCSelector.Calculator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace Magellano.Tools
{
    public partial class Accessories_RCDC : Form
    {
        /// <summary>
        /// Unit given to FillList; updateAvailability reads it and the close handler writes
        /// quantities into it.
        /// </summary>
        sRCDC unitData;
        List<Aldenex.RCDCSelector.Calculator.Accessory> accessories;
        public Accessories_RCDC()
        {
            InitializeComponent();
            // Localized texts replace the fixed captions set in InitializeComponent.
            Text = valnoLio.LocMain.Accessories;
            btn_OK.Text = valnoLio.LocMain.button_OK;
            btn_Cancel.Text = valnoLio.LocMain.button_Cancel;

            FormClosing += Accessories_FormClosing;
        }

        private void Accessories_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                foreach(Control c in flp.Controls)
                {
                    // Only CheckBox and RadioButton controls are added to flp, so any control that
                    // is not a CheckBox is cast to RadioButton. Tag must hold a boxed int. For
                    // example, if MB is checked while a radio named Q2_... is selected, MB's Tag
                    // is 2 and its quantity is 2; unchecked, it is 0.
                    unitData.UpdateAccessoryQuantity(c.Name, (c is CheckBox ? ((CheckBox)c).Checked : ((RadioButton)c).Checked) ? (int)c.Tag : 0);
                }
            }
        }

        public void FillList(ref sRCDC UnitData)
        {
            bool firstRbox = false;
            flp.Controls.Clear();
            unitData = UnitData;
            // Hidden accessories get no control, so the close handler never changes their
            // quantities.
            accessories = UnitData.Accessories.Where(o => !o.hideFromList).ToList();
            foreach (Accessory acc in accessories)
            {
                // Short codes become independent checkboxes; longer codes become radio buttons
                // whose names updateAvailability parses by character position.
                if (acc.code.Length < 5)
                {
                    CheckBox cbox = new CheckBox();
                    cbox.AutoSize = true;
                    cbox.Name = acc.code;
                    // Tag 1 is the default quantity; updateAvailability may overwrite it for some
                    // codes.
                    cbox.Tag = 1;
                    cbox.Checked = acc.quantity > 0;
                    cbox.Click += Rbox_Click;
                  
                   // Any failure of the description lookup, such as a missing code, leaves the raw
                   // code as the label.
                   try { cbox.Text = AccexDescriptions[acc.code]; } catch { cbox.Text = acc.code; }
                    flp.Controls.Add(cbox);
                }
                else
                {
                    RadioButton rbox = new RadioButton();
                    rbox.AutoSize = true;
                    rbox.Name = acc.code;
                    rbox.Tag = 1;
                    rbox.Checked = acc.quantity > 0;
                    rbox.Click += Rbox_Click;
                    try { rbox.Text = AccexDescriptions[acc.code]; } catch { rbox.Text = acc.code; }
                    // Only the first radio button gets 20 pixels of top padding, setting the radio
                    // group apart from the controls above it.
                    if (!firstRbox)
                    {
                        firstRbox = true;
                        rbox.Padding = new Padding(0, 20, 0, 0);
                    }
                    flp.Controls.Add(rbox);

                }
            }

            // Forces one radio selection so updateAvailability has a name to parse. First throws
            // if the list holds no radio button, so the unit needs at least one accessory code of
            // five or more characters.
            if (flp.Controls.OfType<RadioButton>().Where(o => o.Checked).Count() == 0 )
            {
                flp.Controls.OfType<RadioButton>().First().Checked = true;
            }

            updateAvailability();
        }

        /// <summary>
        /// Wired to every checkbox and radio button, so each click re-applies the dependency rules
        /// below.
        /// </summary>
        private void Rbox_Click(object sender, EventArgs e)
        {
           
           updateAvailability();

        }

        private void updateAvailability()
        {
            //SPRAY
            CheckBox cbox = null;
            // The UV lamp checkbox is enabled only when a spray system is on board. Its Tag then
            // becomes the number of spray systems, so that count is saved as its quantity.
            cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == unitData.Results.SpraySystem.UVlampAccessoryCode).FirstOrDefault();
            if (cbox != null)
            {
                if (unitData.Results.SpraySystem.isOnBoard)
                {
                    cbox.Tag = unitData.Results.SpraySystem.numero_spraysystem;
                    cbox.Enabled = true;
                }
                else
                {
                    cbox.Checked = false;
                    cbox.Enabled = false;
                }
            }
            // With DC checked only Q1_R12_S2 can be chosen, and without it only Q1_R12_S1. A
            // selection on the disabled one moves to the other.
            cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "DC").FirstOrDefault();
            if (cbox != null)
            {
                RadioButton rbox1 = flp.Controls.OfType<RadioButton>().Where(o => o.Name == "Q1_R12_S1").FirstOrDefault();
                RadioButton rbox2 = flp.Controls.OfType<RadioButton>().Where(o => o.Name == "Q1_R12_S2").FirstOrDefault();
                if (rbox1 != null && rbox2 != null)
                {
                    rbox1.Enabled = !cbox.Checked;
                    rbox2.Enabled = cbox.Checked;
                    if (!rbox1.Enabled && rbox1.Checked)
                    {
                        rbox2.Checked = true;
                    }
                    if (!rbox2.Enabled && rbox2.Checked)
                    {
                        rbox1.Checked = true;
                    }
                }
            }

            RadioButton rbox = flp.Controls.OfType<RadioButton>().Where(o => o.Checked).FirstOrDefault();
            if (rbox == null)
                return;
            // These are single digits at fixed positions in the selected radio's name. For
            // Q1_R12_S2, index 1 gives CircN 1, index 4 gives CompN 1 and index 8 gives unitN 2. A
            // name shorter than nine characters, or one with a non-digit at those positions, makes
            // Substring or int.Parse throw.
            int CircN = int.Parse(rbox.Name.Substring(1, 1));
            int CompN = int.Parse(rbox.Name.Substring(4, 1));
            int unitN = int.Parse(rbox.Name.Substring(8, 1));
            cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "MB").FirstOrDefault();
            if (cbox != null)
            {
                // MB needs both CircN and CompN to be nonzero. Its Tag takes CircN, so its saved
                // quantity equals that digit.
                cbox.Enabled = CircN != 0 && CompN != 0;
                cbox.Tag = CircN;
                if (!cbox.Enabled && cbox.Checked)
                {
                    cbox.Checked = false;
                }
            }
            // Selections outside the D1 and D2 prefixes with a nonzero CircN keep RR and WH
            // available. The else branch instead enables SG and disables and clears RR and WH.
            if (!rbox.Name.StartsWith("D1") && !rbox.Name.StartsWith("D2") && CircN != 0)
            {
                cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "SG").FirstOrDefault();
                if (cbox != null)
                {
                    // In this branch the name never starts with D2, so SG always ends up disabled
                    // and unchecked.
                    cbox.Enabled = rbox.Name.StartsWith("D2");
                    if(!cbox.Enabled && cbox.Checked)
                        cbox.Checked = false;
                }
                cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "RR").FirstOrDefault();
                if (cbox != null)
                {
                    cbox.Enabled = true;
                }
                // cbox still refers to RR here. With CompN 0 and inverter fans, RR is disabled but
                // keeps its checked state.
                if (CircN != 0 && CompN == 0 && cbox != null && unitData.Fans.isInverter)
                {
                    cbox.Enabled = false;
                }
                cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "WH").FirstOrDefault();
                if (cbox != null)
                {
                    cbox.Enabled = true;
                }
            }
            else
            {
                cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "SG").FirstOrDefault();
                if (cbox != null)
                {
                    cbox.Enabled = true;
                }

                cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "RR").FirstOrDefault();
                if (cbox != null)
                {
                    cbox.Enabled = false;
                    cbox.Checked = false;
                }
                cbox = flp.Controls.OfType<CheckBox>().Where(o => o.Name == "WH").FirstOrDefault();
                if (cbox != null)
                {
                    cbox.Enabled = false;
                    cbox.Checked = false;
                }
            }
        }
        
    }
}

/*
 * Shows a unit's accessories as check boxes grouped under family headers, each with a small
 * factory-installation box, and keeps UnitAccessories in step with the user's clicks. The caller
 * sets engine and UnitAccessories, then calls FillList, which snapshots the list and builds the
 * controls. A click clears the accessory's radio group, updates its model and factory box, then
 * walks its Pairs: a "+" target follows the box, a "*" target is unlocked or locked, and a checked
 * "-" target vetoes the click. ExecuteRules gates each pair against engine keys and size. Controls
 * are found by name: Name for the main box, "fb_" plus Name for the factory box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Aldenex.Configurator;
using static Aldenex.Configurator.ConfigHelpers;
using valnoLio;

namespace Magellano.Tools
{
  public partial class Accessories : Form
  {
    /// <summary>
    /// Snapshot taken only in FillList before any control is built; Cancel copies it back into
    /// UnitAccessories.
    /// </summary>
    private List<Accessory> backupAccessories { get; set; }

    /// <summary>
    /// FillList does nothing while this is null; ExecuteRules reads keys and size comparisons from
    /// it.
    /// </summary>
    public ConfigEngine engine { get; set; }

    /// <summary>
    /// Edited in place by every handler. After Cancel it is replaced by a copy of the snapshot, so
    /// callers must read it again rather than keep the old reference.
    /// </summary>
    public List<Accessory> UnitAccessories { get; set; }

    /// <summary>
    /// Localized texts override the designer texts. Only Cancel needs a handler, because OK closes
    /// the dialog through its DialogResult alone.
    /// </summary>
    public Accessories()
    {
      InitializeComponent();

      this.Text = LocMain.Accessories;
      this.btn_OK.Text = LocMain.button_OK;
      this.btn_Cancel.Text = LocMain.button_Cancel;

      this.btn_Cancel.Click += new EventHandler(this.Btn_Cancel_Click);
    }

    /// <summary>
    /// A fresh deep copy keeps the snapshot itself unchanged, so it is not shared with the list
    /// handed back to the caller.
    /// </summary>
    private void Btn_Cancel_Click(object sender, EventArgs e)
    {
      this.UnitAccessories = this.backupAccessories.DeepCopy();
    }

    /// <summary>
    /// Each call adds controls to panel1 without removing earlier ones.
    /// </summary>
    public void FillList()
    {
      // A header is added whenever the family differs from the last visible accessory's.
      // Accessories of one family therefore share a header only when they are adjacent: families
      // A, B, A give three headers.
      string currentFamily = string.Empty;
      if (engine == null)
      {
        return;
      }

      if (UnitAccessories == null || UnitAccessories.Count == 0)
      {
        return;
      }

      backupAccessories = UnitAccessories.DeepCopy<List<Accessory>>();

      foreach (Accessory accessory in UnitAccessories)
      {
        // Hidden accessories get no controls, so a Find on their name returns an empty array.
        if (!accessory.Hide)
        {
          if (currentFamily != accessory.Family)
          {
            Label fl = new Label();
            fl.AutoSize = true;
            fl.Dock = DockStyle.Top;
            fl.Padding = new Padding(0, 14, 0, 7);
            fl.Font = new Font(fl.Font, fl.Font.Style | FontStyle.Bold);
            fl.ForeColor = Color.CornflowerBlue;
            fl.Text = accessory.FamilyDescription;
            currentFamily = accessory.Family;
            panel1.Controls.Add(fl);
            // With Dock Top, bringing each new control to the front stacks it below the ones
            // already added. Screen order therefore matches list order.
            fl.BringToFront();
          }

          CheckBox chk = new CheckBox();
          chk.AutoSize = true;
          chk.Anchor |= AnchorStyles.Right;
          // This name is the key that every handler and Find call uses to tie a control back to
          // its Accessory.
          chk.Name = accessory.Name;
          chk.Click += new EventHandler(this.ControlBox_Click);
          chk.Resize += new EventHandler(ControlBox_Resize);
          chk.Checked = accessory.Required || accessory.Selected;
          chk.Enabled = accessory.Settable;
          chk.Tag = accessory.RadioTag;
          chk.Text = accessory.Id;
          // SplitWords wraps long descriptions so the balloon tooltip stays narrow.
          toolTip1.SetToolTip(chk, this.SplitWords(accessory.Description));
          accessory.Selected = chk.Checked;

          CheckBox factoryBox = new CheckBox();
          factoryBox.AutoSize = true;
          // The three-character prefix is stripped again in FactoryBox_Click to recover the
          // accessory name.
          factoryBox.Name = "fb_" + accessory.Name;
          factoryBox.Click += new EventHandler(this.FactoryBox_Click);
          factoryBox.Font = new Font(factoryBox.Font.FontFamily, 7f);
          factoryBox.Text = Configurator.FactoryInstalled;
          // At fill time visibility ignores whether the main box is checked. Clicks later tie it
          // to the checked state.
          factoryBox.Visible = accessory.RateFactoryInstalled != 0 && !accessory.FactoryInstallatedOnly;

          // In this two-column row the accessory box takes the remaining width and the factory box
          // sizes to its text at the right.
          TableLayoutPanel tblLayout = new TableLayoutPanel();
          tblLayout.AutoSize = true;
          tblLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
          tblLayout.Dock = DockStyle.Top;
          tblLayout.Controls.Add(chk, 0, 0);
          tblLayout.Controls.Add(factoryBox, 1, 0);
          tblLayout.ColumnStyles.Add(new ColumnStyle() { SizeType = SizeType.Percent, Width = 100 });
          tblLayout.ColumnStyles.Add(new ColumnStyle() { SizeType = SizeType.AutoSize });
          panel1.Controls.Add(tblLayout);
          tblLayout.BringToFront();
        }
      }

      // This second pass runs after all boxes exist. An enabled, unselected accessory named by
      // some pair whose Item1 is exactly "*" plus its name stays enabled only if one of those
      // referencing accessories is selected. For example, if B has pair "*A" and B is unselected,
      // A's box is disabled.
      foreach (Accessory rev in UnitAccessories)
      {
        Control[] crt = panel1.Controls.Find(rev.Name, true);
        if (crt.Count() > 0 && crt[0].Enabled && !rev.Selected && UnitAccessories.FindAll((Accessory o) => o.Pairs.Exists((Tuple<string, string, bool> m) => m.Item1 == "*" + rev.Name)).Count() > 0)
        {
          crt[0].Enabled = UnitAccessories.FindAll((Accessory o) => o.Pairs.Exists((Tuple<string, string, bool> m) => m.Item1 == "*" + rev.Name) && o.Selected).Count() != 0;
        }
      }
    }

    /// <summary>
    /// By the time Click fires, the check box has already toggled, so Checked holds the new state.
    /// Order matters: the radio group is cleared before Selected is written, so the clicked
    /// accessory is not itself deselected.
    /// </summary>
    private void ControlBox_Click(object sender, EventArgs e)
    {
      int index = UnitAccessories.FindIndex((Accessory o) => o.Name == ((Control) sender).Name);
      if (index == -1)
      {
        return;
      }

      // Runs whether the box was just checked or unchecked.
      this.ResolveRadioTag(index);

      // set selected option to true if chk is checked
      UnitAccessories[index].Selected = ((CheckBox)sender).Checked;

      // The factory box shows only while the accessory is checked and has a nonzero factory rate.
      // A hidden box is also unchecked with its request cleared. A factory-only accessory gets its
      // box checked and locked.
      panel1.Controls.Find("fb_" + ((Control)sender).Name, true)[0].Visible = ((CheckBox)sender).Checked && UnitAccessories[index].RateFactoryInstalled != 0;
      if (!panel1.Controls.Find("fb_" + ((Control)sender).Name, true)[0].Visible)
      {
        ((CheckBox)panel1.Controls.Find("fb_" + ((Control)sender).Name, true)[0]).Checked = false;
        UnitAccessories[index].RequestFactoryInstallation = false;
      }
      else if (UnitAccessories[index].FactoryInstallatedOnly)
      {
        ((CheckBox)panel1.Controls.Find("fb_" + ((Control)sender).Name, true)[0]).Checked = true;
        panel1.Controls.Find("fb_" + ((Control)sender).Name, true)[0].Enabled = false;
      }

      // Always execute that
      this.ResolveDependencies(sender);
    }

    /// <summary>
    /// Replaces the Id text set in FillList with the title and description, cut to fit the current
    /// width.
    /// </summary>
    private void ControlBox_Resize(object sender, EventArgs e)
    {
      Accessory accessory = UnitAccessories.Find((Accessory o) => o.Name == ((Control)sender).Name && !o.Name.StartsWith("fb_"));
      if (accessory != null)
      {
        this.Trim((Control) sender, Accessory.GetTitle(accessory, null) + " - " + accessory.Description);
      }
    }

    /// <summary>
    /// Substring(3) drops the "fb_" prefix. Only the factory request flag changes; Selected is left
    /// alone.
    /// </summary>
    private void FactoryBox_Click(object sender, EventArgs e)
    {
      Accessory accessory = UnitAccessories.Find((Accessory o) => o.Name == ((Control)sender).Name.Substring(3));
      accessory.RequestFactoryInstallation = ((CheckBox)sender).Checked;
    }

    /// <summary>
    /// Accessories that share a non-empty RadioTag form an exclusive group. Every other member is
    /// deselected, has its factory request cleared and its boxes reset. Setting Checked from code
    /// does not raise Click, so those members' own Pairs are not walked.
    /// </summary>
    private void ResolveRadioTag(int index)
    {
      // resolve Radiotags

      if (string.IsNullOrEmpty(UnitAccessories[index].RadioTag))
      {
        return;
      }

      string indexTag = UnitAccessories[index].RadioTag;
      string indexName = UnitAccessories[index].Name;
      List<Accessory> filteredAccessories = UnitAccessories.Where(o => o.RadioTag == indexTag && o.Name != indexName).ToList();
      foreach (Accessory currentAccessory in filteredAccessories)
      {
        currentAccessory.Selected = false;
        currentAccessory.RequestFactoryInstallation = false;
        ((CheckBox)this.panel1.Controls.Find(currentAccessory.Name, true)[0]).Checked = false;
        ((CheckBox)this.panel1.Controls.Find("fb_" + currentAccessory.Name, true)[0]).Visible = false;
        ((CheckBox)this.panel1.Controls.Find("fb_" + currentAccessory.Name, true)[0]).Checked = false;
      }
    }

    /// <summary>
    /// dynamic lets the code read and write Checked on the sender without a cast. Pairs whose Item3
    /// is true are skipped here.
    /// </summary>
    private void ResolveDependencies(dynamic sender)
    {
      int accessoryIndex = UnitAccessories.FindIndex((Accessory o) => o.Name == ((Control)sender).Name);
      if (accessoryIndex == -1)
      {
        return;
      }

      var pairs = UnitAccessories[accessoryIndex].Pairs.Where(o => !o.Item3);

      foreach (Tuple<string, string, bool> pair in pairs)
      {
        // A pair with no target runs its rule only for the quantity syncing side effects in
        // ExecuteRules.
        if (string.IsNullOrEmpty(pair.Item1))
        {
          this.ExecuteRules(accessoryIndex, pair);
          continue;
        }

        // Only the first space-separated token picks the target: its first character is the action
        // and the rest is the name. A hidden or unknown target skips the pair.
        string[] accessoryNames = pair.Item1.Split(' ');
        int targetAccessoryIndex = this.UnitAccessories.FindIndex((Accessory o) => o.Name == accessoryNames[0].Substring(1) && !o.Hide);

        if (targetAccessoryIndex == -1)
        {
          continue;
        }

        if (accessoryNames[0].StartsWith("+"))
        {
          if (!this.ExecuteRules(accessoryIndex, pair))
          {
            continue;
          }

          this.ResolveRadioTag(targetAccessoryIndex);

          ((CheckBox)this.panel1.Controls.Find(this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked = sender.Checked;
          // The target's model Selected is written here: the first token starts with "+", so
          // ResolveSubDependencies handles it along with any further "+" tokens.
          this.ResolveSubDependencies(pair, sender.Checked);

          this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Visible =
            sender.Checked && this.UnitAccessories[targetAccessoryIndex].RateFactoryInstalled != 0 &&
            !this.UnitAccessories[targetAccessoryIndex].FactoryInstallatedOnly;

          if (!this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Visible)
          {
            ((CheckBox)this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked = false;
            this.UnitAccessories[targetAccessoryIndex].RequestFactoryInstallation = false;
          }
          else if (this.UnitAccessories[targetAccessoryIndex].FactoryInstallatedOnly)
          {
            ((CheckBox)this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked = true;
            this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Enabled = false;
          }
        }
        else if (accessoryNames[0].StartsWith("*") && this.UnitAccessories[targetAccessoryIndex].Settable && !this.UnitAccessories[targetAccessoryIndex].Required)
        {
          if (!this.ExecuteRules(accessoryIndex, pair))
          {
            continue;
          }

          // Checking the source only unlocks the target box. It leaves the target unchecked for
          // the user to choose.
          if (sender.Checked)
          {
            this.panel1.Controls.Find(this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Enabled = true;
            this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Visible = this.UnitAccessories[targetAccessoryIndex].RateFactoryInstalled != 0 && !this.UnitAccessories[targetAccessoryIndex].FactoryInstallatedOnly;

            if (!this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Visible)
            {
              ((CheckBox)this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked = false;
            }
            else if (this.UnitAccessories[targetAccessoryIndex].FactoryInstallatedOnly)
            {
              ((CheckBox)this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked = true;
              this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Enabled = false;
            }
          }
          else
          {
            // The target is left alone when it is itself selected and its own Pairs hold a tuple
            // equal to this one. Tuple equality compares values, not references.
            if (this.UnitAccessories.FindAll((Accessory o) => o.Name == accessoryNames[0].Substring(1) && o.Selected && o.Pairs.Contains(pair)).Count() != 0)
            {
              continue;
            }
            ((CheckBox)this.panel1.Controls.Find(this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked = false;
            this.panel1.Controls.Find(this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Enabled = false;
            this.UnitAccessories[targetAccessoryIndex].Selected = false;
            this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0].Visible = false;
            ((CheckBox)this.panel1.Controls.Find("fb_" + this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked = false;
            this.UnitAccessories[targetAccessoryIndex].RequestFactoryInstallation = false;
          }
        }
        else if (accessoryNames[0].StartsWith("-") && this.ExecuteRules(accessoryIndex, pair))
        {
          // This is a conflict. The click is undone and the method returns, so later pairs are not
          // processed. With pairs "+B" then "-C" and C checked, B is first checked and then
          // cleared again by ResetChecks.
          if (((CheckBox)this.panel1.Controls.Find(this.UnitAccessories[targetAccessoryIndex].Name, true)[0]).Checked)
          {
            MessageBox.Show(string.Format(Configurator.Error_With, UnitAccessories[accessoryIndex].Id, UnitAccessories[targetAccessoryIndex].Id));
            sender.Checked = false;
            this.UnitAccessories[accessoryIndex].Selected = false;
            this.ResetChecks(sender);
            return;
          }
        }
      }
    }

    /// <summary>
    /// Each "+" token's accessory gets Selected and its box set to parentChecked. Rules in Item2
    /// are not evaluated here.
    /// </summary>
    private void ResolveSubDependencies(Tuple<string, string, bool> pair, bool parentChecked)
    {
      if (pair is null || string.IsNullOrEmpty(pair.Item1))
        return;

      string[] subPairs = pair.Item1.Split(' ');

      for (int i = 0; i < subPairs.Length; i++)
      {
        string subPair = subPairs[i];

        if (!subPair.StartsWith("+"))
        {
          continue;
        }

        // When unchecking, a token stays selected if any selected accessory has a non-Item3 pair
        // whose Item1 is exactly this token. Once parentChecked turns true it stays true for the
        // tokens that follow.
        if (!parentChecked)
        {
          parentChecked = UnitAccessories.FindAll((Accessory o) => o.Pairs.Where(k => k.Item1 == subPair && !k.Item3).Count() != 0 && o.Selected).Count > 0;
        }

        bool wasSelected = this.UnitAccessories.Find((Accessory o) => o.Name == subPair.Substring(1)).Selected;
        this.UnitAccessories.Find((Accessory o) => o.Name == subPair.Substring(1)).Selected = parentChecked;
        Control[] subControls = this.panel1.Controls.Find(subPair.Substring(1), true);
        // Hidden accessories have no box, so only the model is updated.
        if (subControls.Length > 0)
        {
          ((CheckBox)subControls[0]).Checked = parentChecked;
        }

        // Recursion happens only when the selection actually changed, which stops cycles. If A has
        // pair "+B" and B has "+A", the second visit to A finds no change and stops.
        if (wasSelected != parentChecked && this.UnitAccessories.Find((Accessory o) => o.Name == subPair.Substring(1)).Pairs.Where(p => !p.Item3).Count() > 0)
        {
          foreach (Tuple<string, string, bool> currentPair in this.UnitAccessories.Find((Accessory o) => o.Name == subPair.Substring(1)).Pairs.Where(p => !p.Item3))
          {
            this.ResolveSubDependencies(currentPair, parentChecked);
          }
        }
      }
    }

    /// <summary>
    /// Clears every "+" target of the sender after a vetoed click. Everything after the first
    /// character of Item1 is compared as a whole, so only single-name entries match.
    /// </summary>
    private void ResetChecks(object sender)
    {
      int senderIndex = this.UnitAccessories.FindIndex((Accessory o) => o.Name == ((Control)sender).Name);
      if (senderIndex == -1)
      {
        return;
      }

      foreach (Tuple<string, string, bool> pair in this.UnitAccessories[senderIndex].Pairs)
      {
        if (string.IsNullOrEmpty(pair.Item1))
        {
          continue;
        }

        int subIndex = this.UnitAccessories.FindIndex((Accessory o) => o.Name == pair.Item1.Substring(1));

        if (pair.Item1.StartsWith("+") && subIndex != -1)
        {
          ((CheckBox)this.panel1.Controls.Find(this.UnitAccessories[subIndex].Name, true)[0]).Checked = false;
          this.UnitAccessories.Find(o => o.Name == this.UnitAccessories[subIndex].Name).Selected = false;
          this.UnitAccessories.Find(o => o.Name == this.UnitAccessories[subIndex].Name).RequestFactoryInstallation = false;
        }
      }
    }

    private string SplitWords(string text)
    {
      // Puts a line break in place of the space after each run of thirteen words. A 30-word text
      // breaks after words 13 and 26; the last four words stay on the final line.
      return Regex.Replace(text, "([^ ]+(?: [^ ]+){12}) ", "$1" + Environment.NewLine);
    }

    /// <summary>
    /// Returns true when the pair has no condition. Otherwise rules are combined strictly left to
    /// right, with no precedence. With a and b true and c false, "a || b &amp;&amp; c" gives
    /// (true||true)&amp;&amp;false, which is false.
    /// </summary>
    private bool ExecuteRules(int accessoryIndex, Tuple<string, string, bool> pair)
    {
      bool isValid = false;
      if (pair is null || string.IsNullOrEmpty(pair.Item2))
      {
        return true;
      }

      string[] ruleArray = pair.Item2.Split(new string[] { "&&", "||" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
      bool[] ruleResults = new bool[ruleArray.Length];
      string[] operators = new string[ruleArray.Length - 1];
      int operatorIndex = 0;

      // Operators are counted only when they stand as their own space-separated words.
      // "x==1&&y==2" yields two rules but no operator, and a null slot falls to the || branch.
      foreach (string word in pair.Item2.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray<string>())
      {
        if (word == "&&" || word == "||")
        {
          operators[operatorIndex++] = word;
        }
      }

      for (int i = 0; i < ruleArray.Length; i++)
      {
        var rule = ruleArray[i];
        string[] operands = rule.Split(new string[] { "==", "!=", ">=", "<=", "<", ">" }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        if (rule.Contains("=="))
        {
          string engineKey = engine.GetKey(operands[0]);
          if (operands[1].Contains("_"))
          {
            if (operands[1].Length != engineKey.Length)
            {
              throw new Exception("Wrong token length: " + rule);
            }
            // Each underscore is a wildcard that takes the key's character at the same position.
            // With key ABCD, the pattern A_C_ becomes ABCD and matches; a length mismatch throws.
            operands[1] = new string(operands[1].Select((c, n) => c == '_' ? engineKey[n] : c).ToArray());
          }

          ruleResults[i] = operands[1] == engineKey;
        }
        else if (rule.Contains("!="))
        {
          var engineKey = engine.GetKey(operands[0]);
          if (operands[1].Contains("_"))
          {
            if (operands[1].Length != engineKey.Length)
            {
              throw new Exception("Wrong token length: " + rule);
            }
            operands[1] = new string(operands[1].Select((c, n) => c == '_' ? engineKey[n] : c).ToArray());
          }

          ruleResults[i] = operands[1] != engineKey;
        }
        else if (rule.Contains(">"))
        {
          if (operands.Length != 2 || operands[0] != "size")
          {
            throw new Exception("Comparision operators like >=, <=, > or < are allowed with size only");
          }

          if (rule.Contains(">="))
          {
            ruleResults[i] = this.engine.IsSizeEqualToOrGreaterThan(operands[1]);
          }
          else
          {
            ruleResults[i] = this.engine.IsSizeGreaterThan(operands[1]);
          }
        }
        else if (rule.Contains("<"))
        {
          if (operands.Length != 2 || operands[0] != "size")
          {
            throw new Exception("Comparision operators like >=, <=, > or < are allowed with size only");
          }

          if (rule.Contains("<="))
          {
            ruleResults[i] = this.engine.IsSizeEqualToOrLessThan(operands[1]);
          }
          else
          {
            ruleResults[i] = this.engine.IsSizeLessThan(operands[1]);
          }
        }
        else if (rule.StartsWith("SyncQtyTo"))
        {
          // The total is declared once per rule, so it carries over from one listed Id to the
          // next. Each found Id receives the sum of Quantity over selected accessories that have a
          // SyncQtyTo pair mentioning it.
          int itemsNr = 0;

          foreach (string accName in rule.Substring(rule.IndexOf(":") + 1).Split('|'))
          {
            int accIndex = this.UnitAccessories.FindIndex(o => o.Id == accName);
            if (accIndex != -1)
            {
              foreach (Accessory acc in this.UnitAccessories.FindAll(o => o.Selected && o.Pairs.FindAll(k => k.Item2.StartsWith("SyncQtyTo") && k.Item2.Contains(accName)).Count() > 0))
              {
                itemsNr += acc.Quantity;
              }

              this.UnitAccessories[accIndex].Quantity = itemsNr;
              ruleResults[i] = true;
            }
          }
        }
        else if (rule.StartsWith("SyncQtyBy"))
        {
          int itemsNr = 0;

          foreach (string accName in rule.Substring(rule.IndexOf(":") + 1).Split('|'))
          {
            int accIndex = this.UnitAccessories.FindIndex(o => o.Id == accName);
            if (accIndex != -1)
            {
              // The listed accessory's Quantity becomes the summed Quantity of selected
              // accessories with that Id. The result is true only if some listed Id exists.
              foreach (Accessory acc in this.UnitAccessories.FindAll(o => o.Selected && o.Id == accName))
              {
                itemsNr += acc.Quantity;
              }

              this.UnitAccessories[accIndex].Quantity = itemsNr;
              ruleResults[i] = true;
            }
          }
        }
      }

      // A rule that matches no branch keeps the default false.
      if (ruleArray.Length == 1)
      {
        isValid = ruleResults[0];
      }
      else
      {
        var result = ruleResults[0];

        for (int i = 1; i < ruleArray.Length; i++)
        {
          if (operators[i - 1] == "&&")
          {
            result &= ruleResults[i];
          }
          else
          {
            result |= ruleResults[i];
          }
        }

        isValid = result;
      }

      return isValid;
    }

    /// <summary>
    /// Measures the text and drops one character at a time until it fits the width minus a fixed
    /// 52-pixel allowance. On a 200-pixel control the text must measure at most 148. Empty text or
    /// zero width leaves Text unchanged.
    /// </summary>
    private void Trim(Control control, string description)
    {
      string text = description;
      if (text.Length == 0 || control.Width == 0)
        return;
      int length = text.Length;
      while (TextRenderer.MeasureText(text, control.Font).Width > control.Width - 52)
      {
        text = description.Substring(0, --length);
        if (length == 0)
          break;
      }
      // The ellipsis is added after measuring, so it is not counted in the fit.
      control.Text = text + (text != description ? "..." : "");
    }
  }
}

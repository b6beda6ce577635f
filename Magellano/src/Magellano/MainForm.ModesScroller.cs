using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using MetroFramework.Forms;
using Patagames.Pdf.Net;
using Magellano.Tools;

namespace Magellano
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// when updating from valnoLio, updates the Commands alreadyreceived files
        /// </summary>
        public static string batchUpdates = string.Empty;

        /// <summary>
        /// to be activated always when an update can be performed when closing this form
        /// </summary>
        public static bool ApplicationUpdatePendingOnClose = false;

        /// <summary>
        /// datasheets corrupted in the specified path
        /// </summary>
        public static List<string> corruptedPDFs = new List<string>();

        /// <summary>
        /// if true, demo banner is displayed and features are limited
        /// </summary>
        public static bool demoMode = false;

        /// <summary>
        /// beta mode
        /// if opened as beta, no update is checked and version (as string) is BETA
        /// </summary>
        public static bool betaMode = false;

        /// <summary>
        /// beta version (ascending, if greater we need to update)
        /// </summary>
        public static int betaNumber = 0;

        /// <summary>
        /// Message filter that forwards mouse-wheel scrolling to the panel that should scroll.
        /// </summary>
        private class MouseWheelScroller : IMessageFilter
        {
            private Form form;

            public MouseWheelScroller(Form control)
            {
                this.form = control;
            }

            public bool PreFilterMessage(ref Message m)
            {
                Control inner = null;
                bool innerIsCombo = false;

                if (this.form == null)
                    return false;
                // Only filter while this window is in the foreground, so wheel input meant for
                // other windows is left alone.
                if (this.form.Handle != MainForm.GetForegroundWindow())
                    return false;

                // With no override set, the wheel goes to the active control, or to the data
                // container when the active control is a BackPanel.
                if (MainForm.disableMouseWheelScroller == null)
                {
                    inner = this.form.ActiveControl;
                    if (inner == null)
                        return false;

                    var bp = inner as BackPanel;
                    if (bp != null)
                    {
                        innerIsCombo = GetControlsOfType<ComboBox>(bp.data_container).ToArray().Count() > 0;
                        inner = bp.data_container;
                    }
                }
                else
                {
                    // The override target must still have a parent, because that parent is what
                    // receives the wheel. A detached control means no redirect.
                    if (MainForm.disableMouseWheelScroller.Item2 == null || MainForm.disableMouseWheelScroller.Item2.Parent == null)
                        return false;

                    if (this.form.ActiveControl == null || !this.form.ActiveControl.Contains(MainForm.disableMouseWheelScroller.Item2))
                        return false;

                    // A true flag means wheel forwarding is switched off for this target.
                    if (MainForm.disableMouseWheelScroller.Item1)
                        return false;

                    inner = MainForm.disableMouseWheelScroller.Item2.Parent;
                }

                // 0x20a is WM_MOUSEWHEEL. Every other message passes through untouched.
                if (m.Msg == 0x20a)
                {
                    MainForm.SendMessage(inner.Handle, m.Msg, m.WParam, m.LParam);
                    // Returning true swallows the wheel message, so it does not also change a
                    // combo box selection. Without combo boxes the original message still goes on
                    // to the focused control.
                    if (innerIsCombo)
                        return true;
                    else
                        return false;
                }
                return false;
            }

            /// <summary>
            /// Yields the root itself when it matches, then every matching descendant, depth first.
            /// </summary>
            public static IEnumerable<T> GetControlsOfType<T>(Control root) where T : Control
            {
                var t = root as T;
                if (t != null)
                    yield return t;

                var container = root as Control;
                if (container != null)
                    foreach (Control c in container.Controls)
                        foreach (var i in GetControlsOfType<T>(c))
                            yield return i;
            }
        }
    }
}

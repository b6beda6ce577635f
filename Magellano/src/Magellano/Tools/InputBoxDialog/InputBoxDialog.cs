using System;
using System.Windows.Forms;
using MetroFramework.Forms;

namespace Magellano.Tools.InputBoxDialog
{
    #region Public custom types
    /// <summary>
    /// Event handler type for validating the text of an input box.
    /// </summary>
    public delegate void InputBoxValidatingHandler(object sender, InputBoxValidatingArgs e);

    /// <summary>
    /// Arguments passed while the text of an input box is validated.
    /// </summary>
    public class InputBoxValidatingArgs : EventArgs
    {
        public string Text;
        public string Message;
        /// <summary>
        /// Set by a validating handler to reject the text; Message then holds the reason to show.
        /// </summary>
        public bool Cancel;
    }
    #endregion // Public custom types

    #region Public type InputBoxResult to hold input box results

    /// <summary>
    /// Holds the final result of an input box.
    /// </summary>
    public class InputBoxResult
    {
        /// <summary>
        /// True only when the box was confirmed; Text is meaningful only then.
        /// </summary>
        public bool OK;
        public string Text;
    }
    #endregion // Public type InputBoxResult

}

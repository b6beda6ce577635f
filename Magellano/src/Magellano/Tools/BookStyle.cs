/*
 * Defines a two-value style choice, Book or CopyBook, with no behavior of its own.
 */
using System.Windows.Forms;
using Utilities;
using Magellano;

namespace Magellano.Tools {
    public enum BookStyle { Book, CopyBook }
}

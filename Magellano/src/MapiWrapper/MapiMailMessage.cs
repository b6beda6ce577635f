using System;
using System.Runtime.InteropServices;

namespace MapiWrapper
{
    /// <summary>
    /// A mail message for the system's mail client (Simple MAPI): the recipient kinds and the MAPI
    /// recipient record the recipients are handed over as.
    /// </summary>
    public class MapiMailMessage
    {
        /// <summary>
        /// The MAPI recipient classes (MAPI_TO, MAPI_CC, MAPI_BCC).
        /// </summary>
        public enum RecipientType : int { To = 1, CC = 2, BCC = 3 }

        internal class MAPIHelperInterop
        {
            /// <summary>
            /// MAPI's MapiRecipDesc.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public class MapiRecipDesc
            {
                public int Reserved;
                public int RecipientClass;
                public string Name;
                public string Address;
                public int eIDSize;
                public IntPtr EntryID;
            }
        }
    }
}

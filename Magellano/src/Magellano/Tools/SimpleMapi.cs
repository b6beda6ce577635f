using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using MapiWrapper;

namespace Magellano.Tools
{
    /// <summary>
    /// Opens a new mail in the user's mail client (Simple MAPI's MAPISendMail) with recipients and
    /// attachments; Error() tells why the last Send failed.
    /// </summary>
    public class SimpleMapi
    {
        /// <summary>
        /// MAPI_LOGON_UI lets the client prompt for logon. MAPI_DIALOG opens the compose window
        /// instead of sending directly.
        /// </summary>
        const int MAPI_LOGON_UI = 0x1, MAPI_DIALOG = 0x8;

        readonly RecipientCollection recipients = new RecipientCollection();
        readonly List<string> attachments = new List<string>();
        int lastError;

        /// <summary>
        /// The position of each text is the return code it describes, so the order must stay as it
        /// is.
        /// </summary>
        static readonly string[] errors = { "OK", "User abort", "General MAPI failure", "MAPI login failure", "Disk full", "Insufficient memory",
            "Access denied", "-unknown-", "Too many sessions", "Too many files were specified", "Too many recipients were specified",
            "A specified attachment was not found", "Attachment open failure", "Attachment write failure", "Unknown recipient", "Bad recipient type",
            "No messages", "Invalid message", "Text too large", "Invalid session", "Type not supported", "A recipient was specified ambiguously",
            "Message in use", "Network failure", "Invalid edit fields", "Invalid recipients", "Not supported" };

        public void AddRecipient(string address) => recipients.Add(address);

        public void Attach(string path) => attachments.Add(path);

        /// <summary>
        /// Hands the mail to the mail client; with showDialog the user sees it before it goes.
        /// </summary>
        public bool Send(string subject, string body, bool showDialog)
        {
            var message = new MapiMessage { subject = subject, noteText = body };
            // Slot width for each attachment in the unmanaged array, which MAPI reads as
            // contiguous structures.
            int fileSize = Marshal.SizeOf(typeof(MapiFileDesc));
            var recips = recipients.GetInteropRepresentation();
            message.recipCount = recipients.Count;
            message.recips = recips.Handle;
            // Position -1 asks the client not to place the attachment inside the body text.
            var files = attachments.ConvertAll(a => new MapiFileDesc { position = -1, path = a, name = Path.GetFileName(a) });
            message.fileCount = files.Count;
            message.files = Allocate(files, fileSize);
            try
            {
                // No session handle and no parent window are passed, so MAPI logs on for this
                // call. The code is kept for Error().
                lastError = Mapi32.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, showDialog ? MAPI_LOGON_UI | MAPI_DIALOG : MAPI_LOGON_UI, 0);
            }
            finally
            {
                recips.Dispose();
                // Each structure is destroyed before the block is freed, which releases its
                // marshaled ANSI strings.
                Free(message.files, files.Count, fileSize, typeof(MapiFileDesc));
            }
            return lastError == 0;
        }

        /// <summary>
        /// For example, 1 gives "User abort [1]", and a code outside the table gives "MAPI error
        /// [n]".
        /// </summary>
        public string Error() => (lastError >= 0 && lastError < errors.Length ? errors[lastError] : "MAPI error") + " [" + lastError + "]";

        static IntPtr Allocate<T>(List<T> items, int size)
        {
            // With no attachments nothing is allocated, and Free then does nothing.
            if (items.Count == 0) return IntPtr.Zero;
            IntPtr block = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
                Marshal.StructureToPtr(items[i], block + i * size, false);
            return block;
        }

        static void Free(IntPtr block, int count, int size, Type type)
        {
            if (block == IntPtr.Zero) return;
            for (int i = 0; i < count; i++)
                Marshal.DestroyStructure(block + i * size, type);
            Marshal.FreeHGlobal(block);
        }

        /// <summary>
        /// Field order and types mirror the native MapiMessage. Reordering them breaks the call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class MapiMessage
        {
            public int reserved;
            public string subject, noteText, messageType, dateReceived, conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        /// <summary>
        /// Same rule as above, for the native MapiFileDesc layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class MapiFileDesc
        {
            public int reserved, flags, position;
            public string path, name;
            public IntPtr type;
        }
    }
}

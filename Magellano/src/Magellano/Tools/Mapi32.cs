// Stand-in for MAPISendMail of Windows' MAPI32.DLL (Simple MAPI), which this system lacks: it sends
// nothing and reports MAPI_E_FAILURE, as MAPI32 does when no mail client is installed.
using System;

namespace Magellano.Tools
{
    internal static class Mapi32
    {
        public const int MAPI_E_FAILURE = 2;

        public static int MAPISendMail(IntPtr session, IntPtr uiParam, SimpleMapi.MapiMessage message, int flags, int reserved) => MAPI_E_FAILURE;
    }
}

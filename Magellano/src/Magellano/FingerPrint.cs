using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Magellano
{
    /// <summary>
    /// An identifier of this machine: a hash of what names it, shown as 4 groups of 4 hex digits.
    /// </summary>
    public static class FingerPrint
    {
        static string value;

        public static string Value()
        {
            if (value == null)
            {
                string machine = string.Join("|", Environment.MachineName, Environment.ProcessorCount, Environment.OSVersion.Platform, Environment.Is64BitOperatingSystem);
                using (var md5 = MD5.Create())
                {
                    string hex = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(machine)).Take(8).Select(b => b.ToString("X2")));
                    value = string.Join("-", Enumerable.Range(0, 4).Select(i => hex.Substring(i * 4, 4)));
                }
            }
            return value;
        }
    }
}

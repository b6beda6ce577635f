// Stand-in for WixToolset.Dtf.WindowsInstaller (Database, InstallerException): there is no Windows Installer
// on this system, so no package can be opened and the constructor throws what the library throws then.
using System;

namespace WixToolset.Dtf.WindowsInstaller
{
    public class InstallerException : SystemException
    {
        public InstallerException(string msg) : base(msg) { }
    }

    public class Database : IDisposable
    {
        public Database(string filePath) =>
            throw new InstallerException("The installation package could not be opened (no Windows Installer on this system): " + filePath);

        public object ExecuteScalar(string sqlFormat, params object[] args) =>
            throw new InstallerException("The database is not open.");

        public void Dispose() { }
    }
}

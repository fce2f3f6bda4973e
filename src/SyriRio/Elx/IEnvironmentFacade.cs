/*
 * Puts lookups for assembly, user, host, operating system and network details behind one
 * interface.
 */
using System;
using System.Net;

namespace SyriRio.Elx
{
    public interface IEnvironmentFacade
    {
        String GetAssemblyLocation();
        Version GetAssemblyVersion();
        /// <summary>
        /// Assembly version and file version are separate attributes in .NET and can differ.
        /// </summary>
        Version GetAssemblyFileVersion();
        String GetPrincipalName();
        String GetHostName();
        String GetWindowsVersionName();
        IPAddress GetCurrentIpV4Address();
    }
}

/*
 * Answers environment questions for the one assembly given at construction and for the running
 * machine. Nothing is cached, so each call reads again. Versions and location come from the
 * assembly's metadata and file on disk. User, host name, OS and IPv4 address come from the
 * process, the Environment class and DNS.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Principal;
using SyriRio.Elx;

namespace SyriRio.ExportPlayer
{
    /// <summary>
    /// The facts the bootstrapper logs at startup, read from the given assembly and the host.
    /// </summary>
    public class EnvironmentFacade : IEnvironmentFacade
    {
        private readonly Assembly _assembly;

        public EnvironmentFacade(Assembly assembly)
        {
            _assembly = assembly;
        }

        public string GetAssemblyLocation()
        {
            // Returns the folder that holds the assembly, not the path of the file itself.
            return Path.GetDirectoryName(_assembly.Location);
        }

        public Version GetAssemblyVersion()
        {
            return _assembly.GetName().Version;
        }

        public Version GetAssemblyFileVersion()
        {
            // The Version constructor throws when FileVersion is null or is not in
            // major.minor[.build[.revision]] form, so a file without a usable file version makes
            // this call throw.
            return new Version(FileVersionInfo.GetVersionInfo(_assembly.Location).FileVersion);
        }

        public string GetPrincipalName()
        {
            return WindowsIdentity.GetCurrent().IfNotNull(x => x.Name, "[Unknown]");
        }

        public string GetHostName()
        {
            return Environment.MachineName;
        }

        public string GetWindowsVersionName()
        {
            return string.Format("{0} {1}", Environment.OSVersion, Environment.Is64BitOperatingSystem ? "64bit" : "32bit");
        }

        /// <summary>
        /// Null when the host has no IPv4 address.
        /// </summary>
        public IPAddress GetCurrentIpV4Address()
        {
            // Looks up the machine's own name through DNS, so this call can block on the lookup
            // and throws a SocketException if it fails. The first InterNetwork (IPv4) entry in the
            // address list is returned.
            return Dns.GetHostEntry(Dns.GetHostName()).AddressList.FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
        }
    }
}

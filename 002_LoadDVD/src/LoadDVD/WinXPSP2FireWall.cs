using System;
using NetFwTypeLib;

namespace LoadDVD
{
    /// <summary>
    /// Opens the command server to the local subnet in the Windows XP SP2 firewall: the program
    /// and its port are added to the current profile. Windows XP only.
    /// </summary>
    internal class WinXPSP2FireWall
    {
        private INetFwProfile profile;

        internal void Initialize()
        {
            profile = LoadDVD.WinFirewallManager().LocalPolicy.CurrentProfile;
        }

        internal void IsWindowsFirewallOn(ref bool on)
        {
            on = profile.FirewallEnabled;
        }

        internal void AddApplication(string imagePath, string name)
        {
            INetFwAuthorizedApplication app = (INetFwAuthorizedApplication)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication"));
            app.Name = name;
            app.ProcessImageFileName = imagePath;
            app.Scope = NET_FW_SCOPE_.NET_FW_SCOPE_LOCAL_SUBNET;
            app.Enabled = true;
            profile.AuthorizedApplications.Add(app);
        }

        internal void AddPort(int port, NET_FW_IP_PROTOCOL_ protocol, string name)
        {
            INetFwOpenPort open = (INetFwOpenPort)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{0CA545C6-37AD-4A6C-BF92-9F7610067EF5}")));
            open.Port = port;
            open.Protocol = protocol;
            open.Name = name;
            profile.GloballyOpenPorts.Add(open);
        }
    }
}

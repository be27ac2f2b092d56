// Stand-in for the Windows Firewall COM interfaces (NetFwTypeLib) that the plug-in's own
// NetFwTypeLib.cs lacks: declarations only, as the Windows COM that they stand for, so members keep
// their vtable order up to the last one the plug-in uses. The firewall code runs on Windows alone.
namespace NetFwTypeLib
{
    using System.Runtime.InteropServices;

    [
    ComImport(),
    GuidAttribute("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")
]
public interface INetFwMgr {
        INetFwPolicy LocalPolicy {
            [DispId(1)]
            [return : MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [
    ComImport(),
    GuidAttribute("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7")
]
public interface INetFwOpenPort {
        string Name {
            [DispId(1)] [return : MarshalAs(UnmanagedType.BStr)] get;
            [DispId(1)] [param: In()] [param: MarshalAs(UnmanagedType.BStr)] set;
        }
        NET_FW_IP_VERSION_ IpVersion {
            [DispId(2)] get;
            [DispId(2)] [param: In()] set;
        }
        NET_FW_IP_PROTOCOL_ Protocol {
            [DispId(3)] get;
            [DispId(3)] [param: In()] set;
        }
        /// <summary>
        /// The Windows interface continues after Port with more members, such as Scope,
        /// RemoteAddresses and Enabled; they are not declared here, so only these four can be used.
        /// </summary>
        int Port {
            [DispId(4)] get;
            [DispId(4)] [param: In()] set;
        }
    }

    [
    ComImport(),
    GuidAttribute("B5E64FFA-C2C5-444E-A301-FB5E00018050")
]
public interface INetFwAuthorizedApplication {
        string Name {
            [DispId(1)] [return : MarshalAs(UnmanagedType.BStr)] get;
            [DispId(1)] [param: In()] [param: MarshalAs(UnmanagedType.BStr)] set;
        }
        string ProcessImageFileName {
            [DispId(2)] [return : MarshalAs(UnmanagedType.BStr)] get;
            [DispId(2)] [param: In()] [param: MarshalAs(UnmanagedType.BStr)] set;
        }
        NET_FW_IP_VERSION_ IpVersion {
            [DispId(3)] get;
            [DispId(3)] [param: In()] set;
        }
        NET_FW_SCOPE_ Scope {
            [DispId(4)] get;
            [DispId(4)] [param: In()] set;
        }
        string RemoteAddresses {
            [DispId(5)] [return : MarshalAs(UnmanagedType.BStr)] get;
            [DispId(5)] [param: In()] [param: MarshalAs(UnmanagedType.BStr)] set;
        }
        bool Enabled {
            [DispId(6)] get;
            [DispId(6)] [param: In()] set;
        }
    }

    [
    ComImport(),
    GuidAttribute("644EFD52-CCF9-486C-97A2-39F352570B30")
]
public interface INetFwAuthorizedApplications {
        int Count {
            [DispId(1)]
            get;
        }
        /// <summary>
        /// The Windows collection also has Remove and Item after Add; this declaration stops at
        /// Add.
        /// </summary>
        [DispId(2)]
        void Add([MarshalAs(UnmanagedType.Interface), In()] INetFwAuthorizedApplication app) ;
    }
}

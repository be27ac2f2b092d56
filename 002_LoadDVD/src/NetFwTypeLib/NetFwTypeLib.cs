/*
 * Declares managed views of the Windows firewall's COM objects. A policy hands out profiles,
 * either the current one or one chosen by type. Each profile exposes on/off switches and
 * collections of globally open ports and authorized applications. Callers walk from policy to
 * profile to the open-ports collection, where a port is found or removed by its number and
 * protocol together. The enums supply the numeric codes these calls pass across COM.
 */
namespace NetFwTypeLib {
	using System.Runtime.InteropServices;
	using System.Security;
	
	
	/// <summary>
	/// Bound through IDispatch, so calls go by DispId and members left out or declared in another
	/// order than Windows' vtable still reach the right ones.
	/// </summary>
	[
	ComImport(),
	GuidAttribute("C0E9D7FA-E07E-430A-B19A-090CE82D92E2"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
]
public interface INetFwOpenPorts : System.Collections.IEnumerable {
        [DispId(2)]
        void Add([MarshalAs(UnmanagedType.Interface), In()] INetFwOpenPort Port) ;
        [DispId(3)]
        void Remove([In()] int portNumber, [In()] NET_FW_IP_PROTOCOL_ ipProtocol) ;
        [DispId(4)]
        [return : MarshalAs(UnmanagedType.Interface)]
        INetFwOpenPort Item([In()] int portNumber, [In()] NET_FW_IP_PROTOCOL_ ipProtocol) ;
        /// <summary>
        /// DispId -4 is the standard new-enumerator member; the custom marshaler wraps the returned
        /// IEnumVARIANT as an IEnumerator, so a foreach over the collection works.
        /// </summary>
        [DispId(-4)]
        [return : MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        System.Collections.IEnumerator GetEnumerator() ;
    }
    
    /// <summary>
    /// No InterfaceType is given here, so this interface takes the default dual binding rather than
    /// the IDispatch-only binding its neighbours declare.
    /// </summary>
    [
    ComImport(),
    GuidAttribute("D46D2478-9AC9-4008-9DC7-5563CE5536CC")
]
public interface INetFwPolicy {
        
        INetFwProfile CurrentProfile {
            [DispId(1)]
            [return : MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [DispId(2)]
        [return : MarshalAs(UnmanagedType.Interface)]
        INetFwProfile GetProfileByType([In()] NET_FW_PROFILE_TYPE_ profileType) ;
    }
    
    [
    ComImport(),
    GuidAttribute("174A0DDA-E9F9-449D-993B-21AB667CA456"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)
]
public interface INetFwProfile {
        
        /// <summary>
        /// Getter and setter share one DispId; IDispatch tells them apart by the property-get or
        /// property-put invoke flag, and the same holds for each property below.
        /// </summary>
        bool FirewallEnabled {
            [DispId(2)]
            get;
            [DispId(2)]
            [param: In()]
            set;
        }
        
        bool ExceptionsNotAllowed {
            [DispId(3)]
            get;
            [DispId(3)]
            [param: In()]
            set;
        }
        
        bool NotificationsDisabled {
            [DispId(4)]
            get;
            [DispId(4)]
            [param: In()]
            set;
        }
        
        bool UnicastResponsesToMulticastBroadcastDisabled {
            [DispId(5)]
            get;
            [DispId(5)]
            [param: In()]
            set;
        }
        
        INetFwOpenPorts GloballyOpenPorts {
            [DispId(8)]
            [return : MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        INetFwAuthorizedApplications AuthorizedApplications {
            [DispId(10)]
            [return : MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    
/// <summary>
/// TCP and UDP carry their IP protocol numbers, 6 and 17; ANY is 256, one above the largest 8-bit
/// protocol number, 255, so it cannot collide with a real protocol.
/// </summary>
public enum NET_FW_IP_PROTOCOL_ {
        
        NET_FW_IP_PROTOCOL_TCP = 6,
        
        NET_FW_IP_PROTOCOL_UDP = 17,
        
        NET_FW_IP_PROTOCOL_ANY = 256,
    }
    
public enum NET_FW_IP_VERSION_ {
        
        NET_FW_IP_VERSION_V4 = 0,
        
        NET_FW_IP_VERSION_V6 = 1,
        
        NET_FW_IP_VERSION_ANY = 2,
        
        /// <summary>
        /// MAX equals the count of the three members above it, which run from 0 through 2.
        /// </summary>
        NET_FW_IP_VERSION_MAX = 3,
    }
    
public enum NET_FW_PROFILE_TYPE_ {
        
        NET_FW_PROFILE_DOMAIN = 0,
        
        NET_FW_PROFILE_STANDARD = 1,
        
        NET_FW_PROFILE_CURRENT = 2,
        
        NET_FW_PROFILE_TYPE_MAX = 3,
    }
    
public enum NET_FW_SCOPE_ {
        
        NET_FW_SCOPE_ALL = 0,
        
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        
        NET_FW_SCOPE_CUSTOM = 2,
        
        NET_FW_SCOPE_MAX = 3,
    }
}

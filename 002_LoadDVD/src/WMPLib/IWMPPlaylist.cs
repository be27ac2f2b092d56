/*
 * Wraps a playlist. Its count and indexer read items, and its name can be read or changed.
 * insertItem, appendItem, removeItem and clear change its contents. getItemInfo returns a string
 * for a given name.
 */
namespace WMPLib {
	using System.Runtime.InteropServices;
	using System.Security;
	
	
	[
	ComImport(),
	GuidAttribute("D5F0F4F1-130C-11D3-B14E-00C04F79FAA6")
]
public interface IWMPPlaylist {
		
		int count {
			[DispId(201)]
			get;
		}
		
		string name {
			[DispId(202)]
			[return : MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(202)]
			[param: In()]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		/// <summary>
		/// The indexer maps to DispId 212 rather than 0, so it is not the COM default member.
		/// </summary>
		IWMPMedia this[int lIndex] {
			[DispId(212)]
			[return : MarshalAs(UnmanagedType.Interface)]
			get;
		}
		
		[DispId(203)]
		[return : MarshalAs(UnmanagedType.BStr)]
		string getItemInfo([In()] [MarshalAs(UnmanagedType.BStr)] string bstrName) ;
		
		[DispId(205)]
		void clear() ;
		
		[DispId(206)]
		void insertItem([In()] int lIndex, [In()] [MarshalAs(UnmanagedType.Interface)] IWMPMedia pIWMPMedia) ;
		
		[DispId(207)]
		void appendItem([In()] [MarshalAs(UnmanagedType.Interface)] IWMPMedia pIWMPMedia) ;
		
		[DispId(208)]
		void removeItem([In()] [MarshalAs(UnmanagedType.Interface)] IWMPMedia pIWMPMedia) ;
	}
}

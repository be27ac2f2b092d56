/*
 * Drives player transport through play, stop, next and previous, reads or sets the current media
 * item, or plays a given item.
 */
namespace WMPLib {
	using System.Runtime.InteropServices;
	using System.Security;
	
	
	[
	ComImport(),
	GuidAttribute("74C09E02-F828-11D2-A74B-00A0C905F36E")
]
public interface IWMPControls {
		
		[DispId(51)]
		void play() ;
		
		[DispId(52)]
		void stop() ;
		
		[DispId(58)]
		void next() ;
		
		[DispId(59)]
		void previous() ;
		
		/// <summary>
		/// Get and set share DispId 60; IDispatch tells them apart by the invoke flag.
		/// </summary>
		IWMPMedia currentItem {
			[DispId(60)]
			[return : MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(60)]
			[param: In()]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}
		
		[DispId(63)]
		void playItem([In()] [MarshalAs(UnmanagedType.Interface)] IWMPMedia pIWMPMedia) ;
	}
}

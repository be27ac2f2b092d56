/*
 * Declares a COM interop binding whose methods come in register/unregister pairs, each taking a
 * count plus either a raw native pointer or a marshaled Guid array.
 */
using System;
using System.Runtime.InteropServices;

namespace Valsafen.DVDProfilerPlugin
{
	class CategoryRegistrar
	{
		
		public CategoryRegistrar() : base()
		{
			
		}
		/// <summary>
		/// As an IUnknown-based imported interface, calls dispatch by vtable slot, so the methods'
		/// declared order must not change.
		/// </summary>
		[ComImport]
[Guid("0002e012-0000-0000-c000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface ICatRegister
{
	void RegisterCategories(int cCategories, IntPtr rgCategoryInfo);
	
	void UnRegisterCategories(int cCategories, IntPtr rgcatid);
	
	/// <summary>
	/// The Guid array is passed as a bare C pointer without its length, so cCategories is the only
	/// size the native side sees.
	/// </summary>
	void RegisterClassImplCategories([In] 
		ref Guid rclsid, int cCategories, [In] [MarshalAs(UnmanagedType.LPArray)] Guid[] rgcatid);
	
	void UnRegisterClassImplCategories([In] 
		ref Guid rclsid, int cCategories, [In] [MarshalAs(UnmanagedType.LPArray)] Guid[] rgcatid);
	void RegisterClassReqCategories([In] 
		ref Guid rclsid, int cCategories, [In] [MarshalAs(UnmanagedType.LPArray)] Guid[] rgcatid);
	void UnRegisterClassReqCategories([In] 
		ref Guid rclsid, int cCategories, [In] [MarshalAs(UnmanagedType.LPArray)] Guid[] rgcatid);
	
}
	}
}

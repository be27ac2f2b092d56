/*
 * Exposes a collection of speech tokens whose items are fetched by index or enumerated.
 */
namespace SpeechLib {
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Reflection;
	
	
	[
	ComImport(),
	DefaultMemberAttribute("Item"),
	GuidAttribute("9285B776-2E7B-4BC0-B53E-580EB6FA967F")
]
public interface ISpeechObjectTokens : System.Collections.IEnumerable {
        /// <summary>
        /// DispId 0 marks Item as the COM default member, matching the DefaultMemberAttribute
        /// above.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        [return : MarshalAs(UnmanagedType.Interface)]
        SpObjectToken Item([In()] int Index);
    }
}

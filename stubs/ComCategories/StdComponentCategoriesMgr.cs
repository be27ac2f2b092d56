// Stand-in for StdComponentCategoriesMgr, the Windows COM class that registers component
// categories (the plug-in casts it to its own ICatRegister): a declaration only, as the Windows COM
// class that it stands for. It is created on Windows alone, when the plug-in is registered.
namespace Valsafen.DVDProfilerPlugin
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("0002E005-0000-0000-C000-000000000046")]
    public class StdComponentCategoriesMgr
    {
    }
}

using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace IWshRuntimeLibrary
{
	///<summary>
	///The Windows Script Host shell object (WScript.Shell); only CreateShortcut is declared. There is no COM under Mono,
	///so nothing here starts it.
	///</summary>
	[ComImport]
	[Guid("41904400-BE18-11D3-A28B-00104BD35090")]
	[CoClass(typeof(WshShellClass))]
	public interface WshShell
	{
		///<summary>
		///Creates a new shortcut, or opens an existing one; the result is an IWshShortcut.
		///</summary>
		[DispId(1002)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object CreateShortcut([In][MarshalAs(UnmanagedType.BStr)] string PathLink);
	}

	///<summary>
	///The class that WshShell is created from.
	///</summary>
	[ComImport]
	[Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")]
	public class WshShellClass
	{
	}
}

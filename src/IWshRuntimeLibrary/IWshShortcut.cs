using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace IWshRuntimeLibrary
{
	///<summary> 
	///The Shortcut interface allows you to define the properties and content of a Windows shortcut. If no file matching WshShortcut.TargetPath exists, Shortcut files cannot be saved. 
	///</summary>
	[ComImport]
	[DefaultMember("FullName")]
	[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
	[TypeIdentifier]
	public interface IWshShortcut
	{
		///<summary> 
		///Contains the complete shortcut filename.
		///</summary>
		[DispId(0)]
		string FullName
		{
			// InternalCall marks these members as implemented by the COM runtime rather than in
			// managed code.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		///<summary>
		///The shortcut description. 
		///</summary>
		[DispId(1001)]
		string Description
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1001)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1001)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		///<summary>
		///Contains the icon location.
		///</summary>
		[DispId(1003)]
		string IconLocation
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1003)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1003)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		///<summary>
		///Contains the fully qualified path of the shortcut target. 
		///</summary>
		[DispId(1005)]
		string TargetPath
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1005)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1005)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		///<summary>
		///Contains information about the shortcut window. 
		///</summary>
		[DispId(1006)]
		int WindowStyle
		{
			// WindowStyle is a plain integer and needs no marshalling attribute.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1006)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1006)]
			[param: In]
			set;
		}

		///<summary>
		///The shortcut target’s working directory. 
		///</summary>
		[DispId(1007)]
		string WorkingDirectory
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1007)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1007)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}


		///<summary>
		///Write settings to a shortcut file. 
		///</summary>
		///<remarks>
		///If the shortcut file already exists, it will be overwritten. If not, a new shortcut file will be created. Writing to a shortcut file may result in an error if the TargetPath property value is no longer valid. 
		///</remarks>
		[DispId(2001)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Save();
	}

}

/*
 * Declares a COM interop interface for a shell shortcut object, exposing its description, target
 * path and working directory as string properties marshalled as BSTR, plus a Save method that
 * persists them.
 */
using System;
using System.Runtime.InteropServices;
namespace IWshRuntimeLibrary
{
	/// <summary>
	/// This GUID must match the registered COM interface for casts to succeed.
	/// </summary>
	[Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
	[ComImport()]
	[System.Reflection.DefaultMember("FullName")]
	public interface IWshShortcut
	{
		string Description
		{
			[DispId(1001)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1001)]
			[param: In(), MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		string TargetPath
		{
			[DispId(1005)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1005)]
			[param: In(), MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		string WorkingDirectory
		{
			[DispId(1007)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(1007)]
			[param: In(), MarshalAs(UnmanagedType.BStr)]
			set;
		}
		
		[DispId(2001)]
		void Save();
	}
}

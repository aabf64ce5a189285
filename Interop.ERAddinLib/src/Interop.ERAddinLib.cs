/*
 * Declares a managed binding for a native rich-text editing component reached through COM, so its
 * text, file list, modified state and read-only flag can be driven from .NET, plus a delegate for
 * drag-over notifications with x and y positions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop.ERAddinLib
{
	/// <summary>
	/// The runtime queries the native object for this Guid, so it must match the component's
	/// interface ID.
	/// </summary>
	[ComImport, TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual), Guid("40A4B49D-09EE-1100-B465-00AA006988E8")]
	public interface IERRichText
	{
		/// <summary>
		/// Member order must match the native vtable, because dual interfaces bind early calls by
		/// slot position.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void SetText([In, MarshalAs(UnmanagedType.BStr)] string inText);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetText();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFiles();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(5)]
		void InitRTE([In, MarshalAs(UnmanagedType.BStr)] string bsFacGuid, [In, MarshalAs(UnmanagedType.BStr)] string bsControlID, [In, MarshalAs(UnmanagedType.BStr)] string bsEditSessionID, [In] bool bUseOptimizer);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		bool GetModified();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		void SetReadOnly([In] bool bVal);
	}
	/// <summary>
	/// ComVisible(false) keeps this delegate out of COM type exports.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IERPageAddinEvents_DragOverEventHandler([In] int x, [In] int y);
}

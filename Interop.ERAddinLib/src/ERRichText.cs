using System;
using System.Runtime.InteropServices;

namespace Interop.ERAddinLib
{
	/// <summary>
	/// CoClass makes "new ERRichText()" create ERRichTextClass, so this GUID must match the
	/// registered server's interface.
	/// </summary>
	[ComImport, Guid("40A4B49D-09EE-1100-B465-00AA006988E8"), CoClass(typeof(ERRichTextClass))]
	public interface ERRichText : IERRichText, _IERRichTextEvents_Event
	{
	}

	[ComImport, Guid("40A4B49E-09EE-1100-B465-00AA006988E8"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	public interface _IERRichTextEvents
	{
	}

	[ComEventInterface(typeof(_IERRichTextEvents), typeof(_IERRichTextEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IERRichTextEvents_Event
	{
	}
}

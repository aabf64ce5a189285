using System;
using System.Runtime.InteropServices;

namespace Interop.ERAddinLib
{
	// The eRoom page add-in, as the native-messaging host calls it
	public interface ERPageAddin
	{
		void Preload();

		int Initialize(string pageURL, string siteGUID, string facilityGUID, string eRoomGUID, uint userID, string userAgent, string serverURL, bool bUnread, bool fBrowserOffline, string cookies, bool authenticateUsingBrowser, string proxyCookie);

		int ExecuteVerb(string bsVerb, string bsServerPath, string bsFacility, string bsMenuObjId, string bsPath, bool fBrowserOffline);

		void BeginDrag(string bsServerPath, string bsFacility, string bsPage, string bsMenuObjId);

		void AuthCachePassword(string siteGuid, uint userID, string username, string password);

		void AuthCachePasswordChange(string siteGuid, uint userID, string password);

		int GetVersion(bool bTestRTE);

		void AuthCacheCrypt(string siteGuid, uint userID, string username, string password);

		int Logout(uint context);

		void SetCookieDomain(string cookieDomain);

		void LaunchUpload(string bsFilenames, string bsDest);

		void LaunchDownload(string bsServer, string bsFacility, string bsPage, string bsObjId, string bsFile, string bsFolderPath);

		string NewFileTypesForClient();

		string NewEncodedFileFromExt(string bsFileExt);
	}

	/// <summary>
	/// Dispatch-only source interface. Its GUID must match the server's type library, or the event
	/// provider cannot find the connection point for it.
	/// </summary>
	[ComImport, Guid("40A4B49C-09EE-1100-B465-00AA006988E8"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	public interface _IERPageAddinEvents
	{
		/// <summary>
		/// pURL is passed by reference in and out, so a handler answers by assigning it and the
		/// server reads that value back.
		/// </summary>
		void GetURL([In] int iSection, [In] int iWhere, [In, Out] ref object pURL);

		void Navigate([In, MarshalAs(UnmanagedType.BStr)] string Url);

		void DragAndDrop([In] int DataType, [In] int CNODataType, [In, MarshalAs(UnmanagedType.BStr)] string RDINumber, [In, MarshalAs(UnmanagedType.BStr)] string CrossReferenceDescription);

		void DragOver([In] int x, [In] int y);

		/// <summary>
		/// sServerPrefix is in and out like pURL: the handler's assignment is what the server gets.
		/// </summary>
		void GetSvrPrefixForFacility([In, MarshalAs(UnmanagedType.BStr)] string sFacGuid, [In, Out] ref object sServerPrefix);
	}

	/// <summary>
	/// Managed face of the events. Adding a handler goes through _IERPageAddinEvents_EventProvider,
	/// which advises a sink on the server's connection point.
	/// </summary>
	[ComEventInterface(typeof(_IERPageAddinEvents), typeof(_IERPageAddinEvents_EventProvider)), ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IERPageAddinEvents_Event
	{
		event _IERPageAddinEvents_GetURLEventHandler GetURL;

		event _IERPageAddinEvents_NavigateEventHandler Navigate;

		event _IERPageAddinEvents_DragAndDropEventHandler DragAndDrop;

		event _IERPageAddinEvents_DragOverEventHandler DragOver;

		event _IERPageAddinEvents_GetSvrPrefixForFacilityEventHandler GetSvrPrefixForFacility;
	}

	/// <summary>
	/// Each handler's signature mirrors the matching source method, and ComVisible(false) keeps
	/// these delegates out of COM.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IERPageAddinEvents_GetURLEventHandler([In] int iSection, [In] int iWhere, [In, Out] ref object pURL);
	[ComVisible(false)]
	public delegate void _IERPageAddinEvents_NavigateEventHandler([In] string Url);
	[ComVisible(false)]
	public delegate void _IERPageAddinEvents_DragAndDropEventHandler([In] int DataType, [In] int CNODataType, [In] string RDINumber, [In] string CrossReferenceDescription);
	[ComVisible(false)]
	public delegate void _IERPageAddinEvents_GetSvrPrefixForFacilityEventHandler([In] string sFacGuid, [In, Out] ref object sServerPrefix);
}

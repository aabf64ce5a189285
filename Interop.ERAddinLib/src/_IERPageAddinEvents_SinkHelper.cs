namespace Interop.ERAddinLib
{
	using System;
	using Microsoft.Win32;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security.Permissions;
    using System.Runtime.CompilerServices;
	
	// Event sink helper for _IERPageAddinEvents
    [ClassInterface(ClassInterfaceType.None), 
     TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IERPageAddinEvents_SinkHelper : _IERPageAddinEvents
    {
        /// <summary>
        /// Cookie from Advise, which the provider passes to Unadvise. The provider sets only one
        /// delegate field per helper.
        /// </summary>
        public Int32 m_dwCookie;
        public _IERPageAddinEvents_GetURLEventHandler m_GetURLDelegate;
        public _IERPageAddinEvents_NavigateEventHandler m_NavigateDelegate;
        public _IERPageAddinEvents_DragAndDropEventHandler m_DragAndDropDelegate;
        public _IERPageAddinEvents_DragOverEventHandler m_DragOverDelegate;
        public _IERPageAddinEvents_GetSvrPrefixForFacilityEventHandler m_GetSvrPrefixForFacilityDelegate;
        /// <summary>
        /// Each callback does nothing when its delegate is null. That covers the four events this
        /// helper was not created for. pURL is by ref so the handler can return a value.
        /// </summary>
        public void GetURL(Int32 iSection, Int32 iWhere, ref System.Object pURL)
        {
            if (m_GetURLDelegate != null)
                m_GetURLDelegate(iSection, iWhere, ref pURL);
        }
        public void Navigate(string Url)
        {
            if (m_NavigateDelegate != null)
                m_NavigateDelegate(Url);
        }
        public void DragAndDrop(Int32 DataType, Int32 CNODataType, string RDINumber, string CrossReferenceDescription)
        {
            if (m_DragAndDropDelegate != null)
                m_DragAndDropDelegate(DataType, CNODataType, RDINumber, CrossReferenceDescription);
        }
        public void DragOver(Int32 x, Int32 y)
        {
            if (m_DragOverDelegate != null)
                m_DragOverDelegate(x, y);
        }
        public void GetSvrPrefixForFacility(string sFacGuid, ref System.Object sServerPrefix)
        {
            if (m_GetSvrPrefixForFacilityDelegate != null)
                m_GetSvrPrefixForFacilityDelegate(sFacGuid, ref sServerPrefix);
        }
        /// <summary>
        /// Internal, so only code in this assembly creates helpers.
        /// </summary>
        internal _IERPageAddinEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_GetURLDelegate = null;
            m_NavigateDelegate = null;
            m_DragAndDropDelegate = null;
            m_DragOverDelegate = null;
            m_GetSvrPrefixForFacilityDelegate = null;
        }
    }
}

namespace Interop.ERAddinLib
{
    using System;
    using Microsoft.Win32;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security.Permissions;
	
	// Event Sink connection class for _IERPageAddinEvents
    internal sealed partial class _IERPageAddinEvents_EventProvider : _IERPageAddinEvents_Event, IDisposable
    {

        /// <summary>
        /// Set once in the constructor. The other two fields stay null until the first handler is
        /// added, and go back to null when the last one is removed.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point for the events interface and starts an empty sink list.
        /// Only an add accessor calls it, and only when no connection point is held.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tempConnectionPoint = null;
            // This must equal the IID of the events interface the COM object exposes, or the
            // lookup fails.
            Guid eventsInterfaceId = new Guid(new byte[] {156, 180, 164, 64, 238, 9, 0, 17, 180, 101, 0, 170, 0, 105, 136, 232});
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsInterfaceId, out tempConnectionPoint);
            m_ConnectionPoint = tempConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each added handler gets its own sink helper and Advise cookie, so adding the same
        /// delegate twice makes two connections and two calls per event.
        /// </summary>
        public event _IERPageAddinEvents_GetURLEventHandler GetURL
        {
            add
            {
                // All accessors lock the provider itself, so adds, removes and Init on any of the
                // five events never interleave.
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IERPageAddinEvents_SinkHelper tempSinkHelper = new _IERPageAddinEvents_SinkHelper();
                    Int32 cookie;
                    // If Advise throws, the helper is never added to the list. Events can reach
                    // the helper before its delegate is stored below; its null check turns those
                    // calls into no-ops.
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_GetURLDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        // cnt is the count before removal, so cnt == 1 below means the list has
                        // just become empty.
                        Int32 cnt = m_aEventSinkHelpers.Count, index = 0;
                        while (index < cnt)
                        {
                            _IERPageAddinEvents_SinkHelper tempSinkHelper = (_IERPageAddinEvents_SinkHelper)m_aEventSinkHelpers[index];
                            // Only the first helper holding an equal delegate is removed. Removing
                            // a delegate that was never added, or removing before any add, does
                            // nothing.
                            if (tempSinkHelper.m_GetURLDelegate != null && tempSinkHelper.m_GetURLDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                // Uses this helper's own cookie, so only its connection is
                                // dropped.
                                m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                                if (cnt == 1)
                                {
                                    // The list is shared by all five events, so the connection
                                    // point is released only when no handler of any event is left.
                                    // Nulling both fields makes the next add run Init again.
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as GetURL, using m_NavigateDelegate.
        /// </summary>
        public event _IERPageAddinEvents_NavigateEventHandler Navigate
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IERPageAddinEvents_SinkHelper tempSinkHelper = new _IERPageAddinEvents_SinkHelper();
                    Int32 cookie;
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_NavigateDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        Int32 cnt = m_aEventSinkHelpers.Count, index = 0;
                        while (index < cnt)
                        {
                            _IERPageAddinEvents_SinkHelper tempSinkHelper = (_IERPageAddinEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if (tempSinkHelper.m_NavigateDelegate != null && tempSinkHelper.m_NavigateDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                                if (cnt == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as GetURL, using m_DragAndDropDelegate.
        /// </summary>
        public event _IERPageAddinEvents_DragAndDropEventHandler DragAndDrop
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IERPageAddinEvents_SinkHelper tempSinkHelper = new _IERPageAddinEvents_SinkHelper();
                    Int32 cookie;
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_DragAndDropDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        Int32 cnt = m_aEventSinkHelpers.Count, index = 0;
                        while (index < cnt)
                        {
                            _IERPageAddinEvents_SinkHelper tempSinkHelper = (_IERPageAddinEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if (tempSinkHelper.m_DragAndDropDelegate != null && tempSinkHelper.m_DragAndDropDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                                if (cnt == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as GetURL, using m_DragOverDelegate.
        /// </summary>
        public event _IERPageAddinEvents_DragOverEventHandler DragOver
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IERPageAddinEvents_SinkHelper tempSinkHelper = new _IERPageAddinEvents_SinkHelper();
                    Int32 cookie;
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_DragOverDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        Int32 cnt = m_aEventSinkHelpers.Count, index = 0;
                        while (index < cnt)
                        {
                            _IERPageAddinEvents_SinkHelper tempSinkHelper = (_IERPageAddinEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if (tempSinkHelper.m_DragOverDelegate != null && tempSinkHelper.m_DragOverDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                                if (cnt == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as GetURL, using m_GetSvrPrefixForFacilityDelegate.
        /// </summary>
        public event _IERPageAddinEvents_GetSvrPrefixForFacilityEventHandler GetSvrPrefixForFacility
        {
            add
            {
                lock (this)
                {
                    if (m_ConnectionPoint == null)
                    {
                        Init();
                    }
                    _IERPageAddinEvents_SinkHelper tempSinkHelper = new _IERPageAddinEvents_SinkHelper();
                    Int32 cookie;
                    m_ConnectionPoint.Advise(tempSinkHelper, out cookie);
                    tempSinkHelper.m_dwCookie = cookie;
                    tempSinkHelper.m_GetSvrPrefixForFacilityDelegate = value;
                    m_aEventSinkHelpers.Add(tempSinkHelper);
                }
            }
            remove
            {
                lock (this)
                {
                    if (m_aEventSinkHelpers != null)
                    {
                        Int32 cnt = m_aEventSinkHelpers.Count, index = 0;
                        while (index < cnt)
                        {
                            _IERPageAddinEvents_SinkHelper tempSinkHelper = (_IERPageAddinEvents_SinkHelper)m_aEventSinkHelpers[index];
                            if (tempSinkHelper.m_GetSvrPrefixForFacilityDelegate != null && tempSinkHelper.m_GetSvrPrefixForFacilityDelegate.Equals(value))
                            {
                                m_aEventSinkHelpers.RemoveAt(index);
                                m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                                if (cnt == 1)
                                {
                                    Marshal.ReleaseComObject(m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The container must implement IConnectionPointContainer or the cast throws
        /// InvalidCastException. No connection is made until a handler is added.
        /// </summary>
        public _IERPageAddinEvents_EventProvider(System.Object container)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Runs Finalize directly, then tells the GC not to run it again for this object.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}

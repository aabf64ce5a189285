namespace Interop.ERAddinLib
{
    using System;
    using Microsoft.Win32;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Security.Permissions;
    
	// Event Sink connection class for _IERRichTextEvents
    internal sealed partial class _IERRichTextEvents_EventProvider : _IERRichTextEvents_Event, IDisposable
    {

        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Only the events interface ID differs from the page add-in provider's Init.
        /// </summary>
        private void Init()
        {
            IConnectionPoint tempConnectionPoint = null;
            Guid eventsInterfaceId = new Guid(new byte[] {158, 180, 164, 64, 238, 9, 0, 17, 180, 101, 0, 170, 0, 105, 136, 232});
            m_ConnectionPointContainer.FindConnectionPoint(ref eventsInterfaceId, out tempConnectionPoint);
            m_ConnectionPoint = tempConnectionPoint;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// The container must implement IConnectionPointContainer; nothing is advised here.
        /// </summary>
        public _IERRichTextEvents_EventProvider(System.Object container)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        
        /// <summary>
        /// Runs Finalize directly, then stops the GC from running it again.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}

namespace Interop.ERAddinLib
{
    using System;
    using System.Runtime.InteropServices;

    // Releases the connection point of _IERRichTextEvents and every sink helper advised on it
    internal sealed partial class _IERRichTextEvents_EventProvider
    {
        void Finalize()
        {
            lock (this)
            {
                // The field is set to null at the end, so a repeated call does nothing.
                if (m_ConnectionPoint != null)
                {
                    Int32 cnt = m_aEventSinkHelpers.Count, index = 0;
                    while (index < cnt)
                    {
                        _IERRichTextEvents_SinkHelper tempSinkHelper = (_IERRichTextEvents_SinkHelper)m_aEventSinkHelpers[index];
                        // Every sink's cookie is unadvised while the connection point is still
                        // held, before it is released.
                        m_ConnectionPoint.Unadvise(tempSinkHelper.m_dwCookie);
                        index++;
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
        }
    }
}

namespace Interop.ERAddinLib
{
	using System;
	using Microsoft.Win32;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    
	// Event sink helper for _IERRichTextEvents
    [ClassInterface(ClassInterfaceType.None), 
     TypeLibType(TypeLibTypeFlags.FHidden)]
            public sealed class _IERRichTextEvents_SinkHelper : _IERRichTextEvents
    {
        /// <summary>
        /// Advise cookie for this helper's connection; 0 until one is assigned.
        /// </summary>
        public Int32 m_dwCookie;

        internal _IERRichTextEvents_SinkHelper()
        {
            m_dwCookie = 0;
        }
    }
}

namespace Interop.ERAddinLib
{
	using System;
	using Microsoft.Win32;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    	// Class definition for ERRichTextClass
        [
        ComImport,
        TypeLibType(TypeLibTypeFlags.FCanCreate), 
        ClassInterface(ClassInterfaceType.None),
        Guid("40A4B825-09EE-1100-B465-00AA006988E8"), 
        ComSourceInterfaces("Interop.ERAddinLib._IERRichTextEvents\0\0")
        ]
       public class ERRichTextClass : IERRichText , ERRichText , _IERRichTextEvents_Event
       {
            /// <summary>
            /// Every member is carried out by the COM object; each DispId must match the dispatch
            /// ID in the type library, so renumbering breaks late-bound calls.
            /// </summary>
            [DispId(1)] 
            [MethodImpl(MethodImplOptions.InternalCall)]
            public virtual extern void SetText([In, MarshalAs(UnmanagedType.BStr)]  string inText);

    		[DispId(2)] 
    		[MethodImpl(MethodImplOptions.InternalCall)]
            [return:MarshalAs(UnmanagedType.BStr)]
            public virtual extern string GetText();

    		[DispId(3)] 
    		[MethodImpl(MethodImplOptions.InternalCall)]
            [return:MarshalAs(UnmanagedType.BStr)]
            public virtual extern string GetFiles();
    	
    		/// <summary>
    		/// The three IDs go across as BSTRs; bUseOptimizer keeps the default bool marshaling.
    		/// </summary>
    		[DispId(5)] 
    		[MethodImpl(MethodImplOptions.InternalCall)]
    		public virtual extern void InitRTE([In, MarshalAs(UnmanagedType.BStr)]  string bsFacGuid,
    			     [In, MarshalAs(UnmanagedType.BStr)]  string bsControlID,
    			     [In, MarshalAs(UnmanagedType.BStr)]  string bsEditSessionID,
    			     [In] bool bUseOptimizer);
    
    		[DispId(6)] 
    		[MethodImpl(MethodImplOptions.InternalCall)]
    		public virtual extern bool GetModified();

    		[DispId(7)] 
    		[MethodImpl(MethodImplOptions.InternalCall)]
    		public virtual extern void  SetReadOnly([In] bool bVal);
    
       } 
}

#pragma warning disable 1591

namespace AlneNor
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System;
    
    /// <summary>
    /// The _DLorreTiaBackupControlEvents_SinkHelper is a helper class that implements
    /// the default events COM interface and
    /// exposes it's methods via a generated class, _DLorreTiaBackupControlEvents_Event
    /// which uses a callback from native COM to managed .NET.
    /// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _DLorreTiaBackupControlEvents_SinkHelper : _DLorreTiaBackupControlEvents
	{
		
		/// <summary>
		/// Holds the connection cookie for this sink.
		/// </summary>
		public int m_dwCookie;
		
		/// <summary>
		/// _DLorreTiaBackupControlEvents_SinkHelper Constructor.
		/// </summary>
		internal _DLorreTiaBackupControlEvents_SinkHelper()
		{
			// Zero means no connection has been recorded yet.
			this.m_dwCookie = 0;
		}
	}
	
	/// <summary>
	/// The _DLorreTiaBackupControlEvents_EventProvider class is a custom generated
	/// event provider class for LorreTiaBackupControl that can compute valid
	/// connection points for the default event interface and implements typed events based
	///  on the default events interface, to allow
	/// native code to communicate to managed code
	/// </summary>
	internal sealed partial class _DLorreTiaBackupControlEvents_EventProvider : _DLorreTiaBackupControlEvents_Event, IDisposable
	{
		
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		
		private System.Collections.ArrayList m_aEventSinkHelpers;
		
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		
		/// <summary>
		/// Initialize an instance of the _DLorreTiaBackupControlEvents_EventProvider
		/// Computes the connection point for the Default event interface.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint tmpConnectionPoint = null;
			// This fixed IID picks the component's event interface; altering any byte makes
			// FindConnectionPoint fail and no events can be connected.
			System.Guid tmpEventSinkGuid = new System.Guid(new byte[] { 145, 12, 230, 144, 107, 80, 14, 72, 177, 146, 83, 204, 25, 124, 85, 214 });
			// The ComTypes declaration turns a failed HRESULT into a COMException, so a missing
			// connection point throws here and leaves m_ConnectionPoint unset.
			this.m_ConnectionPointContainer.FindConnectionPoint(ref tmpEventSinkGuid, out tmpConnectionPoint);
			this.m_ConnectionPoint = tmpConnectionPoint;
			// Init replaces the list, so calling it again forgets any sink helpers recorded
			// before.
			this.m_aEventSinkHelpers = new System.Collections.ArrayList();
		}
		
		/// <summary>
		/// _DLorreTiaBackupControlEvents_EventProvider Constructor
		/// </summary>
		public _DLorreTiaBackupControlEvents_EventProvider(object pTypedObjectToAdvise)
		{
			// Only the container is stored here, and a wrong object type fails this cast; the
			// connection point is looked up later, in Init.
			this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(pTypedObjectToAdvise));
		}
		
		/// <summary>
		/// IDisposable.Dispose
		/// Calls the destructor of the _DLorreTiaBackupControlEvents_EventProvider class
		/// </summary>
		public void Dispose()
		{
			// Reflection invokes the virtual Finalize, so this class's own finalizer runs, not
			// just the empty one on object. Suppressing finalization afterwards keeps it from
			// running a second time.
			typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
	
	/// <summary>
	/// The LorreTiaBackupControlClass exposes the CoClass  
	/// LorreTiaBackupControl as a concrete type which can be instantiated,
	///  and explicity casted to a LorreTiaBackupControl, _DLorreTiaBackupControl, and _DLorreTiaBackupControlEvents_Event.
	/// </summary>
	[ComImport()]
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
	[Guid("87A3B529-4A61-4ED5-9100-654D83ABE9EB")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces("AlneNor._DLorreTiaBackupControlEvents\0\0")]
	public class LorreTiaBackupControlClass : _DLorreTiaBackupControl, LorreTiaBackupControl, _DLorreTiaBackupControlEvents_Event
	{
		
		/// <summary>
		/// With PreserveSig the int comes back exactly as the component returns it, so callers have
		/// to check it themselves.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1)]
		public virtual extern int CopyLockedFile([MarshalAs(UnmanagedType.BStr)] string fromFile, [MarshalAs(UnmanagedType.BStr)] string toFile);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(2)]
		public virtual extern int SetLicense([MarshalAs(UnmanagedType.BStr)] string license);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(3)]
		public virtual extern int CleanUp();
		/// <summary>
		/// fileNameOut is passed by reference, so its current value is sent in and the component's
		/// value replaces it on return.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(4)]
		public virtual extern int GetFileName([MarshalAs(UnmanagedType.BStr)] string fileIn, [MarshalAs(UnmanagedType.BStr)] ref string fileNameOut);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(5)]
		public virtual extern void SetLock([MarshalAs(UnmanagedType.BStr)] string name);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetLog();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(7)]
		public virtual extern int AddFolderToSnapshot([MarshalAs(UnmanagedType.BStr)] string folder);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(8)]
		public virtual extern int CreateSnapshot(int timeout);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(9)]
		public virtual extern int InvokeProcedure(int id, [MarshalAs(UnmanagedType.BStr)] string parameters);
	}
	/// <summary>
	/// The _DLorreTiaBackupControl interface is generated for the default
	/// dispinterface interface of the LorreTiaBackupControl Coclass.
	/// </summary>
	[ComImport()]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("76F12DDA-702D-4857-9A51-EFFA22946337")]
	public interface _DLorreTiaBackupControl
	{
		/// <summary>
		/// Calls on this dispinterface are bound by DispId, so each id must match the class member
		/// of the same name; renumbering sends a call to a different method.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1)]
		int CopyLockedFile([MarshalAs(UnmanagedType.BStr)] string fromFile, [MarshalAs(UnmanagedType.BStr)] string toFile);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(2)]
		int SetLicense([MarshalAs(UnmanagedType.BStr)] string license);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(3)]
		int CleanUp();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(4)]
		int GetFileName([MarshalAs(UnmanagedType.BStr)] string fileIn, [MarshalAs(UnmanagedType.BStr)] ref string fileNameOut);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(5)]
		void SetLock([MarshalAs(UnmanagedType.BStr)] string name);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetLog();
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(7)]
		int AddFolderToSnapshot([MarshalAs(UnmanagedType.BStr)] string folder);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(8)]
		int CreateSnapshot(int timeout);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(9)]
		int InvokeProcedure(int id, [MarshalAs(UnmanagedType.BStr)] string parameters);
	}
}

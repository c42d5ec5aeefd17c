namespace AlneNor
{
    using System.Runtime.InteropServices;

	/// <summary>
	/// The _DLorreTiaBackupControlEvents dispinterface is the default source (event) interface
	/// of the LorreTiaBackupControl Coclass. The component declares no events on it.
	/// </summary>
	[ComImport()]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("90E60C91-506B-480E-B192-53CC197C55D6")]
	public interface _DLorreTiaBackupControlEvents
	{
	}

	/// <summary>
	/// The _DLorreTiaBackupControlEvents_Event interface exposes the events of the source
	/// interface _DLorreTiaBackupControlEvents; _DLorreTiaBackupControlEvents_EventProvider
	/// connects them.
	/// </summary>
	[ComEventInterface(typeof(_DLorreTiaBackupControlEvents), typeof(_DLorreTiaBackupControlEvents_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ComVisible(false)]
	public interface _DLorreTiaBackupControlEvents_Event
	{
	}

	/// <summary>
	/// The LorreTiaBackupControl coclass interface joins the default interface and the events
	/// interface; new LorreTiaBackupControl() creates a LorreTiaBackupControlClass.
	/// </summary>
	[ComImport()]
	[Guid("76F12DDA-702D-4857-9A51-EFFA22946337")]
	[CoClass(typeof(LorreTiaBackupControlClass))]
	public interface LorreTiaBackupControl : _DLorreTiaBackupControl, _DLorreTiaBackupControlEvents_Event
	{
	}
}

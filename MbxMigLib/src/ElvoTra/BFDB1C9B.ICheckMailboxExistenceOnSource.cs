/*
 * Declares a managed view of a COM licensing interface for querying the license key, demo state,
 * activation, migration-user count and whether migration is enabled. No member has a managed body:
 * every call is forwarded by the runtime to the COM object. TypeIdentifier lets this local
 * declaration be treated as the same type as another declaration carrying the same GUID.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ElvoTra
{
	[ComImport]
	[TypeIdentifier]
	[Guid("EC024DAC-07AE-4FD3-B846-971CACCCC766")]
	public interface ILicensing
	{
		/// <summary>
		/// The server string is marshaled as a BSTR, and the 16-bit result is returned unchanged
		/// from the COM object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[DispId(6)]
		short CheckLicenseKey([In] [MarshalAs(UnmanagedType.BStr)] string szServerGUID);

		/// <summary>
		/// Each property declares only a getter, so these values can be read but never set through
		/// this interface.
		/// </summary>
		[DispId(40)]
		short IsDemoLicense
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(40)]
			get;
		}

		[DispId(41)]
		short IsDemoExpired
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(41)]
			get;
		}

		[DispId(42)]
		short DemoExpiredRemainingDays
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(42)]
			get;
		}

		[DispId(43)]
		short IsLocallyActivated
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(43)]
			get;
		}

		/// <summary>
		/// This is the only member returning a 32-bit int; all the others return 16-bit shorts.
		/// </summary>
		[DispId(57)]
		int MigrationUsers
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(57)]
			get;
		}

		[DispId(59)]
		short IsMigrationEnabled
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
			[DispId(59)]
			get;
		}
	}
}

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ElvoTra;
using MbxMigLib;

namespace MbxMigConf
{
	public partial class Form3 : Form
	{
		/// <summary>
		/// Every wrapper here takes object and casts it to the expected type, so a wrong type
		/// throws InvalidCastException at the cast. A null passes through reference casts and fails
		/// later on member access with NullReferenceException. NoInlining keeps each wrapper as its
		/// own call frame.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object heeCdseeips8ZAkY6Yl(object e, object o)
		{
			return ((SQLite)e).GetAcceptedDomainDetail((string)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CCAyDOemjm8kufVBsRF(object e)
		{
			return ((AcceptedDomainDetailItem)e).UsageLocation;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AMjRIWePmojBCkUYQKA(object e, object o, object p, object @as, bool bt, bool bu)
		{
			return ((MbxMigOperations)e).SetUsageLocation((string)o, (string)p, (string)@as, bt, bu);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object RyidkMew71dvTbVf2Hp(object e)
		{
			return ((AcceptedDomainDetailItem)e).DefaultUserLicense;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool yg06eDeYWIiTsIHhwC6(object e, object o, object p, object @as, bool bt, bool bu)
		{
			return ((MbxMigOperations)e).SetUserDefaultLicense((string)o, (string)p, (string)@as, bt, bu);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void H5nRqjeMfbhl6XsW7sa(object e)
		{
			((System.Windows.Forms.Timer)e).Stop();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool vo6fAceCo558uYlokeZ(object e)
		{
			// This is false both before Start and after the thread has ended, so it cannot tell
			// those two states apart.
			return ((Thread)e).IsAlive;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object KmwNhYesvgIDM88AKoc(object e)
		{
			return ((ComboBox.ObjectCollection)e).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SNRdAQev4u4bV9wE3B3(object e)
		{
			// Current is valid only after MoveNext has returned true. If the collection changes
			// during enumeration, the next MoveNext throws.
			return ((IEnumerator)e).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool d4naDoeHcdFlPICnAil(object e)
		{
			return ((IEnumerator)e).MoveNext();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void wiHRLOeV5HFZMkRBXsT(object e)
		{
			((IDisposable)e).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ihl8SyeNDR8Ymx2iO9o(object e)
		{
			return ((Control)e).Focus();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool tVIYM2eiXqkIJ3Py4yT(object e, object o)
		{
			// The second argument is a regular expression, not literal text, so characters such as
			// '.' or '+' in it are special. A null input or pattern throws ArgumentNullException.
			return Regex.IsMatch((string)e, (string)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult tZmKV1e5PJwVANUsBIY(object e)
		{
			// Blocks until the operator dismisses the box, and must run on the UI thread.
			return MessageBox.Show((string)e);
		}

		/// <summary>
		/// A negative start throws ArgumentOutOfRangeException. Set the start before the length so
		/// the selection ends where intended.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void G5T3fEeOg6cKeLRGo3a(object e, int o)
		{
			((TextBoxBase)e).SelectionStart = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int OjiVN4eDA3YEOpnf1YI(object e)
		{
			// A null string throws NullReferenceException here.
			return ((string)e).Length;
		}

		/// <summary>
		/// A negative length throws ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void nBUe5ceE940g26Iy0Ad(object e, int o)
		{
			((TextBoxBase)e).SelectionLength = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void XA5WYDenfDQIog9DRZB(object e, object o)
		{
			((MoveParameters)e).BadItemLimit = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void MHoyZYeLpTwD3HsJrAI(object e, object o)
		{
			((MoveParameters)e).LargeItemLimit = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WBti3Xe3uXoY72iY6WU(object e, bool o)
		{
			((MoveParameters)e).AllowLargeItems = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Poq51heILiERP5xPp7j(object e, object o)
		{
			((MoveParameters)e).Priority = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ODPOxjejNuhiycPjTv2(object e, bool o)
		{
			((MoveParameters)e).ForceOffline = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WQexoqege8DxwPuV7Qg(object e, bool o)
		{
			((MoveParameters)e).ChangePasswordAtNextLogon = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void O2ERDlexXmXORImJjbX(object e, object o)
		{
			((MoveParameters)e).ArchiveDatabase = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MafOhyecFGrRN7QmBJO(object e)
		{
			return ((DateTimePicker)e).Checked;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime bpyCMYeQVvIG1q2m5pR(object e)
		{
			return ((DateTimePicker)e).Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void uFkSHceGbXY0eoyhkka(object e, DateTime o)
		{
			((MoveParameters)e).StartAfter = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime uAQN5aefScggWj0MZLQ(object e)
		{
			// Parsing uses the current culture, so the same text can give a different date on
			// another machine. A null string returns DateTime.MinValue, and unparseable text
			// throws FormatException.
			return Convert.ToDateTime((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FPSAxWeWlOaK8rvHWDS(object e, DateTime o)
		{
			((MoveParameters)e).CompleteAfter = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool d1SQVAe4K0Ajj9x9kOi(object e, object o, object p)
		{
			return ((SQLite)e).MailboxExists((string)o, (string)p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult zyq1MNeUt3lSO17Uchn(object e, object o, MessageBoxButtons p, MessageBoxIcon @as)
		{
			// Returns the button the operator chose, so callers branch on it.
			return MessageBox.Show((string)e, (string)o, p, @as);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void pD2iLqe0mPbXjt5BNku(object e)
		{
			((ListView.ListViewItemCollection)e).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int W59lFVeTQeQNTp2VaXI(object e)
		{
			return ((RegistryValues)e).SourceServerType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point PRj27WeaF9SixYCuXCQ(object e)
		{
			return ((MouseEventArgs)e).Location;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object jx1Uibeoyqw1N7x1ASm(object e, Point o)
		{
			// The point must be in the list's client coordinates, such as a mouse event location
			// or the result of PointToClient.
			return ((ListView)e).HitTest(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object PJYxOPepMHTaBUWu0bQ(object e)
		{
			// This is null when the point is not over a subitem.
			return ((ListViewHitTestInfo)e).SubItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object LMiKI8eX1Pk8rdHe8pa(object e)
		{
			// This is null when the point is not over any row.
			return ((ListViewHitTestInfo)e).Item;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color vH9mI2ebQsIiVUDpYhm(object e)
		{
			return ((ListViewItem.ListViewSubItem)e).ForeColor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool SpWPGQelUFv8LfiYdKq(Color e, Color o)
		{
			// Color equality also compares name and known-colour state, not just ARGB, so
			// Color.Red and Color.FromArgb(255, 255, 0, 0) compare unequal.
			return e == o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ebj47Je2elNndW5Bv2w()
		{
			return Cursors.Hand;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void kvuIATehK3D5Oiq6pJg(object e, object o)
		{
			((Control)e).Cursor = (Cursor)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FFmmUheFBPPv4j28PCg()
		{
			return Cursors.Default;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object d0aKkUeyBRCyyLRpkhf(object e)
		{
			return ((ListView)e).SelectedItems;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int xeSoQ9eqMqZcVOTyhnI(object e)
		{
			return ((ListView.SelectedListViewItemCollection)e).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point IK7ALFer3QpBZqaw9Aj()
		{
			return Control.MousePosition;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point pxbiBMetKnoyTaRQT8Q(object e, Point o)
		{
			// Control.MousePosition is in screen coordinates, so it has to be converted before
			// HitTest.
			return ((Control)e).PointToClient(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int coUvoLeZc2l7ypFbcnY(object e, object o)
		{
			// Returns -1 when the subitem is not in this row.
			return ((ListViewItem.ListViewSubItemCollection)e).IndexOf((ListViewItem.ListViewSubItem)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object iooUQjeuLBH63LCmTYZ(object e, int o)
		{
			// An index at or beyond Count throws ArgumentOutOfRangeException, so check Count
			// first.
			return ((ListView.SelectedListViewItemCollection)e)[o];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object hF0dhwezbIlTNHAD8I2(object e)
		{
			return ((ListViewItem.ListViewSubItem)e).Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Jk8VScm7KX0LgASxgC1(object e, bool o)
		{
			// The clipboard needs an STA thread. Passing true keeps the data on the clipboard
			// after the process exits.
			Clipboard.SetDataObject(e, o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object Ra2dXrm9YR1EGnUnNhm(object e)
		{
			return ((ListViewItem)e).Tag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UOiyoImkpaAq31At0se(object e, bool o)
		{
			((Form)e).MaximizeBox = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Oy9NbvmRjuiUHHQ0iUl(object e, FormStartPosition o)
		{
			((Form)e).StartPosition = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult qRwnSamAEPBUSD2qkTG(object e)
		{
			// This blocks until the form closes. The form is not disposed automatically
			// afterwards.
			return ((Form)e).ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object uMwEw1mKkqIIugirgcN()
		{
			return Cursors.WaitCursor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BapIggm8uM1Yk57Aoc7(object e)
		{
			// The wait cursor is reset the next time the message loop processes input, so it lasts
			// only while work stays on the UI thread.
			Cursor.Current = (Cursor)e;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object bAB9MXm6IVTd6cOIU5g(object e)
		{
			return ((RegistryValues)e).SourceExchange;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object HKZcM4mSHTVQlvt0t6u(object e)
		{
			return ((RegistryValues)e).SourceExchangeAdmin;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object gFcfeAmBZ2HX8I0g4od(object e)
		{
			return ((RegistryValues)e).SourceExchangeAdminPwd;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool hPCdMvmdaMv0TfpDU83(object e)
		{
			return ((Control)e).Visible;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void voeh14m1rcE5qPDpVIh(object e, Util.Effect effect, int msec, int angle)
		{
			// The duration is given in milliseconds.
			Util.Animate((Control)e, effect, msec, angle);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void tIQ0GpmJZmC9RDu7VwK(object e, object o)
		{
			((ListControl)e).DataSource = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void n3KylqmeTkBxWowJ3Zc(object e, SelectionMode o)
		{
			((ListBox)e).SelectionMode = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object eTHN0ummKkddnWeLxL3(object e)
		{
			// This is null when nothing is selected.
			return ((ListControl)e).SelectedValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CPJuYmmPW3oRKQeKvZD(object e)
		{
			return ((ListBox)e).SelectedIndices;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object A8gYOumw66JwdfjTN0W(object e)
		{
			return ((ListBox.SelectedIndexCollection)e).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object BE5tJbmYn6UUlymfoYx(object e)
		{
			return ((ListBox)e).Items;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object iTAk6TmMmkFpuRCQ9i0(object e, int o)
		{
			// The index must be below the item count, or ArgumentOutOfRangeException is thrown.
			return ((ListBox.ObjectCollection)e)[o];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object Q286gTmC5HmLcCPetEk(object e, object o, StringSplitOptions p)
		{
			// With RemoveEmptyEntries, consecutive separators produce no empty strings. For
			// example, "a;;b" split on ";" gives two items, not three.
			return ((string)e).Split((string[])o, p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int JoCg3Wms906Ahf2hkM1(object e)
		{
			return ((SQLite)e).GetTotalMailboxCount();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type PLbIkKmvOPXNUa1nC9F(Guid e)
		{
			// This only maps the CLSID to a type. If the class is not registered, the failure
			// shows up when an instance is created.
			return Marshal.GetTypeFromCLSID(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object p5HxqWmHYy5pkt136xQ(Type e)
		{
			// For a COM type this creates the object. It throws COMException when the class is not
			// registered.
			return Activator.CreateInstance(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object KWGDXomVtqlCEo5dUX3(object e)
		{
			return ((RegistryValues)e).GUID;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool M4J2aTmNa93BhVihmor(short e)
		{
			// Any nonzero short gives true, so both -1 and 1 from the licensing flags read as
			// true, and only 0 reads as false.
			return Convert.ToBoolean(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short zxAOA8mispEuNyy3SNL(object e)
		{
			// The licensing flags come back as short, not bool, and are meant to go through the
			// Convert.ToBoolean wrapper above.
			return ((ILicensing)e).IsDemoLicense;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short Y2JvC8m5iXOy1EhTYse(object e)
		{
			return ((ILicensing)e).IsDemoExpired;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short enqtx3mOUysNnj1hVZG(object e)
		{
			return ((ILicensing)e).DemoExpiredRemainingDays;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short c3o27RmD1FJDvs959Nd(object e)
		{
			return ((ILicensing)e).IsLocallyActivated;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short p1vMVemEugTZ3nFerSY(object e)
		{
			return ((ILicensing)e).IsMigrationEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int Me8498mnCve3V0kfwYc(object e)
		{
			return ((ILicensing)e).MigrationUsers;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object R31GeSmLyAGCi6D8ljj(object e, object o)
		{
			// Only one argument is supplied, so the format may use only {0}. {1} or higher throws
			// FormatException.
			return string.Format((string)e, o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void KOm7h9m3YeO2jlPRjfp(object e, object o)
		{
			((BatchParameters)e).BadItemLimit = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void WgQ2ALmIELTtddhw8Mu(object e, object o)
		{
			((BatchParameters)e).LargeItemLimit = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void XxjQ4DmjcJIQtTOTvSR(object e, bool o)
		{
			((BatchParameters)e).AutoStart = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void qXQXv3mgV05CSHjv2PU(object e, object o)
		{
			((BatchParameters)e).AutoRetryCount = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AjM32Mmx3aViB1lDavY(object e, bool o)
		{
			((BatchParameters)e).AutoComplete = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UDGrqamcC1VFWXDaCPR(object e, bool o)
		{
			((BatchParameters)e).ChangePasswordAtNextLogon = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Fc7AuGmQT1P3BWiFsXN(object e, object o)
		{
			((BatchParameters)e).MaxMigrations = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CTIy6PmGw14WXhW2Wtf(object e, object o)
		{
			((BatchParameters)e).IncrementalSyncs = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GNxBPZmfB5gWBeDrUe2(object e, object o)
		{
			((BatchParameters)e).ArchiveDatabase = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LuQGnPmWxtq1NscByPI(object e, DateTime o)
		{
			((BatchParameters)e).StartAfter = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void v7wZMTm4qA2DqI1v0Sx(object e, DateTime o)
		{
			((BatchParameters)e).CompleteAfter = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object zfP9qcmUR9omIgYYuxQ(object e)
		{
			return ((ListView.ListViewItemCollection)e).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int mLhWxdm0OChJCITALAP(object e, object o, object p, int @as, object bt, object bu)
		{
			// Returns the int result of CreateBatch to the caller.
			return ((SQLite)e).CreateBatch((string)o, (string)p, @as, (string)bt, (string)bu);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void IwO32dmTiSQAlerGtrG(object e, DialogResult o)
		{
			((Form)e).DialogResult = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void eiCWu5maxHKDxNcWE6s(object e)
		{
			((Form)e).Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LobF5PmouicVAJ8bERL(object e, object o)
		{
			((FileDialog)e).InitialDirectory = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void gNyPcLmpk6mTPxHk7of(object e, object o)
		{
			((FileDialog)e).Filter = (string)o;
		}

		/// <summary>
		/// The filter index counts from 1, not 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FJpIsKmXOMfqRO6nH2R(object e, int o)
		{
			((FileDialog)e).FilterIndex = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void gGFElumbvFgCnjxrZFL(object e, bool o)
		{
			((FileDialog)e).RestoreDirectory = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult akG7cpmlWv6ln7I1Uby(object e)
		{
			// Blocks until the operator confirms or cancels. Read FileName only when the result is
			// OK.
			return ((CommonDialog)e).ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FKVqGnm2OO4emQkYqCK(object e)
		{
			return ((FileDialog)e).FileName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TSR9rWmhalpbtATOAWp(object e)
		{
			// The file is opened read-only, and the caller owns and must dispose the returned
			// stream.
			return ((OpenFileDialog)e).OpenFile();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object s2WeCDmFoK4Ghx1q7LZ(object e)
		{
			// Reads from the current position to the end, so a reader that has already been read
			// from returns only the rest.
			return ((TextReader)e).ReadToEnd();
		}

		/// <summary>
		/// Passing true also releases managed resources, so the form must not be used afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EG2NI7myEMI7jr29his(object e, bool o)
		{
			((Form3)e).Dispose(o);
		}

		/// <summary>
		/// Each SuspendLayout needs a matching ResumeLayout, or layout stays suspended.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void iwxPSFmqVadVnjRBjQk(object e)
		{
			((Control)e).SuspendLayout();
		}

		/// <summary>
		/// Each BeginInit needs a matching EndInit before the control is used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void dmMSOQmrY16VFx4qktK(object e)
		{
			((ISupportInitialize)e).BeginInit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UOs071mt0t35SyPdTx9(object e)
		{
			((Control)e).SuspendLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Fd6l8amZ91YOwmdg4g3(object e, object o)
		{
			((Control)e).Name = (string)o;
		}
	}
}

/*
 * Hosts the native comctl32 IP address window inside a Windows Forms Control. The constructor
 * registers the internet common-control classes and stores success in InternalParam.InitDone, a
 * flag that all IpTextBox2 instances share. CreateParams switches the window class to
 * SysIPAddress32 only while that flag is set. Members send IPM_ messages through WndProc for the
 * native window to answer, and they fall back to a default or do nothing when the flag is false.
 * Reflected field-change notifications become FieldChanged events.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.ComponentModel;

namespace FenveLia.IncProp.Common.Controls
{
	/// <summary>
	/// IpTextBox の FieldChanged イベントを処理するメソッドを表します。
	/// </summary>
	public delegate void FieldChangedHandler( object sender, FieldChangedEventArgs e );

	/// <summary>
	/// IpTextBox の FieldChanged イベントのデータを提供します。
	/// </summary>
	public class FieldChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Internal, so outside code can only receive these arguments; WndProc builds them from the
		/// field and value of a native field-change notification.
		/// </summary>
		internal FieldChangedEventArgs( int field, int value )
		{
			this.Field = field;
			this.Value = value;
		}

		/// <summary>
		/// フィールド番号を取得します。
		/// </summary>
		public int Field
		{
			get;
			private set;
		}

		/// <summary>
		/// フィールドに設定された数値を取得します。
		/// </summary>
		public int Value
		{
			get;
			private set;
		}
	}

	/// <summary>
	/// 初期化のステータスを保持します。
	/// </summary>
	internal static class InternalParam
	{
		static InternalParam()
		{
			InitDone = false;
		}

		/// <summary>
		/// IPv4 コントロールが初期化済みかどうかを取得します。
		/// </summary>
		public static bool InitDone
		{
			get;
			set;
		}
	}
	
	/// <summary>
	/// IPv4 コントロールを表します。
	/// </summary>
	public class IpTextBox2 : Control
	{
		/// <summary>
		/// 必須のデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// FieldChanged イベントを定義します。
		/// </summary>
		public event FieldChangedHandler FieldChanged;

		/// <summary>
		/// IpTextBox2 クラスの新しいインスタンスを初期化します。
		/// </summary>
		public IpTextBox2()
		{
			//
			// Windows.Forms Form デザイナ サポートに必要です。
			//
			InitializeComponent();
			if (!InternalParam.InitDone)
			{
				INITCOMMONCONTROLSEX icex = new INITCOMMONCONTROLSEX();
				icex.dwSize = Marshal.SizeOf( typeof( INITCOMMONCONTROLSEX ) );
				icex.dwIcc = ComCtl32.ICC_INTERNET_CLASSES;
				// The flag takes the call's result, so after a failure the next instance retries.
				// Until then, CreateParams keeps the base window and the members use their
				// fallbacks.
				InternalParam.InitDone = ComCtl32.InitCommonControlsEx( ref icex );
			}
		}

		/// <summary>
		/// コントロールクラスウィンドウのインスタンス化の際に必要とされる作成時のパラメータを取得します。
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;

                if (InternalParam.InitDone)
                {
                    cp.ClassName = "SysIPAddress32";
                    cp.Height = 23;
                    // Class styles
                    cp.ClassStyle = (int)ClsStyle.CS_DBLCLKS | (int)ClsStyle.CS_HREDRAW |
                        (int)ClsStyle.CS_GLOBALCLASS | (int)ClsStyle.CS_VREDRAW;

                    // Window styles
                    cp.Style = (int)WndStyle.WS_CHILD | (int)WndStyle.WS_TABSTOP | (int)WndStyle.WS_VISIBLE;

                    // Extended window styles
                    cp.ExStyle = (int)WndStyleEx.WS_EX_CLIENTEDGE;

                    // EX-Styleの設定
                    if (this.RightToLeft == RightToLeft.No ||
                        (this.RightToLeft == RightToLeft.Inherit && this.Parent.RightToLeft == RightToLeft.No))
                    {
                        // The three flags XORed here are all zero, so ExStyle stays just
                        // WS_EX_CLIENTEDGE; an Inherit setting defers to the parent.
                        cp.ExStyle = cp.ExStyle ^ (int)WndStyleEx.WS_EX_LEFT ^ (int)WndStyleEx.WS_EX_LTRREADING
                            ^ (int)WndStyleEx.WS_EX_RIGHTSCROLLBAR;
                    }
                    else
                    {
                        // Reached for RightToLeft.Yes or an inherited setting other than No, and
                        // adds right alignment, right-to-left reading and a left scroll bar.
                        cp.ExStyle = cp.ExStyle | (int)WndStyleEx.WS_EX_RIGHT | (int)WndStyleEx.WS_EX_RTLREADING
                            | (int)WndStyleEx.WS_EX_LEFTSCROLLBAR;
                    }
                }
				return cp;
			}
		}

		/// <summary>
		/// この IP V4 テキストボックス コントロールが空はどうかを取得します。
		/// </summary>
		[Browsable(false)]
		public bool IsBlank
		{
			get
			{
				if (!InternalParam.InitDone)
					return 0 >= Text.Length;

				// Reading Handle creates the window if needed; a nonzero msg.Result means the
				// native control found every field empty.
				Message msg = Message.Create( Handle, (int)WndMsg.IPM_ISBLANK,
				   IntPtr.Zero, IntPtr.Zero );
				WndProc( ref msg );
				return 0 < msg.Result.ToInt32();
			}
		}

		/// <summary>
		/// テキスト ボックスのテキストに表示される IP アドレスを取得または設定します。
		/// </summary>
		public IPAddress IpAddress
		{
			get
			{
				if(!InternalParam.InitDone)
					return IPAddress.None;

				int address = 0;
				// IPM_GETADDRESS writes the address through the pointer in lParam rather than
				// returning it, so a four-byte unmanaged buffer receives it.
				IntPtr ip = Marshal.AllocHGlobal( Marshal.SizeOf( typeof( int ) ) );

				Message msg = Message.Create( Handle, (int)WndMsg.IPM_GETADDRESS,
				   IntPtr.Zero, ip );
				WndProc( ref msg );
				// The native value has the first octet in its high byte, for example 0xC0A8010A
				// for 192.168.1.10. On little-endian hardware the swap gives 0x0A01A8C0, which
				// IPAddress reads low byte first.
				address = IPAddress.HostToNetworkOrder( Marshal.ReadInt32( ip ) );
				Marshal.FreeHGlobal( ip );

				// The uint cast keeps addresses with a first octet of 128 or more from becoming a
				// negative long.
				return new IPAddress( (long)(uint)address );
			}

			set
			{
				if (value.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
				{
					// The reverse of the getter: bytes 192,168,1,10 read little-endian give
					// 0x0A01A8C0, and NetworkToHostOrder yields 0xC0A8010A, the packed form passed
					// directly in lParam.
					int address = IPAddress.NetworkToHostOrder( BitConverter.ToInt32( value.GetAddressBytes(), 0 ) );
					Message msg = Message.Create( Handle, (int)WndMsg.IPM_SETADDRESS,
					   IntPtr.Zero, new IntPtr( address ) );
					WndProc( ref msg );
				}
			}
		}

		/// <summary>
		/// 使用するテキストの書体を取得または設定します。
		/// </summary>
		public override Font Font
		{
			get
			{
				return base.Font;
			}

			set { /* フォントは変更不可 */ }
		}

		/// <summary>
		/// コントロールに関連付けられたテキストを取得または設定します。
		/// </summary>
		public override string Text
		{
			get { return base.Text; }
			set
			{
				// valueをIPAddressにパースできれば格納
				IPAddress ip = IPAddress.None;
				// Text is never stored directly: only a parseable string reaches the control,
				// through IpAddress, which drops IPv6 results.
				if ( IPAddress.TryParse( value, out ip ) )
					IpAddress = ip;
			}
		}

		/// <summary>
		/// Control.Paint イベントを発生させます。
		/// </summary>
		protected override void OnPaint( PaintEventArgs pe )
		{
			base.OnPaint( pe );
		}

		/// <summary>
		/// Windows メッセージを処理します。
		/// </summary>
		/// <param name="m">Windows メッセージを表す Message オブジェクト。</param>
		protected override void WndProc( ref Message m )
		{
			// WM_NOTIFY sent to the parent is reflected back to this control offset by WM_REFLECT;
			// a notification code of IPN_FIRST is raised as FieldChanged.
			if (m.Msg == (int)WndMsg.WM_REFLECT + (int)WndMsg.WM_NOTIFY)
			{
				NMIPADDRESS nmi = (NMIPADDRESS)Marshal.PtrToStructure( m.LParam,
				   typeof( NMIPADDRESS ) );

				if (nmi.hdr.nCode == (int)WndMsg.IPN_FIRST)
					OnFieldChanged( new FieldChangedEventArgs( nmi.field, nmi.value ) );
			}
			base.WndProc( ref m );
		}

		/// <summary>
		/// すべてのIPフィールドの内容を削除します。
		/// </summary>
		public void Clear()
		{
			if (!InternalParam.InitDone)
				return;

			Message msg = Message.Create( Handle, (int)WndMsg.IPM_CLEARADDRESS,
			   IntPtr.Zero, IntPtr.Zero );

			WndProc( ref msg );
		}

		/// <summary>
		/// FieldChanged イベントを発生させます。
		/// </summary>
		/// <param name="e">イベント データを格納している FieldChangedEventArgs。</param>
		protected virtual void OnFieldChanged( FieldChangedEventArgs e)
		{
			if (FieldChanged != null)
				FieldChanged(this, e);
		}
		/// <summary>
		/// フィールドの範囲を指定します。
		/// </summary>
		/// <param name="field">フィールド番号</param>
		/// <param name="lower">範囲の下限の値</param>
		/// <param name="upper">範囲の上限の値</param>
		public void SetFieldRange(int field,int lower ,int upper)
		{
			int iRange;
			// The range is validated before the flag check, so out-of-range bounds throw even when
			// the native control is unavailable.
			iRange = MakeRange( lower, upper );
			if (InternalParam.InitDone)
			{
				Message msg = Message.Create( Handle, (int)WndMsg.IPM_SETRANGE,
				   new IntPtr( field ), new IntPtr( iRange ) );
				WndProc( ref msg );
			}
		}
		/// <summary>
		/// フィールドにフォーカスを設定します。
		/// </summary>
		/// <param name="field">フィールド番号</param>
		public void SetFieldFocus( int field )
		{
			if (InternalParam.InitDone)
			{
				Message msg = Message.Create( Handle, (int)WndMsg.IPM_SETFOCUS,
				   new IntPtr( field ), IntPtr.Zero );

				WndProc( ref msg );
			}
		}

		/// <summary>
		/// IPアドレスのフィールドの範囲から16bit整数を生成します。
		/// </summary>
		/// <param name="lower">下限の値</param>
		/// <param name="upper">上限の値</param>
		private int MakeRange(int lower, int upper)
		{
			if (lower < 0 || lower > 0XFF)
				throw new ArgumentOutOfRangeException( "lower" );

			if (upper < 0 || upper > 0XFF)
				throw new ArgumentOutOfRangeException( "upper" );

			// Upper goes in the high byte and lower in the low byte: lower 10, upper 200 gives
			// 0xC80A, which IPM_SETRANGE applies to the field given in wParam.
			return (upper << 8) | lower;
		}

	}

}

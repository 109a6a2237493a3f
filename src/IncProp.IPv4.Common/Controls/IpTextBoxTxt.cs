/*
 * Builds a TextBox subclass whose native window is replaced by the comctl32 IP address control. A
 * private static flag, separate from the one IpTextBox2 uses, records whether the internet
 * common-control classes were registered. CreateParams reads that flag to pick the SysIPAddress32
 * class, and the members check it before messaging the native window. Requests run through WndProc
 * as IPM_ messages, and WndProc also turns reflected field-change notifications into FieldChanged
 * events. IsBlank and Clear fall back to TextBox behaviour when registration failed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Net;
using System.ComponentModel;

namespace FenveLia.IncProp.Common.Controls
{
    /// <summary>
	/// IPv4 コントロールを表します。
	/// </summary>
    public class IpTextBox : TextBox
    {
        /// <summary>
        /// 必須のデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// IPv4 コントロールが初期化済みかどうか
        /// </summary>
        static bool init_done;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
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
		/// IpTextBox クラスの新しいインスタンスを初期化します。
		/// </summary>
		public IpTextBox()
        {
            //
            // Windows.Forms Form デザイナ サポートに必要です。
            //
            InitializeComponent();
            // Registration runs per class rather than per instance: once the static flag is true,
            // later constructors skip it.
            if (!init_done)
            {
                INITCOMMONCONTROLSEX icex = new INITCOMMONCONTROLSEX();
                icex.dwSize = Marshal.SizeOf(typeof(INITCOMMONCONTROLSEX));
                icex.dwIcc = ComCtl32.ICC_INTERNET_CLASSES;
                // A false result keeps the flag false, so the next constructed IpTextBox retries
                // and this one stays an ordinary TextBox window.
                init_done = ComCtl32.InitCommonControlsEx(ref icex);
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

                if (init_done)
                {
                    cp.ClassName = "SysIPAddress32";
                    cp.Height = 19;
                    // Class styles
                    cp.ClassStyle = (int)ClsStyle.CS_DBLCLKS | (int)ClsStyle.CS_HREDRAW |
                        (int)ClsStyle.CS_GLOBALCLASS | (int)ClsStyle.CS_VREDRAW;

                    // Window styles
                    cp.Style = (int)WndStyle.WS_CHILD | (int)WndStyle.WS_TABSTOP | (int)WndStyle.WS_VISIBLE;

                    // Extended window styles
                    cp.ExStyle = (int)WndStyleEx.WS_EX_CLIENTEDGE;
                    if (this.RightToLeft == RightToLeft.No ||
                        (this.RightToLeft == RightToLeft.Inherit && this.Parent.RightToLeft == RightToLeft.No))
                    {
                        // XOR with three zero-valued flags changes nothing, leaving only the
                        // client edge for left-to-right layout.
                        cp.ExStyle = cp.ExStyle ^ (int)WndStyleEx.WS_EX_LEFT ^ (int)WndStyleEx.WS_EX_LTRREADING
                            ^ (int)WndStyleEx.WS_EX_RIGHTSCROLLBAR;
                    }
                    else
                    {
                        // Reached for RightToLeft.Yes or when an inherited setting resolves to
                        // something other than No.
                        cp.ExStyle = cp.ExStyle | (int)WndStyleEx.WS_EX_RIGHT | (int)WndStyleEx.WS_EX_RTLREADING
                            | (int)WndStyleEx.WS_EX_LEFTSCROLLBAR;
                    }
                }
                return cp;
            }
        }

        /// <summary>
        /// このテキスト ボックスにマルチ ラインのテキストを格納するかどうかを示す値を取得または設定します。
        /// </summary>
        [DefaultValue(false)]
        private new bool Multiline
        {
            get
            {
                // Being private, this hiding property is reachable only inside IpTextBox; code
                // elsewhere still reaches the public TextBoxBase property.
                return base.Multiline;
            }
            set
            {
                base.Multiline = value;
            }
        }

        /// <summary>
        /// 最大文字数を取得または設定します。
        /// </summary>
        [DefaultValue(15)]
        private new int MaxLength
        {
            get
            {
                // Same private hiding as Multiline: callers outside the class keep the inherited
                // MaxLength.
                return base.MaxLength;
            }
            set
            {
                base.MaxLength = value;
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
                // Without the native control, blank means an empty Text string.
                if (!init_done)
                    return 0 >= Text.Length;

                Message msg = Message.Create(this.Handle, (int)WndMsg.IPM_ISBLANK,
                    IntPtr.Zero, IntPtr.Zero);
                WndProc(ref msg);
                // A result greater than zero means the native control reported every field empty.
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
                if (!init_done)
                    return IPAddress.None;

                int address = 0;
                // IPM_GETADDRESS stores the packed address at the pointer in lParam, so a one-int
                // buffer is allocated and freed after reading.
                IntPtr ip = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));

                Message msg = Message.Create(this.Handle, (int)WndMsg.IPM_GETADDRESS,
                   IntPtr.Zero, ip);
                WndProc(ref msg);
                address = IPAddress.HostToNetworkOrder(Marshal.ReadInt32(ip));
                Marshal.FreeHGlobal(ip);

                // Casting through uint first stops a first octet of 128 or above from producing a
                // negative long.
                return new IPAddress((long)(uint)address);
            }

            set
            {
                if (value.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    // Bytes 10,0,0,1 give 0x0100000A via BitConverter, then 0x0A000001 after
                    // NetworkToHostOrder, with the first octet in the high byte as the native
                    // control expects in lParam.
                    int address = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(value.GetAddressBytes(), 0));
                    Message msg = Message.Create( this.Handle, (int)WndMsg.IPM_SETADDRESS,
                       IntPtr.Zero, new IntPtr(address));
                    WndProc(ref msg);
                }
            }
        }

        /// <summary>
        /// テキストをコントロールに合わせて配置する際の対応付け方法の１つを表す HorizontalAlignment 値 
        /// の１つを取得または設定します。デフォルトは Center です。
        /// </summary>
        [DefaultValue(HorizontalAlignment.Center)]
        private new HorizontalAlignment TextAlign
        {
            get
            {
                // Private like Multiline, so outside code still reaches the inherited TextAlign.
                return base.TextAlign;
            }
            set
            {
                base.TextAlign = value;
            }
        }

        /// <summary>
        /// Windows メッセージを処理します。
        /// </summary>
        /// <param name="m">Windows メッセージを表す Message オブジェクト。</param>
        protected override void WndProc(ref Message m)
        {
            // Notifications the control sends to its parent arrive back here as WM_REFLECT plus
            // WM_NOTIFY. lParam points at an NMIPADDRESS, and only the IPN_FIRST code raises
            // FieldChanged.
            if (m.Msg == (int)WndMsg.WM_REFLECT + (int)WndMsg.WM_NOTIFY)
            {
                NMIPADDRESS nmi = (NMIPADDRESS)Marshal.PtrToStructure(m.LParam,
                   typeof(NMIPADDRESS));

                if (nmi.hdr.nCode == (int)WndMsg.IPN_FIRST )
                    OnFieldChanged(new FieldChangedEventArgs(nmi.field, nmi.value));
            }
            // Passing every message on lets the native control handle the IPM_ requests sent
            // through this method and fill m.Result.
            base.WndProc(ref m);
        }

        /// <summary>
        /// すべてのIPフィールドの内容を削除します。
        /// </summary>
        public new void Clear()
        {
            // Declared new, so a call through a TextBox reference runs TextBox.Clear instead.
            // Without the native control this falls back to clearing the ordinary text box,
            // whereas IpTextBox2 does nothing.
            if (!init_done)
            {
                base.Clear();
                return;
            }

            Message msg = Message.Create(this.Handle, (int)WndMsg.IPM_CLEARADDRESS,
               IntPtr.Zero, IntPtr.Zero);

            WndProc(ref msg);
        }

        /// <summary>
        /// FieldChanged イベントを発生させます。
        /// </summary>
        protected virtual void OnFieldChanged(FieldChangedEventArgs e)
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
        /// <exception cref="ArgumentOutOfRangeException">lower または upper の値が範囲外です</exception>
        public void SetFieldRange(int field, int lower, int upper)
        {
            int range;
            // Bounds are checked before the flag, so bad values throw ArgumentOutOfRangeException
            // even when the call would otherwise do nothing.
            range = MakeRange(lower, upper);
            if (init_done)
            {
                Message msg = Message.Create(this.Handle, (int)WndMsg.IPM_SETRANGE,
                   new IntPtr(field), new IntPtr(range));
                WndProc(ref msg);
            }
        }

        /// <summary>
        /// フィールドにフォーカスを設定します。
        /// </summary>
        /// <param name="field">フィールド番号</param>
        public void SetFieldFocus(int field)
        {
            if (init_done)
            {
                Message msg = Message.Create(this.Handle, (int)WndMsg.IPM_SETFOCUS,
                   new IntPtr(field), IntPtr.Zero);

                WndProc(ref msg);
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
                throw new ArgumentOutOfRangeException("lower");

            if (upper < 0 || upper > 0XFF)
                throw new ArgumentOutOfRangeException("upper");

            // Packs upper into bits 8 to 15 and lower into bits 0 to 7: lower 0, upper 127 gives
            // 0x7F00; the checks above keep each within one byte.
            return (upper << 8) | lower;
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace FenveLia.IncProp.Common.Controls
{
    /// <summary>
    /// WNDMsg列挙型は、ウィンドウメッセージ（WM_USER からの値）を規定します
    /// </summary>

    internal enum WndMsg
    {
        WM_NOTIFY = 0x004e,
        WM_USER = 0x400,
        /// <summary>
        /// WinForms adds this offset to messages it reflects back to the control that sent them.
        /// </summary>
        WM_REFLECT = 0x2000,
        IPN_FIRST = -860,
        /// <summary>
        /// The IP address control messages occupy WM_USER + 100 through WM_USER + 105.
        /// </summary>
        IPM_CLEARADDRESS = (WM_USER + 100),
        IPM_SETADDRESS = (WM_USER + 101),
        IPM_GETADDRESS = (WM_USER + 102),
        IPM_SETRANGE = (WM_USER + 103),
        IPM_SETFOCUS = (WM_USER + 104),
        IPM_ISBLANK = (WM_USER + 105),
    };

    /// <summary>
    /// WndStyleはウィンドウスタイルを規定します
    /// </summary>
    [FlagsAttribute]
    internal enum WndStyle
    {
        WS_CHILD = 0x40000000,	//WS_CHILD
        WS_TABSTOP = 0x00010000,	//WS_TABSTOP
        WS_VISIBLE = 0x10000000,    //WS_VISIBLE
    }

    /// <summary>
    /// WndStyleExは拡張ウィンドウスタイルを規定します
    /// </summary>
    [FlagsAttribute]
    internal enum WndStyleEx
    {
        WS_EX_NOPARENTNOTIFY = 0x00000004,	//WS_EX_NOPARENTNOTIFY 
        WS_EX_CLIENTEDGE = 0x00000200,      //WS_EX_CLIENTEDGE
        /// <summary>
        /// These three flags are zero, so combining them with OR or XOR changes nothing.
        /// </summary>
        WS_EX_LEFT = 0x00000000,	//WS_EX_LEFT 
        WS_EX_RIGHT = 0x00001000,	//WS_EX_RIGHT
        WS_EX_LTRREADING = 0x00000000,	//WS_EX_LTRREADING
        WS_EX_RTLREADING = 0x00002000,	//WS_EX_RTLREADING
        WS_EX_RIGHTSCROLLBAR = 0x00000000,	//WS_EX_RIGHTSCROLLBAR 
        WS_EX_LEFTSCROLLBAR = 0x00004000,	//WS_EX_LEFTSCROLLBAR
    };

    /// <summary>
    /// Field order and types must match the native NMHDR, because notifications are copied out with
    /// Marshal.PtrToStructure.
    /// </summary>
    internal struct NMHDR
    {
        public IntPtr hWndFrom;
        public UIntPtr idFrom;
        public int nCode;
    }

    /// <summary>
    /// The header must come first, followed by the field index and its value, to match the native
    /// notification layout.
    /// </summary>
    internal struct NMIPADDRESS
    {
        public NMHDR hdr;
        public int field;
        public int value;
    }

    /// <summary>
    /// ClsStyleはクラススタイルを規定します
    /// </summary>
    [FlagsAttribute]
    internal enum ClsStyle
    {
        CS_VREDRAW = 0x0001,	//CS_VREDRAW
        CS_HREDRAW = 0x0002,	//CS_HREDRAW
        CS_DBLCLKS = 0x0008,	//CS_DBLCLKS 
        CS_GLOBALCLASS = 0x4000 //CS_GLOBALCLASS
    }

    /// <summary>
	/// Windows の インターフェイス
	/// </summary>
	[StructLayout( LayoutKind.Sequential )]
    internal struct INITCOMMONCONTROLSEX
    {
        public int dwSize;				// size of this structure
        public int dwIcc;				// flags indicating which classes to be initialized
    }


	/// <summary>
	/// Provides access to the common controls initialization function.
	/// </summary>
    internal class ComCtl32 {

		/// <summary>
		/// Selects the class set that includes the IP address control.
		/// </summary>
		public const int ICC_INTERNET_CLASSES = 0x00000800;

		/// <summary>
		/// Registers the specified common control classes.
		/// </summary>
		/// <returns>true if the function was successful; otherwise, false.</returns>
		[DllImport( "comctl32", EntryPoint = "InitCommonControlsEx" )]
		public static extern bool InitCommonControlsEx(ref INITCOMMONCONTROLSEX iccex);

	}
}

/*
 * Tests the two IP box controls while they sit on a shown form, so each test has real window
 * handles. xUnit creates a new instance for each test and calls Dispose afterwards, which disposes
 * the form and its boxes. The tests check blanking and clearing, what IpAddress and Text report
 * after being set, the argument checks in SetFieldRange, that only one notification code raises
 * FieldChanged, and that IpTextBox2 keeps its font. Notifications are faked by building an
 * NMIPADDRESS block in unmanaged memory and passing it to the control's protected WndProc through
 * reflection.
 */
using System;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FenveLia.IncProp.Common.Controls;
using Xunit;

namespace FenveLia.IncProp.Common.Tests
{
    /// <summary>
    /// フォームに置いた IpTextBox と IpTextBox2 を、プログラムと同じように使って確かめます。
    /// ここでは comctl32 の代役が FALSE を返すため、コントロールは代替の分岐で動作します。
    /// </summary>
    public class IpTextBoxTests : IDisposable
    {
        private readonly Form form = new Form();
        private readonly IpTextBox box = new IpTextBox();
        private readonly IpTextBox2 box2 = new IpTextBox2();

        public IpTextBoxTests()
        {
            form.Controls.Add(box);
            form.Controls.Add(box2);
            // Showing the form creates the window handles that Notify and the handle-based members
            // need.
            form.Show();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void IsBlank_And_Clear()
        {
            Assert.True(box.IsBlank);
            box.Text = "192.168.0.1";
            Assert.False(box.IsBlank);

            box.Clear();
            Assert.True(box.IsBlank);
            Assert.Equal("", box.Text);

            box2.Clear();
            Assert.True(box2.IsBlank);
        }

        [Fact]
        public void IpAddress_Answers_None_Without_Native_Box()
        {
            box.IpAddress = IPAddress.Parse("10.1.2.3");
            box2.Text = "10.1.2.3";
            box2.Text = "not an address";

            // Both boxes report IPAddress.None even after a valid address was set, and the invalid
            // string leaves box2's text empty.
            Assert.Equal(IPAddress.None, box.IpAddress);
            Assert.Equal(IPAddress.None, box2.IpAddress);
            Assert.Equal("", box2.Text);
        }

        [Fact]
        public void SetFieldRange_Rejects_Values_Outside_A_Byte()
        {
            // A bound outside 0..255 throws, and ParamName names the bound that failed: 256 as
            // lower and -1 as upper here. The last two calls show that in-range bounds pass for
            // both controls.
            Assert.Equal("lower", Assert.Throws<ArgumentOutOfRangeException>(() => box.SetFieldRange(0, 256, 255)).ParamName);
            Assert.Equal("upper", Assert.Throws<ArgumentOutOfRangeException>(() => box.SetFieldRange(0, 0, -1)).ParamName);
            Assert.Equal("lower", Assert.Throws<ArgumentOutOfRangeException>(() => box2.SetFieldRange(1, -1, 255)).ParamName);
            Assert.Equal("upper", Assert.Throws<ArgumentOutOfRangeException>(() => box2.SetFieldRange(1, 0, 256)).ParamName);

            box.SetFieldRange(0, 0, 255);
            box2.SetFieldRange(3, 10, 20);
        }

        [Fact]
        public void FieldChanged_Is_Raised_For_IPN_FIELDCHANGED_Only()
        {
            FieldChangedEventArgs seen = null, seen2 = null;
            box.FieldChanged += (s, e) => seen = e;
            box2.FieldChanged += (s, e) => seen2 = e;

            // -861 differs from the code that FieldChanged listens for, so neither handler may run
            // and both captures stay null.
            Notify(box, -861, 1, 7);
            Notify(box2, -861, 1, 7);
            Assert.Null(seen);
            Assert.Null(seen2);

            // -860 is the code this test treats as IPN_FIELDCHANGED. The event args carry the
            // field index and value read from the NMIPADDRESS block.
            Notify(box, -860, 2, 100);
            Notify(box2, -860, 3, 255);
            Assert.Equal(2, seen.Field);
            Assert.Equal(100, seen.Value);
            Assert.Equal(3, seen2.Field);
            Assert.Equal(255, seen2.Value);
        }

        [Fact]
        public void IpTextBox2_Keeps_Its_Font()
        {
            var font = box2.Font;
            box2.Font = new System.Drawing.Font(font.FontFamily, font.Size * 2);
            // Assert.Same shows that the setter leaves the original Font object in place.
            Assert.Same(font, box2.Font);
        }

        /// <summary>
        /// 親ウィンドウから反射された WM_NOTIFY (NMIPADDRESS) をコントロールの WndProc へ渡します。
        /// </summary>
        private static void Notify(Control control, int code, int field, int value)
        {
            // On a 64-bit process this is 24 bytes: two pointers plus a 4-byte code padded to
            // pointer size. On a 32-bit process it is 12 bytes. The extra 8 bytes hold the field
            // index and the value.
            int header = 3 * IntPtr.Size; // NMHDR: hwndFrom, idFrom, code（パディング込み）
            IntPtr nmi = Marshal.AllocHGlobal(header + 8);
            try
            {
                Marshal.WriteIntPtr(nmi, 0, control.Handle);
                Marshal.WriteIntPtr(nmi, IntPtr.Size, IntPtr.Zero);
                Marshal.WriteInt32(nmi, 2 * IntPtr.Size, code);
                Marshal.WriteInt32(nmi, header, field);
                Marshal.WriteInt32(nmi, header + 4, value);

                // 0x204E is the reflected WM_NOTIFY described in the summary above, with lParam
                // pointing at the block. WndProc is protected, so it has to be called through
                // reflection.
                object[] args = { Message.Create(control.Handle, 0x2000 + 0x004e, IntPtr.Zero, nmi) };
                typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(control, args);
            }
            finally
            {
                // The block is freed as soon as WndProc returns, so the control must not keep the
                // pointer.
                Marshal.FreeHGlobal(nmi);
            }
        }
    }
}

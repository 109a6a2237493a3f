/*
 * Builds a small window that shows both IP address box variants side by side. The constructor lays
 * out and wires the controls. OnLoad seeds the starting values and field ranges. Every field edit
 * or button click then rewrites the one shared label. Field-change events from either box go to a
 * single handler, which tells the boxes apart by the sender's type name.
 */
using System;
using System.Net;
using System.Windows.Forms;
using FenveLia.IncProp.Common.Controls;

namespace FenveLia.IncProp.Common.Example
{
    /// <summary>
    /// IpTextBox と IpTextBox2 の使い方を示すフォームです。
    /// </summary>
    public class ExampleForm : Form
    {
        private readonly IpTextBox ipTextBox = new IpTextBox();
        private readonly IpTextBox2 ipTextBox2 = new IpTextBox2();
        private readonly Label label = new Label();
        private readonly Button showButton = new Button();
        private readonly Button clearButton = new Button();

        /// <summary>
        /// ExampleForm クラスの新しいインスタンスを初期化します。
        /// </summary>
        public ExampleForm()
        {
            Text = "IpTextBox Example";
            ClientSize = new System.Drawing.Size(400, 180);
            ipTextBox.SetBounds(12, 12, 150, 20);
            ipTextBox2.SetBounds(12, 40, 150, 23);
            showButton.SetBounds(12, 72, 75, 23);
            showButton.Text = "Show";
            clearButton.SetBounds(95, 72, 75, 23);
            clearButton.Text = "Clear";
            label.SetBounds(12, 104, 376, 64);
            Controls.AddRange(new Control[] { ipTextBox, ipTextBox2, showButton, clearButton, label });

            ipTextBox.FieldChanged += OnFieldChanged;
            ipTextBox2.FieldChanged += OnFieldChanged;
            showButton.Click += OnShowClick;
            clearButton.Click += OnClearClick;
        }

        /// <summary>
        /// 初期値、フィールドの範囲とフォーカスを設定します。
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Values and ranges are set here rather than in the constructor, after base.OnLoad has
            // run for the form.
            ipTextBox.IpAddress = IPAddress.Parse("192.168.0.1");
            ipTextBox2.Text = "10.0.0.1";
            // Limits field 0 of each box to 1 through 223, so a first octet of 0 or 224 and above
            // cannot be entered there.
            ipTextBox.SetFieldRange(0, 1, 223);
            ipTextBox2.SetFieldRange(0, 1, 223);
            ipTextBox.SetFieldFocus(0);
        }

        private void OnFieldChanged(object sender, FieldChangedEventArgs e)
        {
            // For example, changing field 2 of the first box to 100 shows "IpTextBox: field 2 =
            // 100".
            label.Text = string.Format("{0}: field {1} = {2}", sender.GetType().Name, e.Field, e.Value);
        }

        private void OnShowClick(object sender, EventArgs e)
        {
            label.Text = string.Format("IpTextBox: IsBlank={0}, IpAddress={1}, Text={2}\nIpTextBox2: IsBlank={3}, IpAddress={4}",
                ipTextBox.IsBlank, ipTextBox.IpAddress, ipTextBox.Text, ipTextBox2.IsBlank, ipTextBox2.IpAddress);
            // The same two-line summary is also written to standard output, so it can be read
            // outside the form.
            Console.WriteLine(label.Text);
        }

        private void OnClearClick(object sender, EventArgs e)
        {
            ipTextBox.Clear();
            ipTextBox2.Clear();
        }

        /// <summary>
        /// Windows Forms needs the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}

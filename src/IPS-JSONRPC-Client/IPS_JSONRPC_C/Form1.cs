/*
 * Builds a small window with two uses. The send button passes the address, user, password, method
 * and parameter texts to one shared IPS object and shows the text it returns. Ticking the checkbox
 * starts a one-second timer. Each tick fetches changes through that same object and appends each
 * change as a line to the list, so repeated ticks list only changes not shown before.
 */
using System;
using System.Windows.Forms;

namespace IPS_JSONRPC_C
{
    class Form1 : Form
    {
        //Ein IPS für die ganze Laufzeit, damit der Zeitstempel von Abfrage zu Abfrage erhalten bleibt
        private IPS ips = new IPS();
        private TextBox txtIP = new TextBox();
        private TextBox txtUser = new TextBox();
        private TextBox txtPassword = new TextBox();
        private TextBox txtMethod = new TextBox();
        private TextBox txtParams = new TextBox();
        private TextBox txtResult = new TextBox();
        private Button btnSend = new Button();
        private CheckBox chkChanges = new CheckBox();
        private ListBox lstChanges = new ListBox();
        private Timer timer = new Timer();

        /// <summary>
        /// All controls get fixed pixel positions here. The timer is created stopped, so nothing is
        /// polled until the checkbox is ticked.
        /// </summary>
        public Form1()
        {
            Text = "IPS JSON-RPC Client";
            ClientSize = new System.Drawing.Size(520, 450);
            // Rows are 30 pixels apart starting at y=10, so the last field sits at 130 and the
            // button follows at 160.
            AddField("IP", txtIP, 10);
            AddField("Benutzer", txtUser, 40);
            AddField("Passwort", txtPassword, 70);
            AddField("Methode", txtMethod, 100);
            AddField("Parameter", txtParams, 130);
            txtPassword.UseSystemPasswordChar = true;

            btnSend.Text = "Senden";
            btnSend.SetBounds(100, 160, 100, 25);
            btnSend.Click += btnSend_Click;
            txtResult.Multiline = true;
            txtResult.ReadOnly = true;
            txtResult.ScrollBars = ScrollBars.Vertical;
            txtResult.SetBounds(10, 195, 500, 90);

            chkChanges.Text = "Änderungen abfragen";
            chkChanges.SetBounds(10, 295, 200, 20);
            chkChanges.CheckedChanged += chkChanges_CheckedChanged;
            lstChanges.SetBounds(10, 320, 500, 120);
            timer.Interval = 1000;
            timer.Tick += timer_Tick;
            // The text fields were already added by AddField, so only the remaining controls are
            // added here.
            Controls.AddRange(new Control[] { btnSend, txtResult, chkChanges, lstChanges });
        }

        private void AddField(string name, TextBox box, int top)
        //Beschriftung und Textfeld einfügen
        {
            // The label spans x=10 to 90, ending before its box at x=100. It is placed 3 pixels
            // below the box's top edge.
            Controls.Add(new Label { Text = name, Left = 10, Top = top + 3, Width = 80 });
            box.SetBounds(100, top, 410, 20);
            Controls.Add(box);
        }

        private void btnSend_Click(object sender, EventArgs e)
        //Methode senden und Ergebnis anzeigen
        {
            // The returned text replaces the box's content. Errors come back as text starting
            // "Fehler:". An unknown method returns null, which leaves the box empty.
            txtResult.Text = ips.IPS_Request(txtIP.Text, txtUser.Text, txtPassword.Text, txtMethod.Text, txtParams.Text);
        }

        private void chkChanges_CheckedChanged(object sender, EventArgs e)
        {
            // A WinForms timer ticks on the UI thread, and the request is synchronous, so the
            // window stalls while each poll runs.
            timer.Enabled = chkChanges.Checked;
        }

        private void timer_Tick(object sender, EventArgs e)
        //Neue Änderungen abfragen und auflisten
        {
            IPS_Result[] results = ips.IPS_MessageSink(txtIP.Text, txtUser.Text, txtPassword.Text);
            // When nothing new arrives, results is null and MsValidData is false, so this check
            // must come before the loop. The list is never cleared and keeps growing.
            if (ips.MsValidData)
            {
                foreach (IPS_Result result in results)
                {
                    // The fields are separated by two spaces and the Data items by commas. For
                    // example, setting 12345 from 21.5 to 22 gives a line starting "2  12345
                    // 10603  22, True".
                    lstChanges.Items.Add(result.TimeStamp + "  " + result.SenderID + "  " + result.Message + "  " + string.Join(", ", result.Data));
                }
            }
        }
    }
}

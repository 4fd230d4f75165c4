/*
 * Entry point that opens the client window on an STA thread with visual styles.
 */
using System;
using System.Windows.Forms;

namespace IPS_JSONRPC_C
{
    static class Program
    {
        [STAThread]
        static void Main()
        //Hauptfenster starten
        {
            Application.EnableVisualStyles();
            Application.Run(new Form1());
        }
    }
}

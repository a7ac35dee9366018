namespace DuckyHunt
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Runs the message loop until this form closes, then Main returns.
            Application.Run(new Form1());
        }
    }
}

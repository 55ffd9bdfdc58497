/*
 * Entry point that runs MainFrm on a single-threaded apartment thread, passing the command-line
 * arguments through.
 */
using System;
using System.Windows.Forms;

[assembly: CLSCompliant(true)]

namespace Sage.LS1.UserAssistance
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainFrm(args));
        }
    }
}

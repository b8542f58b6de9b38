using System;

namespace HybridShell
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            App.Start();
        }
    }
}

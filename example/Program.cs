// Starts the Android host stand-in with the SolriRel app and hands the console to the person
// (commands: screen, tap ID, type ID TEXT, check ID, select ID N, item ID N, dialog N, button yes|no|neutral,
// date ID YYYY-MM-DD, gps LAT LNG, gps off, scan TEXT, back, quit).
using System;
using Android.Host;

namespace SolriRel.Example
{
    static class Program
    {
        static void Main()
        {
            AndroidHost.Start(typeof(SolriRel.App).Assembly);
            AndroidHost.RunConsole(Console.In, Console.Out);
            AndroidHost.Stop();
        }
    }
}

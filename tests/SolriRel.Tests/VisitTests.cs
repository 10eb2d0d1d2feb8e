using System;
using Android.Host;
using Xunit;

namespace SolriRel.Tests
{
    public class VisitTests
    {
        [Theory]
        [InlineData("tap btnconfirmid|tap btnendvisitid|button yes|screen")]
        [InlineData("item listView1 0|screen")]
        [InlineData("item listView1 3|screen")]
        [InlineData("tap btndutyid|screen")]
        [InlineData("tap btnsyncid|button yes|screen")]
        public void Explore(string cmds)
        {
            TestHost.Start();
            try
            {
                foreach (var c in ("gps 41.0 29.0|tap btnpoilist|item lstpoi 0|dialog 0|tap btncommitvisit|" + cmds).Split('|'))
                {
                    string s = AndroidHost.Command(c);
                    if (!c.StartsWith("gps") && !c.StartsWith("tap btnpoi") && !c.StartsWith("item lstpoi") && !c.StartsWith("dialog")) Console.WriteLine("> " + c + "\n" + s);
                }
                AndroidHost.WaitFor(() => false, 3000);
                Console.WriteLine("> later\n" + AndroidHost.Screen());
                Console.WriteLine(string.Join("|", AndroidHost.Crashes));
            }
            finally { AndroidHost.Stop(); }
        }
    }
}

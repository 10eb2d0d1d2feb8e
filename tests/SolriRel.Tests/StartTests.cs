using System.IO;
using Android.Host;
using SolriRel.Tools;
using Xunit;

namespace SolriRel.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsMainScreenAndBuildsDatabase()
        {
            TestHost.Start();
            try
            {
                Assert.IsType<MainActivity>(AndroidHost.Top);
                string screen = AndroidHost.Screen();
                Assert.Contains("Nokta Listesi", screen);
                Assert.Contains("Genel Görevler", screen);
                Assert.Contains("Veri Eşitleme", screen);

                Assert.Equal(8L, (long)TestHost.Scalar("select VER from TBLDBVER"));

                AndroidHost.Command("tap btnpoilist");
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is PoiActivity));
            }
            finally { AndroidHost.Stop(); }
        }

        // A form that closes inside a visit writes cmVisit and resets the app: the start screen
        // reloads the saved session and goes back into the visit of the same point.
        [Fact]
        public void CrashCommandVisitRestartsIntoTheVisit()
        {
            TestHost.Start();
            try
            {
                AndroidHost.Run(() =>
                {
                    App.Current.activepoi_id = 1;
                    App.Current.activepoi_description = "Merkez Market";
                    SessionValueMethods.SaveSessions();
                    App.Current.activepoi_id = -1;
                    Parameters.WriteCrashCommand(enumCrashCommand.cmVisit);
                    Parameters.ResetApp();
                });
                Assert.True(AndroidHost.WaitFor(() => AndroidHost.Top is VisitActivity));
                Assert.Equal(1, App.Current.activepoi_id);
            }
            finally { AndroidHost.Stop(); }
        }

        // Entries as the callers spell them: GPSAR_ is read by containment and returned whole,
        // GPSONEXIT only by an exact match.
        [Fact]
        public void ParameterLookups()
        {
            TestHost.Start(p => File.WriteAllText(Path.Combine(p, "parameters.xml"),
                "<NewDataSet><parameters><param>GPSAR_150</param></parameters><parameters><param>GPSONEXIT_X</param></parameters></NewDataSet>"));
            try
            {
                Assert.True(Parameters.IsParamIndexExists("GPSAR_"));
                Assert.Equal("GPSAR_150", Parameters.IsParamIndexVal("GPSAR_"));
                Assert.True(Parameters.IsParamIndexExists("ONEXIT"));
                Assert.False(Parameters.IsParamExists("GPSONEXIT"));
                Assert.False(Parameters.IsParamIndexExists("FRMORD"));
            }
            finally { AndroidHost.Stop(); }
        }
    }
}

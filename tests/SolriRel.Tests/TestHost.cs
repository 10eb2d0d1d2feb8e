using System;
using System.IO;
using System.Runtime.CompilerServices;
using Android.Host;
using Xunit;

// The host has one UI thread and the app keeps static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolriRel.Tests
{
    /// <summary>Starts the app in the Android host stand-in on a fresh Personal folder holding the sample data.</summary>
    public static class TestHost
    {
        public static string Personal { get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); } }

        public static void Start(Action<string> prepare = null)
        {
            string personal = Personal;
            if (!Path.GetFullPath(personal).StartsWith("/tmp/"))
                throw new InvalidOperationException("Tests wipe the Personal folder: run them with HOME=$(mktemp -d), not " + personal);
            AndroidHost.Stop();
            foreach (var d in Directory.GetDirectories(personal)) Directory.Delete(d, true);
            foreach (var f in Directory.GetFiles(personal)) File.Delete(f);
            foreach (var f in Directory.GetFiles(Path.Combine(RepoRoot(), "stubs", "server", "data"), "*.xml"))
                File.Copy(f, Path.Combine(personal, Path.GetFileName(f)));
            prepare?.Invoke(personal);
            AndroidHost.Start(typeof(SolriRel.App).Assembly);
        }

        // The folder holding SolriRel.csproj, above the test assembly (or, when built elsewhere, above this source file).
        static string RepoRoot([CallerFilePath] string source = "")
        {
            foreach (var start in new[] { AppDomain.CurrentDomain.BaseDirectory, Path.GetDirectoryName(source) })
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "SolriRel.csproj"))) return dir.FullName;
            throw new InvalidOperationException("no SolriRel.csproj above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}

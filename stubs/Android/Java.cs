// Stand-in for the Android host: the Java.Lang and Java.IO members of Mono.Android the app calls.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        internal bool disposed;
        public void Dispose() { Dispose(true); }
        // Disposing only flags the object: the app keeps using what it disposed (shown dialogs, added views).
        protected virtual void Dispose(bool disposing) { disposed = true; }
        public static implicit operator Object(string value) { return value == null ? null : new String(value); }
    }

    public sealed class String : Object
    {
        readonly string s;
        public String(string s) { this.s = s; }
        public override string ToString() { return s; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        internal readonly string path;
        public File(string path) { this.path = path; }
        public File(File parent, string child) { path = System.IO.Path.Combine(parent.path, child); }
        public bool Exists() { return System.IO.File.Exists(path) || System.IO.Directory.Exists(path); }
        public bool Mkdirs() { if (Exists()) return false; System.IO.Directory.CreateDirectory(path); return true; }
        public bool CreateNewFile() { if (Exists()) return false; System.IO.File.WriteAllBytes(path, new byte[0]); return true; }
        public bool SetWritable(bool writable, bool ownerOnly) { return Exists(); }
    }
}

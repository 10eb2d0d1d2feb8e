// Stand-in for the Android host: small Mono.Android types the app calls (Android.Net, Android.OS, Android.Provider,
// Android.Runtime, Android.Text, Android.Util, Android.Locations, Android.Content.PM, Android.Content.Res).
using System;
using System.Collections.Generic;
using Android.Host;

namespace Android.Net
{
    public class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        internal readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) { return new Uri(uriString); }
        public static Uri FromFile(Java.IO.File file) { return new Uri("file://" + file.path); }
        internal string FilePath { get { return text.StartsWith("file://") ? text.Substring(7) : null; } }
        public override string ToString() { return text; }
    }
}

namespace Android.OS
{
    public interface IParcelable { }
    public sealed class Bundle : Java.Lang.Object { }
}

namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
        public sealed class Images : Java.Lang.Object
        {
            public sealed class Media : Java.Lang.Object
            {
                public static Android.Graphics.Bitmap GetBitmap(Android.Content.ContentResolver cr, Android.Net.Uri url)
                {
                    string path = url.FilePath;
                    if (path == null || !System.IO.File.Exists(path)) throw new System.IO.FileNotFoundException("No content at " + url);
                    byte[] data = System.IO.File.ReadAllBytes(path);
                    return Android.Graphics.BitmapFactory.DecodeByteArray(data, 0, data.Length);
                }
            }
        }
    }
}

namespace Android.Provider
{
    public sealed class Settings : Java.Lang.Object
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Text
{
    public enum InputTypes { ClassNumber = 2 }
    public class AfterTextChangedEventArgs : EventArgs { }
}

namespace Android.Util
{
    public enum ComplexUnitType { Sp = 2 }
}

namespace Android.Locations
{
    public class Address : Java.Lang.Object
    {
        readonly List<string> lines;
        internal Address(List<string> lines) { this.lines = lines; }
        public int MaxAddressLineIndex { get { return lines.Count - 1; } }
        public string GetAddressLine(int index) { return index < lines.Count ? lines[index] : null; }
    }

    public class Geocoder : Java.Lang.Object
    {
        public Geocoder(Android.Content.Context context) { }
        // There is no geocoding service here: no address is known for any position.
        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) { return new List<Address>(); }
    }

    public enum Availability { Available = 2 }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras);
    }

    public class Location : Java.Lang.Object
    {
        internal Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }

    // The device's one location provider: the person turns it on and off and sets its fix (gps LAT LNG, gps off).
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        readonly List<ILocationListener> listeners = new List<ILocationListener>();
        internal bool enabled = true;
        internal Location fix;

        /// <summary>
        /// The provider name is ignored here, so every provider reports the one on/off state,
        /// unlike Android, which tracks each provider separately.
        /// </summary>
        public bool IsProviderEnabled(string provider) { return enabled; }
        public Location GetLastKnownLocation(string provider) { return fix; }
        /// <summary>
        /// minTime and minDistance are ignored: every fix the host sets reaches each registered
        /// listener.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (listeners) if (!listeners.Contains(listener)) listeners.Add(listener);
            if (enabled && fix != null) AndroidHost.Post(() => listener.OnLocationChanged(fix));
        }
        public void RemoveUpdates(ILocationListener listener) { lock (listeners) listeners.Remove(listener); }

        internal void Set(bool on, Location newFix)
        {
            bool was = enabled;
            enabled = on;
            if (newFix != null) fix = newFix;
            ILocationListener[] ls;
            lock (listeners) ls = listeners.ToArray();
            foreach (var l in ls)
            {
                if (was != on) { if (on) l.OnProviderEnabled(GpsProvider); else l.OnProviderDisabled(GpsProvider); }
                if (on && newFix != null) l.OnLocationChanged(newFix);
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags] public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80 }
    public enum ScreenOrientation { Portrait = 1 }
    [Flags] public enum PackageInfoFlags { MatchDefaultOnly = 0x10000 }
    public class ResolveInfo : Java.Lang.Object { }

    public class PackageManager : Java.Lang.Object
    {
        // The host has a camera (the image capture intent) and opens ACTION_VIEW/GET_CONTENT intents; nothing else.
        public IList<ResolveInfo> QueryIntentActivities(Android.Content.Intent intent, PackageInfoFlags flags)
        {
            var list = new List<ResolveInfo>();
            // The flags argument is ignored.
            if (AndroidHost.Handles(intent)) list.Add(new ResolveInfo());
            return list;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) { return new Android.Graphics.Drawables.Drawable(AppResources.Drawable(id)); }
    }
}

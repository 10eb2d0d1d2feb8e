// Stand-in for the SignatureCapture.Library control (the app's customised fork) as the app calls it: strokes are
// kept as point lists and saved as a real PNG image.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace SignatureCapture.Library
{
    public class SignatureCaptureView : View
    {
        internal const int Width = 200, Height = 100;
        internal Bitmap existing;
        public SignatureCaptureView(Context context) : base(context) { }
        public Color BackgroundColor { get; set; } = Color.White;
        public Color StrokeColor { get; set; } = Color.Black;
        public float StrokeWidth { get; set; } = 2;
        // Each stroke is a list of (x, y) points on the pad.
        public List<object> AllPaths { get; } = new List<object>();
        public void ClearCanvas() { AllPaths.Clear(); existing = null; }

        // The saved image file (a name in the Personal folder, or a path) is shown on the pad.
        public void SetExistingImage(string data)
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), data);
            byte[] bytes = File.ReadAllBytes(path);
            existing = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
        }

        // The person draws a stroke across the pad.
        internal void Draw(List<int[]> points) { AllPaths.Add(points); }

        internal Bitmap Render()
        {
            var px = new int[Width * Height];
            for (int i = 0; i < px.Length; i++) px[i] = BackgroundColor.argb;
            if (existing != null)
                for (int y = 0; y < Math.Min(Height, existing.height); y++)
                    for (int x = 0; x < Math.Min(Width, existing.width); x++) px[y * Width + x] = existing.px[y * existing.width + x];
            int r = Math.Max(0, (int)StrokeWidth / 2);
            foreach (List<int[]> stroke in AllPaths)
                for (int k = 1; k < stroke.Count; k++)
                {
                    int[] a = stroke[k - 1], b = stroke[k];
                    int steps = Math.Max(Math.Abs(b[0] - a[0]), Math.Abs(b[1] - a[1])) + 1;
                    for (int s = 0; s <= steps; s++)
                    {
                        int cx = a[0] + (b[0] - a[0]) * s / steps, cy = a[1] + (b[1] - a[1]) * s / steps;
                        for (int dy = -r; dy <= r; dy++)
                            for (int dx = -r; dx <= r; dx++)
                            {
                                int x = cx + dx, y = cy + dy;
                                if (x >= 0 && y >= 0 && x < Width && y < Height) px[y * Width + x] = StrokeColor.argb;
                            }
                    }
                }
            return new Bitmap(Width, Height, px);
        }
    }

    public static class SignatureCaptureUtils
    {
        // Writes the pad as an image to folderName/fileName; false when it cannot be written.
        public static bool SaveToPicturesFolder(Context context, SignatureCaptureView capture, string folderName, string fileName)
        {
            try
            {
                Directory.CreateDirectory(folderName);
                using (var f = new FileStream(System.IO.Path.Combine(folderName, fileName), FileMode.Create))
                    return capture.Render().Compress(Bitmap.CompressFormat.Png, 100, f);
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }
    }
}

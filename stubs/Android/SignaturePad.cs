// Stand-in for SignaturePad (Xamarin.Controls), so that the app builds and runs on this machine without Android.
// Only the types and members that the app uses. The pad records the strokes drawn on it (StandIn.Hardware.Sign)
// and paints them into a bitmap of its own size.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Controls
{
    public class SignaturePadView : global::Android.Widget.RelativeLayout
    {
        static readonly List<WeakReference<SignaturePadView>> Pads = new List<WeakReference<SignaturePadView>>();

        readonly List<PointF[]> _strokes = new List<PointF[]>();

        public SignaturePadView(Context context) : base(context)
        {
            lock (Pads)
            {
                Pads.RemoveAll(p => !p.TryGetTarget(out _));
                Pads.Add(new WeakReference<SignaturePadView>(this));
            }
        }

        // Strokes are about 3 px wide.
        const int StrokeRadius = 1;

        public bool IsBlank => _strokes.Count == 0;

        // A bitmap of the pad's size: the fill colour with the strokes drawn over it.
        public Bitmap GetImage(Color strokeColor, Color fillColor, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            var bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            var pixels = bitmap.Pixels;
            Array.Fill(pixels, fillColor.ToArgb());
            var radius = StrokeRadius;
            foreach (var stroke in _strokes)
            {
                for (var i = 0; i < stroke.Length; i++)
                {
                    var from = stroke[i];
                    var to = stroke[Math.Min(i + 1, stroke.Length - 1)];
                    var steps = (int)Math.Ceiling(Math.Max(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y))) + 1;
                    for (var s = 0; s <= steps; s++)
                    {
                        var cx = (int)Math.Round(from.X + (to.X - from.X) * s / steps);
                        var cy = (int)Math.Round(from.Y + (to.Y - from.Y) * s / steps);
                        for (var y = cy - radius; y <= cy + radius; y++)
                        {
                            for (var x = cx - radius; x <= cx + radius; x++)
                            {
                                if (x >= 0 && x < bitmap.Width && y >= 0 && y < bitmap.Height)
                                {
                                    pixels[y * bitmap.Width + x] = strokeColor.ToArgb();
                                }
                            }
                        }
                    }
                }
            }
            return bitmap;
        }

        public void Clear()
        {
            _strokes.Clear();
        }

        // The user's finger across the pad: a wave through its middle, from one side to the other.
        internal void DrawStroke()
        {
            var points = new PointF[40];
            for (var i = 0; i < points.Length; i++)
            {
                var t = i / (float)(points.Length - 1);
                points[i] = new PointF(Width * (0.1f + 0.8f * t), Height * (0.5f - 0.25f * (float)Math.Sin(t * 3 * Math.PI)));
            }
            _strokes.Add(points);
        }

        // The pad on screen: the newest one that is shown.
        internal static SignaturePadView OnScreen()
        {
            lock (Pads)
            {
                for (var i = Pads.Count - 1; i >= 0; i--)
                {
                    if (Pads[i].TryGetTarget(out var pad) && StandIn.Main.IsShown(pad))
                    {
                        return pad;
                    }
                }
            }
            return null;
        }

        struct PointF
        {
            public PointF(float x, float y) { X = x; Y = y; }
            public float X;
            public float Y;
        }
    }
}

// Stand-in for SignaturePad.Forms (not available here): a signature pad that keeps the strokes the user
// draws (the phone stand-in calls AddStroke/Clear) and renders them to a real PNG/JPEG with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad
{
    /// <summary>The pad's size when the layout gives none (the stand-in lays nothing out).</summary>
    public static class SignaturePadDefaults
    {
        public const float Width = 300;
        public const float Height = 150;
    }
}

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    public class SignaturePadView : View
    {
        readonly List<(float X, float Y)[]> strokes = new List<(float X, float Y)[]>();

        public Color StrokeColor { get => Get(Color.Black); set => Set(value); }
        public float StrokeWidth { get => Get(2f); set => Set(value); }
        public string CaptionText { get => Get<string>(); set => Set(value); }
        /// <summary>
        /// These three are plain properties here, and nothing is drawn on screen;
        /// SignaturePad.Forms shows the pad with a caption, a prompt and a clear label that these
        /// settings style.
        /// </summary>
        public Color CaptionTextColor { get; set; } = Color.Default;
        public double CaptionFontSize { get; set; }
        public double PromptFontSize { get; set; }

        /// <summary>True while nothing has been drawn.</summary>
        public bool IsBlank => strokes.Count == 0;

        /// <summary>What the user's finger does: one stroke through these points (pad coordinates).</summary>
        public void AddStroke(IEnumerable<(float X, float Y)> points)
        {
            var line = points.ToArray();
            if (line.Length == 0) return;
            strokes.Add(line);
            OnPropertyChanged(nameof(IsBlank));
        }

        public void Clear()
        {
            strokes.Clear();
            OnPropertyChanged(nameof(IsBlank));
        }

        /// <summary>The signature as an image, or null when nothing was drawn.</summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor,
            float scale = 1f, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (IsBlank) return Task.FromResult<Stream>(null);
            if (scale <= 0) scale = 1f;
            float pad = Math.Max(StrokeWidth, 1f);
            var all = strokes.SelectMany(s => s).ToList();
            float left, top, right, bottom;
            if (shouldCrop)
            {
                left = all.Min(p => p.X) - pad; top = all.Min(p => p.Y) - pad;
                right = all.Max(p => p.X) + pad; bottom = all.Max(p => p.Y) + pad;
            }
            else
            {
                left = 0; top = 0;
                right = Math.Max(WidthRequest > 0 ? (float)WidthRequest : SignaturePad.SignaturePadDefaults.Width, all.Max(p => p.X) + pad);
                bottom = Math.Max(HeightRequest > 0 ? (float)HeightRequest : SignaturePad.SignaturePadDefaults.Height, all.Max(p => p.Y) + pad);
            }
            int width = Math.Max(1, (int)Math.Ceiling((right - left) * scale));
            int height = Math.Max(1, (int)Math.Ceiling((bottom - top) * scale));

            using (var surface = SKSurface.Create(new SKImageInfo(width, height)))
            using (var paint = new SKPaint
            {
                Color = ToSk(strokeColor.IsDefault ? StrokeColor : strokeColor),
                StrokeWidth = StrokeWidth * scale,
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
            })
            {
                var canvas = surface.Canvas;
                canvas.Clear(fillColor.IsDefault ? SKColors.Transparent : ToSk(fillColor));
                canvas.Scale(scale);
                canvas.Translate(-left, -top);
                foreach (var line in strokes)
                {
                    if (line.Length == 1) canvas.DrawPoint(line[0].X, line[0].Y, paint);
                    else canvas.DrawPoints(SKPointMode.Polygon, line.Select(p => new SKPoint(p.X, p.Y)).ToArray(), paint);
                }
                using (var image = surface.Snapshot())
                using (var data = image.Encode(format == SignatureImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 100))
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
            }
        }

        static SKColor ToSk(Color c)
            => new SKColor((byte)Math.Round(c.R * 255), (byte)Math.Round(c.G * 255), (byte)Math.Round(c.B * 255), (byte)Math.Round(c.A * 255));
    }
}

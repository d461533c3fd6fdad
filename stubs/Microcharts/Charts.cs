// Stand-in for Microcharts (not served by any registry here): bar and pie charts drawn with SkiaSharp, and the
// Forms ChartView, whose ToString gives a one-line summary of the chart for a text screen.
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;

namespace Microcharts
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public class ChartEntry
    {
        public ChartEntry(float value) => Value = value;

        public float Value { get; }

        public string Label { get; set; }

        public string ValueLabel { get; set; }

        public SKColor Color { get; set; } = SKColors.Black;

        public SKColor TextColor { get; set; } = SKColors.Gray;

        public SKColor ValueLabelColor { get; set; } = SKColors.Black;
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = new ChartEntry[0];

        public float LabelTextSize { get; set; } = 16;

        public SKColor LabelColor { get; set; } = SKColors.Gray;

        public void Draw(SKCanvas canvas, int width, int height)
        {
            // The stub always clears to white, unlike Microcharts, where the background comes from
            // the chart's BackgroundColor property.
            canvas.Clear(SKColors.White);
            if (Entries.Any())
            {
                DrawContent(canvas, width, height);
            }
        }

        protected abstract void DrawContent(SKCanvas canvas, int width, int height);

        protected SKPaint TextPaint(SKColor color) => new SKPaint { Color = color, TextSize = LabelTextSize, IsAntialias = true };

        public override string ToString() =>
            GetType().Name + ": " + string.Join(", ", Entries.Select(e => $"{e.Label}={e.ValueLabel ?? e.Value.ToString()}"));
    }

    public class BarChart : Chart
    {
        public Orientation LabelOrientation { get; set; }

        public Orientation ValueLabelOrientation { get; set; }

        protected override void DrawContent(SKCanvas canvas, int width, int height)
        {
            var entries = Entries.ToList();
            float max = Math.Max(1, entries.Max(e => e.Value));
            float slot = (float)width / entries.Count;
            float top = LabelTextSize * 2, bottom = height - LabelTextSize * 2;
            for (int i = 0; i < entries.Count; i++)
            {
                var entry = entries[i];
                float x = i * slot + slot * 0.1f, barTop = bottom - (bottom - top) * entry.Value / max;
                using (var bar = new SKPaint { Color = entry.Color, Style = SKPaintStyle.Fill })
                using (var label = TextPaint(entry.TextColor))
                using (var value = TextPaint(entry.ValueLabelColor))
                {
                    canvas.DrawRect(new SKRect(x, barTop, x + slot * 0.8f, bottom), bar);
                    DrawText(canvas, entry.Label, x, height - 2, LabelOrientation, label);
                    DrawText(canvas, entry.ValueLabel ?? entry.Value.ToString(), x, barTop - 2, ValueLabelOrientation, value);
                }
            }
        }

        private static void DrawText(SKCanvas canvas, string text, float x, float y, Orientation orientation, SKPaint paint)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            canvas.Save();
            if (orientation == Orientation.Vertical)
            {
                canvas.Translate(x + paint.TextSize, y);
                canvas.RotateDegrees(-90);
            }
            else
            {
                canvas.Translate(x, y);
            }
            canvas.DrawText(text, 0, 0, paint);
            canvas.Restore();
        }
    }

    public class PieChart : Chart
    {
        protected override void DrawContent(SKCanvas canvas, int width, int height)
        {
            float total = Entries.Sum(e => Math.Max(0, e.Value));
            float radius = Math.Min(width, height) / 2f - LabelTextSize * 2;
            var rect = new SKRect(width / 2f - radius, height / 2f - radius, width / 2f + radius, height / 2f + radius);
            float start = -90;
            foreach (var entry in Entries.Where(e => e.Value > 0 && total > 0))
            {
                float sweep = 360 * entry.Value / total;
                double middle = (start + sweep / 2) * Math.PI / 180;
                using (var slice = new SKPaint { Color = entry.Color, Style = SKPaintStyle.Fill, IsAntialias = true })
                using (var label = TextPaint(LabelColor))
                {
                    canvas.DrawArc(rect, start, sweep, true, slice);
                    var text = $"{entry.Label} {entry.ValueLabel}";
                    float tx = width / 2f + (radius + 4) * (float)Math.Cos(middle), ty = height / 2f + (radius + 4) * (float)Math.Sin(middle);
                    canvas.DrawText(text, Math.Cos(middle) < 0 ? tx - label.MeasureText(text) : tx, ty, label);
                }
                start += sweep;
            }
        }
    }
}

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView));

        public Chart Chart
        {
            get => (Chart)GetValue(ChartProperty);
            set => SetValue(ChartProperty, value);
        }

        public override string ToString() => Chart?.ToString() ?? "Chart: (empty)";
    }
}

// Stand-in for XFPINView (not served by any registry here): PINView, an Entry whose text is two-way linked to PINValue.
using Xamarin.Forms;

namespace XFPINView
{
    public enum BoxShapeType
    {
        Circle,
        Square,
        RoundCorner
    }

    public class PINView : ContentView
    {
        public static readonly BindableProperty PINValueProperty = BindableProperty.Create(nameof(PINValue), typeof(string), typeof(PINView), string.Empty, BindingMode.TwoWay);

        public static readonly BindableProperty PINLengthProperty = BindableProperty.Create(nameof(PINLength), typeof(int), typeof(PINView), 4,
            propertyChanged: (b, o, n) => ((PINView)b).entry.Placeholder = new string('○', (int)n));

        public static readonly BindableProperty BoxBackgroundColorProperty = BindableProperty.Create(nameof(BoxBackgroundColor), typeof(Color), typeof(PINView), Color.Default);

        /// <summary>
        /// BoxShape is stored here but never read, and the whole control is one numeric password
        /// Entry, whereas the XFPINView control draws a separate box for each digit in the chosen
        /// shape.
        /// </summary>
        public static readonly BindableProperty BoxShapeProperty = BindableProperty.Create(nameof(BoxShape), typeof(BoxShapeType), typeof(PINView), BoxShapeType.Square);

        public static readonly BindableProperty BoxSizeProperty = BindableProperty.Create(nameof(BoxSize), typeof(double), typeof(PINView), 50.0);

        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(PINView), Color.Default);

        private readonly Entry entry;

        public PINView()
        {
            entry = new Entry { Keyboard = Keyboard.Numeric, IsPassword = true, Placeholder = new string('○', PINLength) };
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(PINValue), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.MaxLengthProperty, new Binding(nameof(PINLength), source: this));
            entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(Color), source: this));
            entry.SetBinding(BackgroundColorProperty, new Binding(nameof(BoxBackgroundColor), source: this));
            entry.SetBinding(HeightRequestProperty, new Binding(nameof(BoxSize), source: this));
            Content = entry;
        }

        public string PINValue
        {
            get => (string)GetValue(PINValueProperty);
            set => SetValue(PINValueProperty, value);
        }

        public int PINLength
        {
            get => (int)GetValue(PINLengthProperty);
            set => SetValue(PINLengthProperty, value);
        }

        public Color BoxBackgroundColor
        {
            get => (Color)GetValue(BoxBackgroundColorProperty);
            set => SetValue(BoxBackgroundColorProperty, value);
        }

        public BoxShapeType BoxShape
        {
            get => (BoxShapeType)GetValue(BoxShapeProperty);
            set => SetValue(BoxShapeProperty, value);
        }

        public double BoxSize
        {
            get => (double)GetValue(BoxSizeProperty);
            set => SetValue(BoxSizeProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}

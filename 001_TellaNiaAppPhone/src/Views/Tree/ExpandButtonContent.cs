/*
 * Each time the binding context becomes a TreeViewNode, the whole content is rebuilt as a
 * horizontal row. The row holds a bold label bound to the node's ExpandSign and a label with the
 * text of the node's Content label. Taps on either label call node.OnTapped.
 */
using Xamarin.Forms;

namespace TellaNia.App.Phone.Views.Tree
{
    /// <summary>
    /// Header of a TreeViewNode (its BindingContext): a +/- label and the node's text, both
    /// tappable.
    /// </summary>
    public class ExpandButtonContent : ContentView
    {
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is TreeViewNode node)
            {
                var sign = new Label { TextColor = Color.Black, FontAttributes = FontAttributes.Bold, VerticalOptions = LayoutOptions.Center };
                // Bound by path, so the sign follows each change notice the node raises for
                // ExpandSign.
                sign.SetBinding(Label.TextProperty, nameof(TreeViewNode.ExpandSign));
                // The text is copied once; it is null when Content is not a Label, and later edits
                // to that label are not shown.
                var text = new Label { Text = (node.Content as Label)?.Text, TextColor = Color.Black, VerticalOptions = LayoutOptions.Center };
                foreach (var label in new[] { sign, text })
                {
                    var tap = new TapGestureRecognizer();
                    // One recognizer per label, since a gesture recognizer belongs to a single
                    // view.
                    tap.Tapped += (s, e) => node.OnTapped();
                    label.GestureRecognizers.Add(tap);
                }
                Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { sign, text } };
            }
        }
    }
}

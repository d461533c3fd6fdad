// Stand-in for Xamarin.CommunityToolkit (not served by any registry here): UI.Views.Expander, a layout showing its Header and, while expanded, the content made from ContentTemplate.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// This stub has only ContentTemplate, with no Content property and no Direction, and it shows
    /// or hides the content at once, whereas the toolkit's Expander also takes a Content view, can
    /// expand in other directions and animates the change in size.
    /// </summary>
    public class Expander : StackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)o, (View)n));

        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(Expander),
            propertyChanged: (b, o, n) => ((Expander)b).OnContentTemplateChanged());

        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Expander)b).UpdateContent());

        private readonly TapGestureRecognizer headerTap;
        private View content;

        public event EventHandler Tapped;

        public Expander()
        {
            Spacing = 0;
            headerTap = new TapGestureRecognizer { Command = new Command(OnHeaderTapped) };
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        private void OnHeaderTapped()
        {
            IsExpanded = !IsExpanded;
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        private void OnHeaderChanged(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(headerTap);
                Children.Remove(oldHeader);
            }
            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(headerTap);
                Children.Insert(0, newHeader);
            }
        }

        private void OnContentTemplateChanged()
        {
            if (content != null)
            {
                Children.Remove(content);
                content = null;
            }
            UpdateContent();
        }

        // The content is made once from the template and shown below the header while expanded;
        // as a child of this layout it inherits the BindingContext.
        private void UpdateContent()
        {
            if (IsExpanded && ContentTemplate != null)
            {
                content = content ?? (View)ContentTemplate.CreateContent();
                if (!Children.Contains(content))
                {
                    Children.Add(content);
                }
            }
            else if (content != null)
            {
                Children.Remove(content);
            }
        }
    }
}

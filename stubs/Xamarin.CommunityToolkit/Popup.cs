// Stand-in for Xamarin.CommunityToolkit (not served by any registry here): UI.Views.Popup and ShowPopup, shown as a modal page that wraps the popup's Content.
using System;
using System.Linq;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : VisualElement
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Popup),
            propertyChanged: (b, o, n) => ((Popup)b).OnContentChanged((View)n));

        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(Size), typeof(Popup), default(Size));

        public static readonly BindableProperty IsLightDismissEnabledProperty = BindableProperty.Create(nameof(IsLightDismissEnabled), typeof(bool), typeof(Popup), true);

        public event EventHandler<PopupDismissedEventArgs> Dismissed;

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        [TypeConverter(typeof(SizeTypeConverter))]
        public Size Size
        {
            get => (Size)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public bool IsLightDismissEnabled
        {
            get => (bool)GetValue(IsLightDismissEnabledProperty);
            set => SetValue(IsLightDismissEnabledProperty, value);
        }

        // The modal page that shows this popup while it is open, and the navigation it was pushed on.
        internal ContentPage Page { get; set; }

        internal INavigation ShownOn { get; set; }

        public async void Dismiss(object result)
        {
            var page = Page;
            if (page == null)
            {
                return;
            }
            Page = null;
            if (ShownOn.ModalStack.LastOrDefault() == page)
            {
                await ShownOn.PopModalAsync();
            }
            Dismissed?.Invoke(this, new PopupDismissedEventArgs(result));
        }

        private void OnContentChanged(View content)
        {
            if (content != null)
            {
                content.Parent = this;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Content != null && Content.Parent == this)
            {
                SetInheritedBindingContext(Content, BindingContext);
            }
        }
    }

    public class PopupDismissedEventArgs : EventArgs
    {
        public PopupDismissedEventArgs(object result) => Result = result;

        public object Result { get; }
    }

    internal class PopupPage : ContentPage
    {
        private readonly Popup popup;

        public PopupPage(Popup popup)
        {
            this.popup = popup;
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: popup));
            Content = popup.Content;
        }

        // The back button closes the popup with no result, as a tap outside it would.
        protected override bool OnBackButtonPressed()
        {
            popup.Dismiss(null);
            return true;
        }

        // Closed by other navigation (not through Dismiss): the popup still reports that it closed.
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            Device.BeginInvokeOnMainThread(() =>
            {
                if (popup.Page == this && !popup.ShownOn.ModalStack.Contains(this))
                {
                    popup.Dismiss(null);
                }
            });
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class NavigationExtensions
    {
        // The page is pushed once the current UI work is done, so a navigation the caller starts right after
        // ShowPopup (e.g. GoToAsync("..")) acts on the page below, and the popup stays on top as on the phone.
        public static void ShowPopup(this INavigation navigation, Popup popup)
        {
            var page = new PopupPage(popup);
            popup.Page = page;
            popup.ShownOn = navigation;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (popup.Page == page)
                {
                    navigation.PushModalAsync(page);
                }
            });
        }
    }
}

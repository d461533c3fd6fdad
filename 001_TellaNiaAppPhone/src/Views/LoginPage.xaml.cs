/*
 * Keeps the login view model's LoginText current when the page appears and when a language is
 * picked, and switches the app-wide localization culture between German and English; the handlers
 * cast BindingContext straight to LoginViewModel.
 */
namespace TellaNia.App.Phone.Views
{
    using System;
    using System.Globalization;
    using TellaNia.App.Phone.Resources;
    using TellaNia.App.Phone.ViewModels;
    using Xamarin.CommunityToolkit.Helpers;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {   
        public LoginPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A direct cast throws if BindingContext is another type.
            LoginViewModel loginViewModel = (LoginViewModel)BindingContext;
            loginViewModel.OnAppearing();
            // Update Label-Text
            loginViewModel.LoginText = loginViewModel.GetLoginText();
        }

        public void SelectedIndexChanged(object sender, EventArgs e)
        {
            var index = (sender as Picker).SelectedItem as String;
            // German is the default, so an item matching neither resource string keeps de-DE.
            CultureInfo ci = new CultureInfo("de-DE");
            if (index.Equals(AppResources.German))
            {
                ci = new CultureInfo("de-DE");
            }
            else if (index.Equals(AppResources.English))
            {
                ci = new CultureInfo("en-US");
            }
            // LoginText is reassigned only after the culture changes.
            LocalizationResourceManager.Current.CurrentCulture = ci;
            // Update Label-Text
            ((LoginViewModel)BindingContext).LoginText = ((LoginViewModel)BindingContext).GetLoginText();
        }
    }
}

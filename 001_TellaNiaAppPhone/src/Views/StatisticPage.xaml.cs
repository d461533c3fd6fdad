/*
 * Code-behind of the statistic page that forwards each appearance to the StatisticViewModel and
 * passes a statistic picked in the picker on to it.
 */
using System;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TellaNia.App.Phone.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatisticPage : ContentPage
    {
        public StatisticPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ((StatisticViewModel)this.BindingContext).OnAppearing();
        }

        /// <summary>
        /// Raised by the picker on each selection change; when the selection is null,
        /// SelectStatistic is not called.
        /// </summary>
        void OnStatisticChanged(object sender, EventArgs e)
        {
            // The list is cleared on each appearance, which leaves no item selected.
            if ((sender as Picker).SelectedItem is Statistic statistic)
            {
                ((StatisticViewModel)this.BindingContext).SelectStatistic(statistic);
            }
        }
    }
}

/*
 * Builds two weekday charts from the info returned by InfoService and exposes one of them as the
 * chart to display. Each time the page appears, LoadInfos clears Statistics and fetches the info.
 * It then adds a pie chart of viewed documents followed by a bar chart of archived uploads, and
 * shows the first. Choosing a statistic, either through the SelectedStatistic setter or through
 * SelectStatistic, switches SelectedChart to that statistic's chart.
 */
using System;
using System.Collections.ObjectModel;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;
using TellaNia.App.Phone.Models;
using TellaNia.App.Phone.Views;
using TellaNia.App.Phone.Resources;

namespace TellaNia.App.Phone.ViewModels
{
    /// <summary>
    /// Shell fills Id from the query parameter of the same name, and it stays an empty string when
    /// none is given.
    /// </summary>
    [QueryProperty(nameof(Id), nameof(Id))]
    public class StatisticViewModel : BaseViewModel
    {
        private Statistic selectedStatistic;   
        private Chart selectedChart;

        public string Id { get; set; } = "";

        /// <summary>
        /// The setter is private and raises no notification; replacing the collection through
        /// Statistics does.
        /// </summary>
        public ObservableCollection<Statistic> statistics { get; private set; }

        public ObservableCollection<Statistic> Statistics
        {
            get { return statistics; }
            set
            {
                statistics = value;
                OnPropertyChanged(nameof(Statistics));
            }
        }

        /// <summary>
        /// Setting this also switches SelectedChart. The value must not be null, because its Chart
        /// is read before the change is announced.
        /// </summary>
        public Statistic SelectedStatistic
        {
            get => selectedStatistic;
            set
            {
                selectedStatistic = value;
                SelectedChart = selectedStatistic.Chart;
                OnPropertyChanged(nameof(SelectedStatistic));
            }
        }

        public Chart SelectedChart
        {
            get => selectedChart;
            set
            {
                selectedChart = value;
                OnPropertyChanged(nameof(SelectedChart));
            }
        }

        public StatisticViewModel()
        {
            Title = AppResources.Statistic;
            Statistics = new ObservableCollection<Statistic>();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LoadInfos();
        }

        /// <summary>
        /// Changes only the displayed chart while SelectedStatistic keeps its previous value. The
        /// argument must not be null.
        /// </summary>
        public void SelectStatistic(Statistic selected)
        {
            SelectedChart = selected.Chart;
        }

        /// <summary>
        /// Runs on every OnAppearing, and clearing first keeps repeated visits from piling up
        /// copies of the two statistics.
        /// </summary>
        public async void LoadInfos()
        {
            try
            {
                //Alle vorhandenen Statistiken entfernen
                Statistics.Clear();

                //Informationen (Statistiken) abrufen
                var info = await InfoService.GetInfoAsync(false);

                // A null info leaves Statistics empty and SelectedChart at whatever chart it
                // showed before.
                if (info != null)
                {
                    //Statistik (Diagramm) erstellen
                    CreateWeekleyDocumentStatistic(info);
                    // The order matters: the document statistic is added first, so Statistics[0]
                    // below is the pie chart of viewed documents.
                    CreateWeekleyUploadStatistic(info);
                    
                    //Erstes Diagramm anzeigen
                    SelectedChart = Statistics[0].Chart;
                }
            }
            catch (Exception ex)
            {
                // Also reached when an info array holds fewer than seven values, since both
                // builders index 0 to 6. Statistics may then already hold a statistic whose Chart
                // was never set, because each builder adds its statistic before building the
                // entries.
                await LogDataStore.AddLogAsync(new Log(ex));
                await Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorLoadInfo, AppResources.Ok);
            }
        }

        //Hochgeladene Dokumente pro Wochentag
        public void CreateWeekleyUploadStatistic(Models.Info info)
        {
            //Metadaten
            var statistic = new Statistic()
            {
                Name = "Archivierte Dokumente (Woche)"
            };
            // Added before the entries are built, and it receives its BarChart only at the end of
            // this method, with weekday and value labels drawn vertically.
            Statistics.Add(statistic);

            //Daten
            var entries = new[]
            {
                new ChartEntry((float)info.uploadsWeekley[0])
                {
                    // Index 0 is Monday through index 6 Sunday. Each bar's height is the count
                    // cast to float, and its value label is the same count as text, so a count of
                    // 5 gives height 5 and label 5. Label text is black and the value label uses
                    // the day's color.
                    Label = "Montag",
                    ValueLabel = info.uploadsWeekley[0].ToString(),
                    Color = SKColor.Parse("#2c3e50"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#2c3e50")
                },
                new ChartEntry((float)info.uploadsWeekley[1])
                {
                    Label = "Dienstag",
                    ValueLabel = info.uploadsWeekley[1].ToString(),
                    Color = SKColor.Parse("#77d065"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#77d065")
                },
                new ChartEntry((float)info.uploadsWeekley[2])
                {
                    Label = "Mittwoch",
                    ValueLabel = info.uploadsWeekley[2].ToString(),
                    Color = SKColor.Parse("#b455b6"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#b455b6")
                },
                new ChartEntry((float)info.uploadsWeekley[3])
                {
                    Label = "Donnerstag",
                    ValueLabel = info.uploadsWeekley[3].ToString(),
                    Color = SKColor.Parse("#3498db"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#3498db")
                },
                new ChartEntry((float)info.uploadsWeekley[4])
                {
                    Label = "Freitag",
                    ValueLabel = info.uploadsWeekley[4].ToString(),
                    Color = SKColor.Parse("#ff7f2a"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#ff7f2a")
                },
                new ChartEntry((float)info.uploadsWeekley[5])
                {
                    Label = "Samstag",
                    ValueLabel = info.uploadsWeekley[5].ToString(),
                    Color = SKColor.Parse("#d4aa00"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#d4aa00")
                },
                new ChartEntry((float)info.uploadsWeekley[6])
                {
                    Label = "Sonntag",
                    ValueLabel = info.uploadsWeekley[6].ToString(),
                    Color = SKColor.Parse("#ff0000"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#ff0000")
                }
            };

            //Diagramm
            statistic.Chart = new BarChart
            {
                Entries = entries,
                ValueLabelOrientation = Orientation.Vertical,
                LabelOrientation = Orientation.Vertical,
                LabelTextSize = 22,
                LabelColor = SKColor.Parse("#3498db")
            };
        }

        //Angesehene Dokumente pro Tag
        public void CreateWeekleyDocumentStatistic(Models.Info info)
        {
            //Metadaten
            var statistic = new Statistic()
            {
                Name = "Angesehene Dokumente (Woche)"
            };
            // Mirrors the upload statistic but reads documentsWeekley and draws a PieChart, which
            // sets only label size and color.
            Statistics.Add(statistic);

            //Daten
            var entries = new[]
            {
                new ChartEntry((float)info.documentsWeekley[0])
                {
                    // Same weekday order and per-day colors as the upload chart, so each day has
                    // one color in both charts.
                    Label = "Montag",
                    ValueLabel = info.documentsWeekley[0].ToString(),
                    Color = SKColor.Parse("#2c3e50"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#2c3e50")
                },
                new ChartEntry((float)info.documentsWeekley[1])
                {
                    Label = "Dienstag",
                    ValueLabel = info.documentsWeekley[1].ToString(),
                    Color = SKColor.Parse("#77d065"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#77d065")
                },
                new ChartEntry((float)info.documentsWeekley[2])
                {
                    Label = "Mittwoch",
                    ValueLabel = info.documentsWeekley[2].ToString(),
                    Color = SKColor.Parse("#b455b6"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#b455b6")
                },
                new ChartEntry((float)info.documentsWeekley[3])
                {
                    Label = "Donnerstag",
                    ValueLabel = info.documentsWeekley[3].ToString(),
                    Color = SKColor.Parse("#3498db"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#3498db")
                },
                new ChartEntry((float)info.documentsWeekley[4])
                {
                    Label = "Freitag",
                    ValueLabel = info.documentsWeekley[4].ToString(),
                    Color = SKColor.Parse("#ff7f2a"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#ff7f2a")
                },
                new ChartEntry((float)info.documentsWeekley[5])
                {
                    Label = "Samstag",
                    ValueLabel = info.documentsWeekley[5].ToString(),
                    Color = SKColor.Parse("#d4aa00"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#d4aa00")
                },
                new ChartEntry((float)info.documentsWeekley[6])
                {
                    Label = "Sonntag",
                    ValueLabel = info.documentsWeekley[6].ToString(),
                    Color = SKColor.Parse("#ff0000"),
                    TextColor = SKColor.Parse("#000000"),
                    ValueLabelColor = SKColor.Parse("#ff0000")
                }
            };


            //Diagramm
            statistic.Chart = new PieChart
            {
                Entries = entries,
                LabelTextSize = 22,
                LabelColor = SKColor.Parse("#0000ff")
            };

        }
    }
}

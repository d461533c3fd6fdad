/*
 * Pairs a name with a Microcharts chart.
 */
using Microcharts;

namespace TellaNia.App.Phone.Models
{
    public class Statistic
    {
        public string Name { get; set; }

        public Chart Chart { get; set; }
    }
}

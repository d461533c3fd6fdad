/*
 * Gives every data store access to a log store, resolved from the Xamarin.Forms DependencyService
 * each time the property is read.
 */
using TellaNia.App.Phone.Models;
using Xamarin.Forms;

namespace TellaNia.App.Phone.Datastore
{
    public class BaseDataStore
    {
        protected ILogDataStore<Log> LogDataStore => DependencyService.Get<ILogDataStore<Log>>();
    }
}

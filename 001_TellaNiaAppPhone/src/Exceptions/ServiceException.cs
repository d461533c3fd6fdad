/*
 * Exception for service failures that carries an app-level Error, the causing exception, or both;
 * one constructor also shows an alert on the main page.
 */
using System;
using TellaNia.App.Phone.Resources;
using Xamarin.Forms;
using TellaNia.App.Phone.Models;

namespace TellaNia.App.Phone.Exceptions
{
    public class ServiceException : Exception
    {
        public Error InternalError { get; set; }

        public Exception InternalException { get; set; }

        public ServiceException() { }

        public ServiceException(string message) { }

        public ServiceException(string message, Exception innerException) : base(message, innerException)
        {
            this.InternalException = innerException;
        }

        public ServiceException(Exception e)
        {
            // Wraps an unexpected exception in an Error with code 100.
            this.InternalError = new Error(100, e);
        }

        public ServiceException(Error internalError)
        {
            // Building this exception with code 207 opens an alert at once; the DisplayAlert task
            // is not awaited, so the constructor returns before the alert closes, and
            // Application.Current.MainPage must exist.
            this.InternalError = internalError;

            // in this case the token is expired
            if(internalError.Code == 207)
                Application.Current.MainPage.DisplayAlert(AppResources.Error, AppResources.ErrorTokenExpired, AppResources.Ok);
        }

        public ServiceException(Error internalError, Exception internalException)
        {
            this.InternalError = internalError;

            this.InternalException = internalException;
        }
    }
}

/*
 * WebView subclass that adds a bindable Uri string property, which binds two-way by default.
 * DownloadEventArgs carries whether a file was saved and its path to event handlers.
 */
using System;
using Xamarin.Forms;

namespace Alvaren.Services
{
    public class CustomWebView : WebView
    {
        public string Uri
        {
            get
            {
                return (string)GetValue(UriProperty);
            }
            set
            {
                SetValue(UriProperty, value);
            }
        }

        /// <summary>
        /// The registered name "Uri" must match the CLR property for bindings to resolve.
        /// </summary>
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create("Uri", typeof(string), typeof(CustomWebView), default(string),
                                      BindingMode.TwoWay);
    }

    public class DownloadEventArgs : EventArgs
    {
        public bool FileSaved = false;
        public string path;
        public DownloadEventArgs(bool fileSaved)
        {
            FileSaved = fileSaved;
        }
    }
}

/*
 * Viewer page whose binding context is a PdfViewModel built from the given path, which
 * PdfListPrestaPage passes after confirming the file exists.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Alvaren.ViewModels;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfPage : ContentPage, INotifyPropertyChanged
    {
        public PdfPage(string uri)
        {
            InitializeComponent();

            BindingContext = new PdfViewModel(uri);
        }
    }
}

/*
 * Exposes the application's main page as a VoyagePage; RootPage is null when the main page is any
 * other type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        VoyagePage RootPage => Application.Current.MainPage as VoyagePage;

        public MenuPage()
        {
            InitializeComponent();
        }
    }
}

/*
 * Shows a XAML-defined page; its constructor only loads the layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PasDeVoyagePage : ContentPage
    {
        public PasDeVoyagePage()
        {
            InitializeComponent();
        }
    }
}

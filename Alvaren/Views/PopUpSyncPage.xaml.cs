/*
 * Page whose content comes only from its XAML; the code-behind just loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSyncPage : ContentPage
    {
        public PopUpSyncPage()
        {
            InitializeComponent();
        }
    }
}

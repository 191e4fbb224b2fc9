/*
 * Page that shows the given blog-image view model by making it both the public viewModel field and
 * the binding context.
 */
using Alvaren.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogAffImgPage : ContentPage
    {
        public BlogAffImgViewModel viewModel;
        public BlogAffImgPage(BlogAffImgViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = this.viewModel = viewModel;
        }
    }
}

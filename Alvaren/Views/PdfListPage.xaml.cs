/*
 * Lists a profile's PDFs for one voyage through a PdfListViewModel bound as the page's context,
 * and loads them the first time the page appears. A tapped PDF opens in a PdfPage from the
 * documents folder.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.ViewModels;
using Alvaren.Models;
using System.IO;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfListPage : ContentPage
    {
        public PdfListViewModel viewModel;
        private String profil;

        public PdfListPage(String argProfil, int voyage)
        {
            InitializeComponent();
            profil = argProfil;
            viewModel = new PdfListViewModel(profil, voyage);
            BindingContext = viewModel;
        }

        async void OnPdfListSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var pdf = e.SelectedItem as PDF;
            // Setting the selection to null after navigation fires this handler again with a null
            // item, which this return absorbs.
            if (pdf == null)
                return;

            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            var fileName = Path.Combine(path, pdf.PDF_NomFichier);

            await Navigation.PushAsync(new PdfPage(fileName));
            // Manually deselect item
            PdfListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading only while the list is empty keeps a return from the PDF viewer from
            // reloading it.
            if (viewModel.PdfList.Count == 0)
                viewModel.LoadPdfListCommand.Execute(null);
        }
    }
}

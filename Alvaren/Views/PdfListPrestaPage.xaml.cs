/*
 * Shows the PDF entries for one profile and opens a chosen file in a viewer. The constructor gives
 * the profile and list to a view model, which becomes the binding context. On appearing, the page
 * loads only when that list is empty. Selecting an item resolves its file name under the documents
 * folder and opens PdfPage only if the file exists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.ViewModels;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfListPrestaPage : ContentPage
    {
        public PdfListPrestaViewModel viewModel;
        public string profil;

        public PdfListPrestaPage(string argProfil, List<PDF> list)
        {
            InitializeComponent();
            profil = argProfil;
            viewModel = new PdfListPrestaViewModel(profil, list);
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Returning from PdfPage raises OnAppearing again, but a non-empty list keeps its
            // items instead of reloading.
            if (viewModel.PdfListPresta.Count == 0)
                viewModel.LoadPdfListPrestaCommand.Execute(null);
        }

        async void OnPdfListPrestaSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var pdf = e.SelectedItem as PDF;
            if (pdf == null) return;
            if (!string.IsNullOrEmpty(pdf.PDF_NomFichier))
            {
                var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                var fileName = Path.Combine(path, pdf.PDF_NomFichier);
                bool doesExist = File.Exists(fileName);
                if (doesExist)
                {
                    await Navigation.PushAsync(new PdfPage(fileName));
                }
            }
            // Clearing the selection lets the same item be tapped again and fires this handler
            // with null, which the check above ignores.
            PdfListPrestaView.SelectedItem = null;
        }
    }
}

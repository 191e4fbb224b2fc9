using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvaren.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgDetailPage : ContentPage
    {
        public ProgDetailViewModel viewModel;
        int idPrestation;
        public string htmlText;
        public string contexte;
        public string voyPrestaNum;
        public string profil;
        List<PDF> ListPdf;

        public ProgDetailPage(string argProfil, ProgDetailViewModel viewModel)
        {
            InitializeComponent();
            // The profile must be set before PdfExists runs, because it picks the PDF query by
            // profile.
            profil = argProfil;
            BindingContext = this.viewModel = viewModel;
            // The icons are only ever turned visible here, never hidden. With no PDF or map, the
            // XAML default applies.
            if (PdfExists() > 0) ImgPdfPresta.IsVisible = true;
            if (CarteExists() > 0) ImgCartePresta.IsVisible = true;
        }

        /// <summary>
        /// Placeholder constructor with fixed texts. The profile stays null and the PDF and map
        /// checks are not run.
        /// </summary>
        public ProgDetailPage()
        {
            InitializeComponent();

            var item = new Prestation
            {
                IFD_PrestaTitre = "Titre de la prestation",
                IFD_Heure = "Heure de la prestation",
                HtmlText = "Texte IFD"
            };

            viewModel = new ProgDetailViewModel(item);
            BindingContext = viewModel;
        }

        #region Methodes Clicked

        async void OnCarteClicked(object sender, EventArgs e)
        {
            // A prestation number of zero or below makes the click do nothing.
            idPrestation = viewModel.Prestation.IFD_Num;
            if (idPrestation > 0)
            {
                await Navigation.PushAsync(new NavigationPage(new CartePrestation(idPrestation)));
            }
        }

        async void OnPdfClicked(object sender, EventArgs e)
        {
            idPrestation = viewModel.Prestation.IFD_Num;
            contexte = viewModel.Prestation.IFD_VoyPrestaContexte;
            voyPrestaNum = viewModel.Prestation.IFD_VoyPrestaNum;
            if (idPrestation > 0)
            {

                // "prof" and "chauffeur" use filtered queries. Any other profile, including null,
                // uses the unfiltered query. This must match PdfExists, or the icon shows when the
                // click finds nothing.
                if (profil == "prof")
                    ListPdf = App.Database.GetPdfAsyncProf(contexte, voyPrestaNum, "Faux").Result;
                else if (profil == "chauffeur")
                    ListPdf = App.Database.GetPdfAsyncChauffeur(contexte, voyPrestaNum, "Faux").Result;
                else
                    ListPdf = App.Database.GetPdfAsync(contexte, voyPrestaNum).Result;
                if (ListPdf.Count() > 0)
                {
                    // A single PDF opens directly. Several PDFs open the list page instead.
                    if (ListPdf.Count == 1)
                    {
                        PDF laPdf = ListPdf.FirstOrDefault();
                        // An empty file name, or a file not on the device, makes the click do
                        // nothing.
                        if (laPdf.PDF_NomFichier != "")
                        {
                            var path = DevicePath();
                            string fileName = Path.Combine(path, laPdf.PDF_NomFichier);
                            bool doesExist = File.Exists(fileName);
                            if (doesExist)
                            {
                                await Navigation.PushAsync(new PdfPage(fileName));
                            }
                        }
                    }
                    else
                    {
                        await Navigation.PushAsync(new PdfListPrestaPage(profil, ListPdf));
                    }
                }
            }
        }

        #endregion

        #region Methode Exist

        /// <summary>
        /// Si la prestation a un pdf, ImgPdf est visible
        /// </summary>
        public int PdfExists()
        {
            // This also overwrites the contexte and voyPrestaNum fields.
            voyPrestaNum = viewModel.Prestation.IFD_VoyPrestaNum;
            contexte = viewModel.Prestation.IFD_VoyPrestaContexte;


            if (profil == "prof")
            {
                var lePdf = App.Database.GetPdfAsyncProf(contexte, voyPrestaNum, "Faux");
                return lePdf.Result.Count();
            }
            else if (profil == "chauffeur")
            {
                var lePdf = App.Database.GetPdfAsyncChauffeur(contexte, voyPrestaNum, "Faux");
                return lePdf.Result.Count();
            }
            else
            {
                var lePdf = App.Database.GetPdfAsync(contexte, voyPrestaNum);
                return lePdf.Result.Count();
            }

        }

        /// <summary>
        /// Si la prestation a une carte, le ImgCarte est visible
        /// </summary>
        public int CarteExists()
        {
            int existeCarte = 0;
            // Both coordinates must be present. Null, empty and the literal text "NULL" all count
            // as missing.
            if (viewModel.Prestation.IFD_GPS_Lat != null && viewModel.Prestation.IFD_GPS_Long != null &&
                viewModel.Prestation.IFD_GPS_Lat != "NULL" && viewModel.Prestation.IFD_GPS_Long != "NULL" &&
                viewModel.Prestation.IFD_GPS_Lat != "" && viewModel.Prestation.IFD_GPS_Long != "")
                existeCarte = 1;

            return existeCarte;
        }

        #endregion

        #region Methode chemins

        /// <summary>
        /// On platforms other than iOS and Android this returns "", so Path.Combine gives the bare
        /// file name.
        /// </summary>
        string DevicePath()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            else
            {
                return "";
            }
        }

        #endregion
    }
}

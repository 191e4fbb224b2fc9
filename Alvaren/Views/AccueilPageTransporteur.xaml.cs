/*
 * Driver home page for one trip: the constructor loads the trip record and uses its code as the
 * title, and each button opens a page for that trip id, email and the fixed "chauffeur" profile.
 * The update button asks for confirmation, shows a modal while prestation and then PDF data load,
 * and on success stores the trip as updated. The static VoyagePage.notif flag is shared with
 * OnAppearing, which shows or hides the notif element from it. App.etat is a shared status that is
 * reset before the loads and checked after each one.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccueilPageTransporteur : ContentPage
    {
        int idVoyage;
        /// <summary>
        /// Passed unchanged to every child page that takes a profile.
        /// </summary>
        public string profil = "chauffeur";
        public string mail;
        public Alvaren.Models.Voyage voy;
        public static string dateHeureJson;
        public string dateFichier;

        public AccueilPageTransporteur(int argVoyage, string email, string argDateFichier)
        {
            InitializeComponent();
            idVoyage = argVoyage;
            mail = email;
            // Waits synchronously on the database task; a null trip would make the Title
            // assignment below throw.
            voy = App.Database.GetItemAsyncVoyage(idVoyage).Result;
            Title = voy.VOY_Code;
            // Kept so a successful update can copy it into the trip's updated_at.
            dateFichier = argDateFichier;

        }

        async void Carte_Clicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new Alvaren.Models.Carte(idVoyage));
        }

        async void Prestation_Clicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new PrestAccueilPage(idVoyage, mail, profil));
        }

        async void Blog_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BlogPage(profil));
        }

        async void Programme_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProgsDatePage(idVoyage, mail, profil));
        }

        async void DocUtil_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PdfListPage(profil, idVoyage));
        }

        async void Bilan_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BilanPage(idVoyage, mail, profil));
        }

        void LogoutButtonClicked(object sender, EventArgs e)
        {
            App.IsUserLoggedIn = false;
            // The login page is inserted beneath this one before the pop, so that popping leaves
            // the login page on top.
            Navigation.InsertPageBefore(new LoginPage(), this);
            Navigation.PopAsync();
        }

        void Traducteur_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://mobile.reverso.net"));
        }

        void Meteo_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://weather.com"));
        }


        void NotifButtonClicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                string titre = "Mise à jour";
                string text = "Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?";
                var result = await DisplayAlert(titre, text, "Oui", "Non");
                if (result)
                {

                    await Navigation.PushModalAsync(new PopUpPage(), true);

                    // The loaders report failure only through App.etat, so it is reset here for
                    // the checks after each loader construction to mean anything.
                    App.etat = Alvaren.Data.erreur.sans;
                    Alvaren.Data.LoadJsonPrestation loadprestation = new Alvaren.Data.LoadJsonPrestation(Convert.ToString(idVoyage));
                    if (App.etat == Alvaren.Data.erreur.erreur_serveur_SincroPrestations)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        { await DisplayAlert("Erreur", "Erreur chargement. Merci de réessayer", "OK");});

                    }
                    else
                    {

                        Alvaren.Data.LoadJsonPdf loadpdf = new Alvaren.Data.LoadJsonPdf(Convert.ToString(idVoyage));

                        if (App.etat == Alvaren.Data.erreur.erreur_serveur_SincroPrestations)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            { await DisplayAlert("Erreur", "Erreur chargement. Merci de réessayer", "OK"); });

                        }
                        else
                        {
                            // Reached only when neither check saw an error: the trip is flagged as
                            // uploaded, timestamped, and then the banner and the shared flag are
                            // cleared so it stays hidden on the next OnAppearing.
                            voy.Upload = 1;
                            voy.DerniereMAJ = DateTime.Now;
                            voy.updated_at = dateFichier;
                            await App.Database.UpdateVoyageAsync(voy);
                            notif.IsVisible = false;
                            VoyagePage.notif = false;
                        }
                    }
                    // The modal is closed on both the error and the success paths.
                    await Navigation.PopModalAsync();
     
                    // The success message is skipped only when App.etat holds the prestation error
                    // value.
                    if (App.etat != Alvaren.Data.erreur.erreur_serveur_SincroPrestations)
                        Device.BeginInvokeOnMainThread(async () =>
                        { await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK"); });
                }
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Alvaren.ViewModels.AccueilViewModel viewModel = new Alvaren.ViewModels.AccueilViewModel(mail);

            // The notif element mirrors the static flag each time the page appears, including on
            // return from a child page.
            if (VoyagePage.notif)
                notif.IsVisible = true;
            else
                notif.IsVisible = false;
        }
    }
}

/*
 * Home page for a user with the parent profile on one trip. The constructor reads the trip record
 * from the local database and uses its code as the title. Buttons push the map, services, blog and
 * programme pages, each given the trip id and the fixed "parent" profile. An update banner mirrors
 * the static VoyagePage.notif flag. Tapping the banner asks for confirmation, then runs the
 * service and PDF loaders behind a modal popup. Only when both loaders succeed does it stamp the
 * trip record and clear the flag.
 */
using System;

using Xamarin.Forms;
using Alvaren;
using Alvaren.Models;
using Alvaren.ViewModels;
using Alvaren.Data;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AccueilPageParent : ContentPage
    {

        /// <summary>
        /// Trip id taken from the constructor. Child pages receive it as an int, and the loaders
        /// receive it as a string.
        /// </summary>
        int idVoyage;
        public string mail;
        public Voyage voy;
        public string profil = "parent";
        public static string dateHeureJson;
        public AccueilPageParent(int argVoyage, string email, string argDateFichier)
        {

            InitializeComponent();

            idVoyage = argVoyage;
            mail = email;
            // Result blocks until the database read completes, because voy is needed right away
            // for the title and is later updated by the banner handler.
            voy = App.Database.GetItemAsyncVoyage(idVoyage).Result;
            Title = voy.VOY_Code;
            // Kept so that a successful update can write it to voy.updated_at.
            dateFichier = argDateFichier;
        }

        async void Carte_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new Carte(idVoyage));
        }
        async void Prestation_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new PrestAccueilPage(idVoyage, mail, profil));

        }
        async void Blog_Clicked(object sender, EventArgs e)
        {
            // On Android a modal popup covers the screen while the blog list page is built and
            // pushed, and is then removed. iOS pushes the page directly. On any other platform
            // nothing happens.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Navigation.PushModalAsync(new PopUpSyncPage(), true);
                await Navigation.PushAsync(new BlogListArtPage(idVoyage, profil));
                await Navigation.PopModalAsync();
            }
            if (Device.RuntimePlatform == Device.iOS)
            {                 
                await Navigation.PushAsync(new BlogListArtPage(idVoyage, profil));
 
            }

        }
        async void Programme_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushAsync(new ProgsDatePage(idVoyage, mail, profil));
        }

        void LogoutButtonClicked(object sender, EventArgs e)
        {
            App.IsUserLoggedIn = false;
            // Placing the login page beneath this one before popping leaves the login page on
            // screen once this page is removed.
            Navigation.InsertPageBefore(new LoginPage(), this);
            Navigation.PopAsync();
        }
        public string dateFichier;
        void NotifButtonClicked(object sender, EventArgs e)
        {
            // The confirmation and the whole update sequence run on the main thread.
            Device.BeginInvokeOnMainThread(async () =>
                {
                    var titre = "Mise à jour";
                    var text = "Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?";
                    bool result = await DisplayAlert(titre, text, "Oui", "Non");
                    if (result)
                    {
                        //Verification de la réussite du load des Prestations
                        await Navigation.PushModalAsync(new PopUpPage(), true);
                        // Reset before loading because the loaders report failure only by setting
                        // App.etat, so an earlier error must not be mistaken for a new one.
                        App.etat = erreur.sans;
                        LoadJsonPrestation loadprestation = new LoadJsonPrestation(Convert.ToString(idVoyage));
                        if (App.etat == erreur.erreur_serveur_SincroPrestations)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert("Erreur", "Erreur chargement. Merci de réessayer" , "OK");
                            });
                        }
                       
                        else
                        {
                            // PDFs are loaded only when the service load did not set the error
                            // state.
                            LoadJsonPdf loadpdf = new LoadJsonPdf(Convert.ToString(idVoyage));
                            if (App.etat == erreur.erreur_serveur_SincroPrestations)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayAlert("Erreur", "Erreur chargement. Merci de réessayer", "OK");
                                });
                            }
                            else
                            {
                                // The trip record is saved only after both loads pass. updated_at
                                // takes the file date given to the constructor.
                                voy.Upload = 1;
                                voy.DerniereMAJ = DateTime.Now;
                                voy.updated_at = dateFichier;
                                //update date
                                await App.Database.UpdateVoyageAsync(voy);
                                // Clearing the static flag as well as hiding the banner keeps the
                                // banner hidden the next time OnAppearing runs.
                                notif.IsVisible = false;
                                VoyagePage.notif = false;
                            }
                        }
                        // The popup is closed on both the success and failure paths. The success
                        // alert is shown only when no error state was set.
                        await Navigation.PopModalAsync();
                        if (App.etat != erreur.erreur_serveur_SincroPrestations)
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");
                            });
                    }
                });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AccueilViewModel AccueilView = new AccueilViewModel(mail);

            // The banner is re-synced each time the page appears, for example after returning from
            // a child page.
            if (VoyagePage.notif)
                notif.IsVisible = true;
            else
                notif.IsVisible = false;
        }

        void Traducteur_Clicked(object sender, EventArgs e)
        {
            // Opens an external site in the device browser.
            Device.OpenUri(new Uri("http://mobile.reverso.net"));
        }
        void Meteo_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://weather.com"));
        }
    }
}

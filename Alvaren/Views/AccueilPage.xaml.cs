/*
 * Home screen for one trip. The constructor loads the trip record from the local database and
 * keeps its id, the user's email and a file date. Most buttons open a sub-page and pass it the
 * trip id, often with the email and the profile string. The survey button picks a page type from
 * the first question's answer type. The notification button re-downloads the trip's data, stamps
 * the trip record and clears the shared update flag, which OnAppearing reads to show or hide the
 * notification control.
 */
using System;
using Xamarin.Forms;
using Alvaren.Models;
using Alvaren.Views;
using Alvaren.ViewModels;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using Alvaren.Data;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class AccueilPage : ContentPage
    {
        int idVoyage;
        public string mail;
        /// <summary>
        /// Fixed profile value handed to the programme, services, blog and document pages.
        /// </summary>
        public string profil="prof";
        public Voyage voy;
        public static string dateHeureJson;
        /// <summary>
        /// Kept only so a successful update can copy it into the trip's updated_at field.
        /// </summary>
        public string dateFichier;
        
        public AccueilPage (int argVoyage, string email, string argDateFichier)
		{
            InitializeComponent();
            idVoyage = argVoyage;
            mail = email;
            // Blocks on the async query so the trip is loaded before the title is set and before
            // any handler uses it.
            voy = App.Database.GetItemAsyncVoyage(idVoyage).Result;
            this.Title = voy.VOY_Code;
            dateFichier = argDateFichier;

        }

       
		    async void Carte_Clicked(object sender,EventArgs args)
		    {
		       await Navigation.PushAsync(new Carte(idVoyage));
		    }

        async void Prestation_Clicked(object sender, EventArgs args)
        {
            await Navigation.PushAsync(new PrestAccueilPage(idVoyage, mail, profil));
        }

        void Traducteur_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("http://mobile.reverso.net"));
        }

        void Meteo_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://weather.com"));
        }

        async void Blog_Clicked(object sender, EventArgs e)
        {
            // On Android a modal popup covers the blog page while it is pushed and is removed
            // afterwards. On iOS the page is pushed directly. On any other platform nothing
            // happens.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Navigation.PushModalAsync(new PopUpSyncPage(), true);
                await Navigation.PushAsync(new BlogListArtPage(idVoyage,profil));
                await Navigation.PopModalAsync();
            }
            if(Device.RuntimePlatform == Device.iOS)
            {
                await Navigation.PushAsync(new BlogListArtPage(idVoyage, profil));
            }
            
        }

        async void Programme_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ProgsDatePage(idVoyage,mail,profil));
            
        }
        async void DocUtil_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PdfListPage(profil, idVoyage));
        }

        async void Bilan_Clicked(object sender, EventArgs e)
        {
            // Question number 1 of the trip's survey, read from local storage, carries the
            // survey-wide state, question count and first answer type.
            Bilan BilanFirstQuestion = await App.Database.GetBilanQuestionNumLocal(idVoyage,1);
            if (BilanFirstQuestion == null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Information", "Le bilan n'est pas disponible", "OK");
                });

            }
            else
            {
                int nbQuestion = BilanFirstQuestion.BILAN_nbQuestion;
                // A state of 1 means the survey was already submitted, so it is not reopened.
                if (BilanFirstQuestion.BILAN_Etat == 1)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Information", "Votre bilan a déjà été envoyé. Merci", "OK");
                    });
                    return;
                }
                int bilanNum = BilanFirstQuestion.BILAN_Num;


                // Each answer type from 1 to 4 has its own page and view model. Any other value
                // opens nothing.
                if (BilanFirstQuestion.BILAN_Reponse_Type == 1)
                {
                    //TBTM
                    await Navigation.PushAsync(new BilanTBTMPage( bilanNum, nbQuestion,idVoyage,mail, new BilanTBTMViewModel(BilanFirstQuestion)));
                }
                if (BilanFirstQuestion.BILAN_Reponse_Type == 2)
                {
                    //OUI NON
                    await Navigation.PushAsync(new BilanOuiNonPage(bilanNum, nbQuestion, idVoyage, mail, new BilanOuiNonViewModel(BilanFirstQuestion)));
                }
                if (BilanFirstQuestion.BILAN_Reponse_Type == 3)
                {
                    //COMMENTAIRE
                    await Navigation.PushAsync(new BilanCommentairePage(bilanNum, nbQuestion, idVoyage, mail, new BilanCommentaireViewModel(BilanFirstQuestion)));
                }
                if (BilanFirstQuestion.BILAN_Reponse_Type == 4)
                {
                    //TEXTE
                    await Navigation.PushAsync(new BilanTextePage(bilanNum, nbQuestion, idVoyage, mail, new BilanTexteViewModel(BilanFirstQuestion)));
                }

            }

        }


        void LogoutButtonClicked(object sender, EventArgs e)
        {
            App.IsUserLoggedIn = false;
            // Putting the login page under this one and then popping leaves login in this page's
            // place in the stack.
            Navigation.InsertPageBefore(new LoginPage(), this);
            Navigation.PopAsync();
        }

        void NotifButtonClicked(object sender, EventArgs e)
        {
           Device.BeginInvokeOnMainThread(async () =>
           {
                string titre = "Mise à jour";
                string text = "Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?";
                
                bool result = await DisplayAlert(titre, text, "Oui", "Non");

                if(result)
                {
                   
                    await Navigation.PushModalAsync(new PopUpPage(),true);
                    // The shared state is reset first, so that a server error found afterwards can
                    // only come from the loads below.
                    App.etat = erreur.sans;
                    LoadJsonPrestation loadprestation = new LoadJsonPrestation(Convert.ToString(idVoyage));

                    // A failed services load stops the update, and the documents, survey and blog
                    // are not loaded.
                    if (App.etat == erreur.erreur_serveur_SincroPrestations)
                    {
                       
                        Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Erreur", "Erreur chargement. Merci de réessayer", "OK"); });
                    }
                    else
                    {
                       LoadJsonPdf loadpdf = new LoadJsonPdf(Convert.ToString(idVoyage));
                       LoadJsonBilan loadBilan = new LoadJsonBilan(Convert.ToString(idVoyage));
                       LoadJsonBlog loadBlog = new LoadJsonBlog(Convert.ToString(idVoyage));

                        // The same shared error value is checked again after the other three
                        // loads. On success the trip is marked uploaded, stamped with the current
                        // time and the kept file date, and the static flag is cleared so the
                        // notification hides on the next appearance.
                        if (App.etat == erreur.erreur_serveur_SincroPrestations)
                        {
                            Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Erreur", "Erreur chargement. Merci de réessayer", "OK"); });
                        }
                        else
                        {
                            voy.Upload = 1;
                            voy.DerniereMAJ = DateTime.Now;
                            voy.updated_at = dateFichier;
                            await App.Database.UpdateVoyageAsync(voy);
                            VoyagePage.notif = false;
                        }
                    }
                    // The progress popup is closed on both paths. The success message appears only
                    // if no server error was recorded.
                    await Navigation.PopModalAsync();
                    if (App.etat != erreur.erreur_serveur_SincroPrestations)
                        Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK"); });

                }

            });
            
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            var accueilVM = new AccueilViewModel(mail);

            
            // The notification control follows the static flag on the trip list page, so an update
            // finished elsewhere also hides it here.
            if (VoyagePage.notif) notif.IsVisible = true;
            else notif.IsVisible = false;
        }
    }
}

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Alvaren.Data;
using Alvaren.Models;
using Alvaren.ViewModels;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoyagePage : ContentPage
    {
        VoyageViewModel viewModel;
        public string mail;
        public string profil;
        public static bool notif;

        public VoyagePage(string email, string argProfil)
        {
            InitializeComponent();

            BindingContext = viewModel = new VoyageViewModel(email);
            viewModel.PropertyChanged += OnViewModelPropertyChanged;

            mail = email;
            profil = argProfil;
        }

        // Une fois la liste chargée sans voyage, on affiche la page "pas de voyage"
        async void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy" && !viewModel.IsBusy && viewModel.PasDeVoy)
                await Navigation.PushAsync(new PasDeVoyagePage());
        }

        async void OnVoyageSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var voyage = args.SelectedItem as Voyage;
            if (voyage == null)
                return;

            string dateFichier = voyage.updated_at;
            notif = false;

            bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
            if (connexion)
            {
                string dateServeur = await DateFichierServeur(voyage.VOY_Id);
                if (dateServeur != null)
                {
                    dateFichier = dateServeur;
                    notif = dateServeur != voyage.updated_at; // le fichier du voyage a changé sur le serveur
                }
            }

            Page accueil;
            if (profil == "parent") accueil = new AccueilPageParent(voyage.VOY_Id, mail, dateFichier);
            else if (profil == "chauffeur") accueil = new AccueilPageTransporteur(voyage.VOY_Id, mail, dateFichier);
            else accueil = new AccueilPage(voyage.VOY_Id, mail, dateFichier);

            await Navigation.PushAsync(accueil);
            Navigation.RemovePage(this); //La page d'accueil du voyage prend la place de la liste des voyages
        }

        // Date du fichier du voyage sur le serveur (updated_at), null si elle ne peut pas être lue
        async Task<string> DateFichierServeur(int idVoyage)
        {
            string RestUrl = Constants.RestJson + idVoyage + "/" + idVoyage + "_VOY.json";

            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

            using HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeaderValue);

            try
            {
                string result = await client.GetStringAsync(new Uri(RestUrl));
                RootobjectV voys = JsonConvert.DeserializeObject<RootobjectV>(result);
                foreach (Voyage voy in voys.voyages)
                {
                    if (voy.VOY_Id == idVoyage)
                        return voy.updated_at;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"				ERROR {0}", ex.Message);
            }
            return null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModel.VoyageList.Count == 0 && !viewModel.PasDeVoy)
                viewModel.LoadVoyageCommand.Execute(null);
        }
    }
}

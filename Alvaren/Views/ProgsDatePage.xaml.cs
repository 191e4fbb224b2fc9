using Alvaren.Models;
using Alvaren.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    /// <summary>
    /// Affiche une page contenant la structure des programmes d'un voyage donné.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgsDatePage : ContentPage
    {
        /// <summary>
        /// La vue modèle de la page, permet de charger dynamiquement la structure des programmes d'un voyage donné.
        /// </summary>
        ProgsDateViewModel dateViewModel;
        
        /// <summary>
        /// Mail de l'utilisateur utilisateur pour les futures requetes api.
        /// </summary>
        public string mail;

        /// <summary>
        /// Profil de l'utilisateur pour les futures requetes api
        /// </summary>
        public string profil;

        /// <summary>
        /// Constructeur de la page
        /// </summary>
        /// <param name="email">Mail de l'utilisateur</param>
        /// <param name="idVoyage">Identifiant du voyage</param>
        public ProgsDatePage(int idVoyage, string email, string argProfil)
        {
            InitializeComponent();

            // The view model is kept in a field so OnAppearing can check its list.
            BindingContext = dateViewModel = new ProgsDateViewModel(idVoyage);

            mail = email;
           
            Title = "Programme";

            profil = argProfil;

        }

        private async void OnProgDateSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var prestation = args.SelectedItem as Prestation;
            // Clearing SelectedItem below raises this event again with a null item, and returning
            // here stops it from opening a second page.
            if (prestation == null)
                return;
            // The next page takes the date and trip number from the selected item, not from the
            // trip passed to this page.
            DateTime datePrestation = prestation.IFD_Date;
            int voyage = prestation.IFD_Voy_Num;
            await Navigation.PushAsync(new ProgsPage(datePrestation,voyage, mail, profil));

            //désélectionne l'élément dans la liste
            ProgsDateListView.SelectedItem = null;
        }

        /// <summary>
        /// Évènement se déclenchant lors de l'ouverture de la vue
        /// Charge la liste de prestations dynamiquement grâce au ViewModel
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The list is loaded only while it is empty, so coming back from a ProgsPage keeps the
            // items already shown and does not fetch them again.
            if (dateViewModel.ProgsDate.Count == 0)
                dateViewModel.LoadProgsDateCommand.Execute(null);
        }
    }
}

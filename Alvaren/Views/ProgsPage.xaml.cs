using Alvaren.Models;
using Alvaren.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    /// <summary>
    /// Affiche une page contenant la liste des prestations d'une date donnée d'un voyage donné
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgsPage : ContentPage
    {
        /// <summary>
        /// La vue modèle de la page, permet de charger dynamiquement la liste des prestations dans la liste déroulante.
        /// </summary>
        ProgsViewModel viewModel;

        /// <summary>
        /// Identifiant du voyage
        /// </summary>
        public int idvoyage;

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
        /// <param name="date">Date de la prestation</param>
        /// <param name="voyage">Identifiant du voyage</param>
        public ProgsPage(DateTime date, int voyage, string email, string argProfil)
        {
            InitializeComponent();

            // The view model is kept in a field so OnAppearing can check its list.
            BindingContext = viewModel = new ProgsViewModel(date, voyage);
            idvoyage = voyage;
            mail = email;
            profil = argProfil;
        }

        private async void OnProgSelected(object sender, SelectedItemChangedEventArgs args)
        {
            // The "parent" profile never opens the detail page. The handler returns before the
            // selection is cleared.
            if(profil == "parent")
                return;
            var prestation = args.SelectedItem as Prestation;
            // Clearing SelectedItem below raises this event again with a null item, and nothing is
            // opened then.
            if (prestation == null)
                return;
            
            // Each selection builds its own detail view model from the chosen item, and the
            // profile is passed on to the detail page.
            await Navigation.PushAsync(new ProgDetailPage(profil, new ProgDetailViewModel(prestation)));

            //désélectionne l'élément dans la liste
            ProgsListView.SelectedItem = null;
        }

        /// <summary>
        /// Évènement se déclenchant lors de l'ouverture de la vue
        /// Charge la liste de prestations dynamiquement grâce au ViewModel
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The list is loaded only while it is empty, so returning from a detail page does not
            // fetch it again.
            if (viewModel.Progs.Count == 0)
                viewModel.LoadPrestsCommand.Execute(null);
        }
    }
}

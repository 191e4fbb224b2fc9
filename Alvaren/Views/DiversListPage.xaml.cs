/*
 * Shows a list of miscellaneous Prestation items for one voyage, bound to a DiversViewModel built
 * from the voyage id. Items load the first time the page appears with an empty list. Tapping an
 * item opens a detail page and then clears the selection. The home button pushes a home page
 * chosen by the profile string, then pops to the root.
 */
using System;

using Alvaren.Models;
using Alvaren.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiversListPage : ContentPage
    {

        public int voyage;
        public string mail;
        public string profil;
        DiversViewModel viewModel;

        private string dateFichier;
        public DiversListPage(int idVoyage, string email, string argProfil, string argDateFichier)
        {
            InitializeComponent();
            BindingContext = viewModel = new DiversViewModel(idVoyage);

            voyage = idVoyage;
            mail = email;
            profil = argProfil;
            dateFichier = argDateFichier;

        }

        async void OnDiversSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var prestation = args.SelectedItem as Prestation;
            // Clearing the selection at the end of this handler raises the event again with a null
            // item, which this check ignores.
            if (prestation == null)
                return;

            await Navigation.PushAsync(new ProgDetailPage(profil, new ProgDetailViewModel(prestation)));
            // Clearing the selection lets the same item be tapped again.
            DiversListView.SelectedItem = null;
        }

       
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading only when the list is empty keeps a return from the detail page from loading
            // the list again.
            if (viewModel.Divers.Count == 0)
                viewModel.LoadDiversCommand.Execute(null);
        }


        private void AccueilButtonClicked(object sender, EventArgs e)
        {

               // Any profile other than "parent" or "chauffeur" gets the default AccueilPage.
               if (profil == "parent")
            {
                Navigation.PushAsync(new AccueilPageParent(voyage, mail, dateFichier));
            }
            else if (profil == "chauffeur")
            {
                Navigation.PushAsync(new AccueilPageTransporteur(voyage, mail, dateFichier));
            }
            else
            {
                Navigation.PushAsync(new AccueilPage(voyage, mail, dateFichier));
            }
            Navigation.PopToRootAsync();
     }

    }
}

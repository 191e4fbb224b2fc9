/*
 * Shows the transport services of one voyage through a TransportsViewModel built from the voyage
 * id and a flag, and loads that list when the page appears with it empty. Selecting a row opens
 * its detail page unless the profile is "parent". The home button pushes a home page picked by
 * profile, then pops to the root. The map button counts stored transport services that have GPS
 * coordinates and opens the map only if it found at least one.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Alvaren.Models;
using Alvaren.Views;
using Alvaren.ViewModels;

namespace Alvaren.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TranspListPage : ContentPage
	{
        private TransportsViewModel viewModel;
	    public int voyage;
        public List<Prestation> list;
        /// <summary>
        /// Counts GPS-located transport services for the map button; it is set to zero only in the
        /// constructor, so it keeps growing across clicks.
        /// </summary>
        public int compteur;
        public string mail;
        public string profil;
        public string dateFichier;

		public TranspListPage (int idVoyage,string email,string argProfil,bool etat,string argDateFichier)
		{
            compteur = 0;
			InitializeComponent ();

            BindingContext = viewModel = new TransportsViewModel(idVoyage,etat) ;

            voyage = idVoyage;
            mail = email;
            profil = argProfil;
            dateFichier = argDateFichier;
        }

        async void OnTransportSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (profil == "parent")
                return;

            var prestation = args.SelectedItem as Prestation;
            // Clearing the selection below raises this event again with a null item, which stops
            // here.
            if (prestation == null)
                return;

            // Once the detail page has been pushed, the selection is cleared so that tapping the
            // same row again counts as a change.
            await Navigation.PushAsync(new ProgDetailPage(profil,new ProgDetailViewModel(prestation)));

            // Manually deselect item.
            TranspListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading only when the list is empty keeps a return from a detail page from reloading
            // it.
            if (viewModel.Transports.Count == 0)
                viewModel.LoadTransportsCommand.Execute(null);
        }

        void AccueilButtonClicked(object sender, EventArgs e)
        {
            if (profil == "parent") Navigation.PushAsync(new AccueilPageParent(voyage, mail, dateFichier));
            else if (profil == "chauffeur") Navigation.PushAsync(new AccueilPageTransporteur(voyage, mail, dateFichier));
            else Navigation.PushAsync(new AccueilPage(voyage, mail, dateFichier));
            // Neither the push nor this pop is awaited.
            Navigation.PopToRootAsync();
        }

        // affichage sur la carte
        private async void OnCarteClicked(object sender, EventArgs e)
        {
            // on teste qu'il y a des points GPS
            var prestations = App.Database.GetPrestsVoyageAsync(voyage);
            if (prestations != null)
            {
                list = await prestations;
                foreach (Prestation presta in list)
                {
                    // A service counts only if it is of type "TRSP" and both coordinates are
                    // neither null, "NULL" nor empty; a latitude of "NULL" skips it.
                    if (presta.IFD_GPS_Lat != null && presta.IFD_GPS_Long != null && presta.IFD_GPS_Lat != "NULL" && presta.IFD_GPS_Long != "NULL" && presta.IFD_GPS_Lat != "" && presta.IFD_GPS_Long != "" && presta.IFD_Presta_Type == "TRSP")
                    {
                        compteur = compteur + 1;
                    }
                }
            }
            if (compteur == 0)
                Device.BeginInvokeOnMainThread(async () => {
                    await DisplayAlert("Carte", "Pas de points GPS renseignés", "OK");
                });
            else
            {
                await Navigation.PushAsync(new CarteListPrestation(voyage,"TRSP"));
            }
        }
    }
}

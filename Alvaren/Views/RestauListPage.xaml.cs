/*
 * Shows a trip's restaurant stops, using a RestauViewModel built from the trip id as the binding
 * context. When the page appears, the list is loaded if it is still empty. Selecting an item opens
 * its detail page, except for the "parent" profile. The home button picks a home page by profile.
 * The map button counts restaurant stops that have GPS coordinates, then either opens the map page
 * or shows an alert.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.ViewModels;
using Alvaren.Models;

namespace Alvaren.Views
{
    #region ##### PARTIE XAML #####
#pragma warning disable RECS0165
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RestauListPage : ContentPage
	{
		/// <summary>
		/// Also the BindingContext: its Restau collection backs the list and its LoadRestauCommand
		/// fills it.
		/// </summary>
		private RestauViewModel viewModel;
		public int voyage;
		public List<Prestation> list;
		public int compteur;
		/// <summary>
		/// profil drives behaviour: "parent" blocks detail navigation, "parent" and "chauffeur"
		/// each get their own home page, and any other value goes to AccueilPage.
		/// </summary>
		public string mail; public string profil;
		public string dateFichier;

        #region ##### AFFICHAGE DE LA PAGE AVEC LES POINTS DE RESTAU #####
        public RestauListPage (int idVoyage, string email, string argProfil, string argDateFichier)
		{
			compteur = 0;
			InitializeComponent();
			BindingContext = viewModel = new RestauViewModel(idVoyage);
			voyage = idVoyage;
			mail = email;
			profil = argProfil;
			dateFichier = argDateFichier;
		}
        #endregion

        #region ##### EMPLACEMENT SELECTIONNE AFFICHAGE DES DETAILS #####
        async void OnRestauSelected(object sender, SelectedItemChangedEventArgs args)
		{
			// Parent profiles get no detail page, and the selection is not cleared.
			if (profil == "parent") return;
			var prestation = args.SelectedItem as Prestation;
			if (prestation == null)
				return;
			await Navigation.PushAsync(new ProgDetailPage(profil, new ProgDetailViewModel(prestation)));

			// On désélectionne l'élément du ListView
			RestauListView.SelectedItem = null;
		}
        #endregion
        
        #region ##### APPARITION DE LA PAGE #####
        protected override void OnAppearing()
		{
			base.OnAppearing();

			// Loading only when Restau is empty means coming back from a detail page does not
			// reload the list.
			if (viewModel.Restau.Count == 0)
				viewModel.LoadRestauCommand.Execute(null);
		}
        #endregion

        #region ##### RETOUR ACCUEIL #####
        void AccueilButtonClicked(object sender, EventArgs e)
        {
			if (profil == "parent") Navigation.PushAsync(new AccueilPageParent(voyage, mail, dateFichier));
			else if (profil == "chauffeur") Navigation.PushAsync(new AccueilPageTransporteur(voyage, mail, dateFichier));
			else Navigation.PushAsync(new AccueilPage(voyage, mail, dateFichier));
			// Runs right after the role-specific home page is pushed, popping the stack back to
			// its root page.
			Navigation.PopToRootAsync();
		}
        #endregion

        #region ##### CLIC CARTE #####
        async void OnCarteClicked(object sender, EventArgs e)
		{

			var prestations = App.Database.GetPrestsVoyageAsync(this.voyage);
            if (prestations != null)
            {
                list = await prestations;
                foreach (var prestation in list)
                {
                    // A stop counts only if its type is "RESTAU" and neither coordinate is null,
                    // the text "NULL", or empty. For example, latitude "45.1" with longitude
                    // "NULL" is skipped.
                    if (prestation.IFD_GPS_Lat != null && prestation.IFD_GPS_Long != null && prestation.IFD_GPS_Lat != "NULL" && prestation.IFD_GPS_Long != "NULL"
                        && prestation.IFD_GPS_Lat != "" && prestation.IFD_GPS_Long != "" && prestation.IFD_Presta_Type == "RESTAU") // si le point GPS a été renseigné
                    {
                        compteur ++;
                    }
                }
            }

            // If no stop was counted, the map page is not opened and an alert is shown instead.
            if (compteur == 0)
            {
                Device.BeginInvokeOnMainThread(async () => // pour affichage intempestif
                {
                    await DisplayAlert("Carte", "Pas de points GPS renseignés", "OK");
                });
            }
            else
            {
                await Navigation.PushAsync(new CarteListPrestation(voyage, "RESTAU"));
            }

        }
        #endregion
        
    }
    #endregion
}

/*
 * Shows the accommodation list of one trip through a HebergementViewModel bound to the page, and
 * loads that list when the page appears with no items. The trip id, email, profile and file date
 * given to the constructor are kept and passed on to the pages it opens. The profile steers
 * navigation: "parent" cannot open an item's details, and the home button picks a home page for
 * each profile. The map button counts the trip's accommodation items from App.Database that have
 * usable GPS coordinates, and opens the map only if at least one is found.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.Views;
using Alvaren.ViewModels;
using Xamarin;
using System.Threading.Tasks;

namespace Alvaren.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HebListPage : ContentPage
	{
		HebergementViewModel viewModel;
		public int voyage;
		public IEnumerable<Prestation> list;
		public List<Prestation> listP;
		public int compteur;
		public string mail;
        public string profil;
        public string dateFichier;

		public HebListPage(int idVoyage, string email, string argProfil, string argDateFichier)
		{
			compteur = 0;
			InitializeComponent ();
			// The same view model instance is the binding source and is kept for OnAppearing to
			// check and load.
			BindingContext = viewModel = new HebergementViewModel(idVoyage);
			this.voyage = idVoyage;
			this.mail = email;
            this.profil = argProfil;
            this.dateFichier = argDateFichier;
		}

		async void OnHebSelected(object sender, SelectedItemChangedEventArgs args)
		{
            // Selections made under the "parent" profile open nothing.
            if (this.profil == "parent")
                return;

			var prestation = args.SelectedItem as Prestation;
			if (prestation == null)
				return;

			await Navigation.PushAsync(new ProgDetailPage(this.profil, new ProgDetailViewModel(prestation)));

			// Manually deselect item.
			HebListView.SelectedItem = null;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Loads only when the list is empty, so coming back to the page does not reload it.
			if (viewModel.Heb.Count == 0)
				viewModel.LoadHebCommand.Execute(null);
		}

		void AccueilButtonClicked(object sender, EventArgs e)
		{
            if (this.profil == "parent")
                this.Navigation.PushAsync(new AccueilPageParent(this.voyage, this.mail, this.dateFichier));
            else if (this.profil == "chauffeur")
                this.Navigation.PushAsync(new AccueilPageTransporteur(this.voyage, this.mail, this.dateFichier));
            else
                this.Navigation.PushAsync(new AccueilPage(this.voyage, this.mail, this.dateFichier));

            Navigation.PopToRootAsync();
		}

        async void OnCarteClicked(object sender, EventArgs e)
        {

            Task<List<Prestation>> prestations = App.Database.GetPrestsVoyageAsync(voyage);
            if (prestations != null)
            {
                listP = await prestations;

                foreach (Prestation presta in listP)
                {
                    // An item counts only if its type is "HEB" and neither coordinate is null, the
                    // text "NULL" or empty.
                    if (presta.IFD_GPS_Lat != null && presta.IFD_GPS_Long != null && presta.IFD_GPS_Lat != "NULL" && presta.IFD_GPS_Long != "NULL" && presta.IFD_GPS_Lat != "" && presta.IFD_GPS_Long != "" && presta.IFD_Presta_Type == "HEB")
                    {
                        compteur++;
                    }
                }
            }

            // When no item was counted, an alert is shown instead of the map.
            if (compteur == 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Carte", "Pas de points GPS renseignés", "OK");
                });


            }
            else
            {
                await Navigation.PushAsync(new CarteListPrestation(this.voyage, "HEB"));
            }

        }
	}
}

/*
 * View model that fills an observable list with a trip's "VIS" prestations, optionally only those
 * dated today or later. Loading runs through LoadVisitesCommand, which captures the trip id and
 * the filter flag passed to the constructor.
 */
using Alvaren.Data;
using Alvaren.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Alvaren.ViewModels
{
	public class VisitesViewModel : BaseViewModel
    {
        public List<Prestation> list;
        public bool Compteur;
        public Button btnCarte;
        public ObservableCollection<Prestation> Visites { get; set; }
        public Command LoadVisitesCommand {get;set;}
        public VisitesViewModel(int idVoyage, bool etat)
        {
			Title = "Visites";
			Visites = new ObservableCollection<Prestation>();
            LoadVisitesCommand = new Command(async () => await ExecuteLoadVisitesCommand(idVoyage, etat));
        }
		private async Task ExecuteLoadVisitesCommand(int idVoyage, bool etat)
		{
			// IsBusy drops a second load while one is running, and the finally block always clears
			// it.
			if (IsBusy)
				return;

			IsBusy = true;

			try
			{
				Visites.Clear();
                IEnumerable<Prestation> prestations = await  GetPrestTypeVisite(idVoyage, etat);
				foreach (var prestation in prestations)
				{
                    // When IFD_HeureMasque is "Vrai", the hour is blanked on the prestation object
                    // itself before it is shown.
                    if (prestation.IFD_HeureMasque == "Vrai")
                    {
                        prestation.IFD_Heure = "";
                    }
					Visites.Add(prestation);
				}
			}
			catch (Exception ex)
			{
				// Exceptions are only logged, so Visites may be left empty or partly filled.
				Debug.WriteLine(ex);
			}
			finally
			{
				IsBusy = false;
			}
		}

		public async Task<IEnumerable<Prestation>> GetPrestTypeVisite(int idVoyage, bool etat)
		{
            DateTime DateDuJour = DateTime.Today;
            List<Prestation> prestations;
            // etat true also requires IFD_Date ≥ DateTime.Today (midnight), so any time today
            // still passes.
            if (etat)
            {
                 prestations = await App.Database.GetPrestsVoyageAsync(idVoyage);
                // The Where is lazy and is only evaluated when the caller enumerates the result.
                return await Task.FromResult(prestations.Where(arg => (arg.IFD_Presta_Type == "VIS" && (arg.IFD_Date >= DateDuJour))));
            }
            else
            {
                prestations = await App.Database.GetPrestsVoyageAsync(idVoyage);
                return await Task.FromResult(prestations.Where(arg => (arg.IFD_Presta_Type == "VIS")));
            }
		}
	}
}

/*
 * Shows the prestations of one voyage whose type is "RESTAU". LoadRestauCommand captures the
 * voyage id and runs the loader, which clears Restau and gets the filtered sequence from
 * GetPrestTypeRestau. It empties IFD_Heure where IFD_HeureMasque is "Vrai" and adds each item.
 * IsBusy blocks a second run while one is pending.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.Views;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alvaren.ViewModels
{
    public class RestauViewModel : BaseViewModel
    {

        public ObservableCollection<Prestation> Restau { get; set; }
        public Command LoadRestauCommand { get; set; }
        public List<Prestation> list ;
        public bool Compteur = false;

        public RestauViewModel(int idVoyage)
        {
            Title = "Restauration";
            Restau = new ObservableCollection<Prestation>();
            LoadRestauCommand = new Command(async () => await ExecuteLoadRestauCommand(idVoyage));

        }

        async Task ExecuteLoadRestauCommand(int idVoyage)
        {
            // A call made during a pending load returns immediately, so two loops never add into
            // Restau at once.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Restau.Clear();
                var prestations = await GetPrestTypeRestau(idVoyage);
                foreach (var prestation in prestations)
                {
                    // Only the exact string "Vrai" hides the hour; null or other values keep it.
                    if (prestation.IFD_HeureMasque == "Vrai") { prestation.IFD_Heure = ""; }
                    Restau.Add(prestation);
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged, and Restau keeps any items added before the failure.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<IEnumerable<Prestation>> GetPrestTypeRestau(int idVoyage)
        {
            
            List<Prestation> prestations = await App.Database.GetPrestsVoyageAsync(idVoyage);


            // Exact, case-sensitive match; a type of "restau" or "RESTAU " is not kept.
            return await Task.FromResult(prestations.Where(arg => arg.IFD_Presta_Type == "RESTAU"));
        }
    }

    
}

/*
 * Shows the prestations of one voyage whose type is "HEB", "COR" or "CEN". LoadHebCommand captures
 * the voyage id and runs the loader, which clears Heb and gets the filtered sequence from
 * GetPrestTypeHeb. It blanks IFD_Heure wherever IFD_HeureMasque is "Vrai" and adds each item in
 * the order the database returned them.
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
    public class HebergementViewModel : BaseViewModel
    {

        public ObservableCollection<Prestation> Heb { get; set; }
        public Command LoadHebCommand { get; set; }
        public List<Prestation> list;
        public bool Compteur = false;

        public HebergementViewModel(int idVoyage)
        {
            Title = "Hebergements";
            Heb = new ObservableCollection<Prestation>();
            LoadHebCommand = new Command(async () => await ExecuteLoadHebCommand(idVoyage));

        }

        async Task ExecuteLoadHebCommand(int idVoyage)
        {
            // A call arriving while a load is still pending returns immediately instead of
            // clearing Heb under the running loop.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Heb.Clear();
                var prestations = await GetPrestTypeHeb(idVoyage);
                foreach(var prestation in prestations)
                {
                // Only the exact string "Vrai" empties the hour; null or any other value leaves it
                // as stored.
                if (prestation.IFD_HeureMasque == "Vrai") { prestation.IFD_Heure = ""; }
                    Heb.Add(prestation);
                }
                
            }
            catch (Exception ex)
            {
                // The exception is swallowed after logging, and Heb keeps whatever was added
                // before the failure.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<IEnumerable<Prestation>> GetPrestTypeHeb(int idVoyage)
        {
            
            List<Prestation> prestations = await App.Database.GetPrestsVoyageAsync(idVoyage);
            

            // An item is kept when its type equals any one of the three codes. For example, types
            // "HEB", "VIS" and "CEN" yield the first and third items.
            return await Task.FromResult(prestations.Where(arg => arg.IFD_Presta_Type == "HEB" || arg.IFD_Presta_Type == "COR" || arg.IFD_Presta_Type == "CEN" ));
        }
    }

    
}

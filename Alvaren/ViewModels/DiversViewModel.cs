/*
 * Shows the prestations of one voyage whose IFD_Presta_Type is "DIV". LoadDiversCommand captures
 * the voyage id and runs the loader, which clears Divers and gets the filtered sequence from
 * GetPrestTypeDivers. It then blanks IFD_Heure where IFD_HeureMasque is "Vrai" and adds each item,
 * while IsBusy blocks a second run during a pending one.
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
    public class DiversViewModel : BaseViewModel
    {

        public ObservableCollection<Prestation> Divers { get; set; }
        public Command LoadDiversCommand { get; set; }
        public List<Prestation> list;

        public DiversViewModel(int idVoyage)
        {
            Title = "Divers";
            Divers = new ObservableCollection<Prestation>();
            LoadDiversCommand = new Command(async () => await ExecuteLoadDiversCommand(idVoyage));

        }

        async Task ExecuteLoadDiversCommand(int idVoyage)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Divers.Clear();
                var prestations = await GetPrestTypeDivers(idVoyage);
                foreach (var prestation in prestations)
                {
                    // Only the exact string "Vrai" clears the hour; any other value, null
                    // included, keeps it.
                    if (prestation.IFD_HeureMasque == "Vrai") { prestation.IFD_Heure = ""; }
                    Divers.Add(prestation);
                }

            }
            catch (Exception ex)
            {
                // Errors go only to debug output, so a failed load can leave Divers empty or
                // partial.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<IEnumerable<Prestation>> GetPrestTypeDivers(int idVoyage)
        {
            
            List<Prestation> prestations = await App.Database.GetPrestsVoyageAsync(idVoyage);


            // Where is deferred, so the type test runs while the caller's foreach enumerates the
            // sequence; Task.FromResult only wraps it.
            return await Task.FromResult(prestations.Where(arg => arg.IFD_Presta_Type == "DIV"));
        }
    }

    
}

/*
 * Lists the transport prestations (type "TRSP") of one voyage, either all of them or only those
 * dated today or later, as chosen by the etat flag given to the constructor. The command captures
 * both values. The loader clears Transports, blanks hidden hours and adds each item from
 * GetPrestTypeTransport, and IsBusy blocks overlapping runs.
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
    class TransportsViewModel : BaseViewModel
    {

        public ObservableCollection<Prestation> Transports { get; set; }
        public Command LoadTransportsCommand { get; set; }

        public TransportsViewModel(int idVoyage , bool etat)
        {
            Title = "Transports";
            Transports = new ObservableCollection<Prestation>();
            LoadTransportsCommand = new Command(async () => await ExecuteLoadTransportsCommand(idVoyage,etat));

        }

        async Task ExecuteLoadTransportsCommand(int idVoyage,bool etat)
        {
            // A call arriving while a load is pending returns without touching Transports.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Transports.Clear();
               
                var prestations = await GetPrestTypeTransport(idVoyage,etat);
                foreach (var prestation in prestations)
                {
                    if (prestation.IFD_HeureMasque == "Vrai") { prestation.IFD_Heure = ""; }
                    Transports.Add(prestation);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and Transports may be left empty or partial.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<IEnumerable<Prestation>> GetPrestTypeTransport(int idVoyage, bool etat)
        {

            List<Prestation> prestations;
            // Today is midnight of the current local date, so with etat true an IFD_Date at any
            // time today passes and any earlier day is dropped.
            DateTime DateDuJour = DateTime.Today;
            // Both branches load the same voyage list; only the filter differs, and etat false
            // adds no date condition.
            if (etat) 
            { 
                prestations = await App.Database.GetPrestsVoyageAsync(idVoyage);
                return await Task.FromResult(prestations.Where(arg => arg.IFD_Presta_Type == "TRSP" && arg.IFD_Date >= DateDuJour)); 
            }
            else
            {
                prestations = await App.Database.GetPrestsVoyageAsync(idVoyage);
                return await Task.FromResult(prestations.Where(arg => arg.IFD_Presta_Type == "TRSP")); 
            }
        }
    }
}

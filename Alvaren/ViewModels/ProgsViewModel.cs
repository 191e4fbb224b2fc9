/*
 * Lists the prestations of one voyage that fall on one date, each tagged with an icon file chosen
 * from its type. The title is the date formatted as weekday, day and month name. LoadPrestsCommand
 * captures the date and voyage and runs the loader, which clears Progs and takes the filtered
 * sequence from GetProgByDateAsync. The loader then blanks hidden hours, sets PrestaImage and adds
 * each item.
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
    public class ProgsViewModel : BaseViewModel
    {
        public ListView ProgsListView;
        public ObservableCollection<Prestation> Progs { get; set; }
        public Command LoadPrestsCommand { get; set; }

        public ProgsViewModel(DateTime date , int voyage)
        {
            // dddd and MMMM give the current culture's full day and month names, and dd pads the
            // day to two digits.
            Title = string.Format("{0:dddd dd MMMM}", date);
            Progs = new ObservableCollection<Prestation>();
            LoadPrestsCommand = new Command(async () => await ExecuteLoadPrestsCommand(date , voyage));
           
        }

        async Task ExecuteLoadPrestsCommand(DateTime date, int voyage)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Progs.Clear();

                var programmes = await GetProgByDateAsync(date, voyage);
                
                foreach (var prestation in programmes)
                {
                    if (prestation.IFD_HeureMasque == "Vrai") { prestation.IFD_Heure = "" ;}
                    // Types match exactly, and "HEB", "COR" and "CEN" share one icon. A type
                    // outside these groups keeps whatever PrestaImage it already had.
                    if (prestation.IFD_Presta_Type == "VIS") {prestation.PrestaImage = "VisitesNoir.png"; }
                    if (prestation.IFD_Presta_Type == "HEB" || prestation.IFD_Presta_Type == "COR" || prestation.IFD_Presta_Type == "CEN") { prestation.PrestaImage = "HebergementNoir.png"; }
                    if (prestation.IFD_Presta_Type == "TRSP") { prestation.PrestaImage = "TransportsNoir.png"; }
                    if (prestation.IFD_Presta_Type == "RESTAU") { prestation.PrestaImage = "RestaurationNoir.png"; }
                    if (prestation.IFD_Presta_Type == "DIV") { prestation.PrestaImage = "PrestationsNoir.png"; }
                    Progs.Add(prestation);
                }
            }
            catch (Exception ex)
            {
                // Only logged, so Progs can remain partly filled after a failure.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task<IEnumerable<Prestation>> GetProgByDateAsync(DateTime date, int voyage)
        {
            // Result blocks until the database task finishes.
            List<Prestation> programmes = App.Database.GetPrestsVoyageAsync(voyage).Result;

            // DateTime equality also compares the time of day, so an IFD_Date with a different
            // time from date is not kept.
            return await Task.FromResult(programmes.Where(arg => arg.IFD_Date == date));
        }
    }

    
}

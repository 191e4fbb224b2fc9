/*
 * Fills ProgsDate with the prestations that GetPrestsDate returns for one voyage, in the order
 * received and without changing them. The command captures the voyage id. IsBusy makes a call that
 * arrives during a pending load return at once, and a failure is only written to debug output,
 * possibly after Clear has already emptied the list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using Alvaren.Models;
using Alvaren.Views;

namespace Alvaren.ViewModels
{
    public class ProgsDateViewModel : BaseViewModel
    {
        public ObservableCollection<Prestation> ProgsDate { get; set; }
        public Command LoadProgsDateCommand { get; set; }
        public List<string> list;

        public ProgsDateViewModel(int idVoyage)
        {
            Title = "Programme";
            ProgsDate = new ObservableCollection<Prestation>();
            LoadProgsDateCommand = new Command(async () => await ExecuteLoadProgsDateCommand(idVoyage));

        }

        async Task ExecuteLoadProgsDateCommand(int idVoyage)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                ProgsDate.Clear();
                var dates = await App.Database.GetPrestsDate(idVoyage);
                foreach (var prestation in dates)
                {
                    ProgsDate.Add(prestation);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

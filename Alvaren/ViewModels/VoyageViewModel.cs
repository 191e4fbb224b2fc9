/*
 * View model that loads the trips visible to one e-mail into an observable list and sets PasDeVoy
 * when there are none. Loading runs through LoadVoyageCommand, which uses the e-mail stored by the
 * constructor.
 */
using Alvaren.Data;
using Alvaren.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Alvaren.ViewModels
{
    public class VoyageViewModel : BaseViewModel
    {
        public List<string> list;
        public string email;
        public bool PasDeVoy;

        public ObservableCollection<Voyage> VoyageList { get; set; }
        public Command LoadVoyageCommand { get; set; }

        public VoyageViewModel(string mail)
        {
            Title = "Voyage";
            email = mail;
            VoyageList = new ObservableCollection<Voyage>();
            LoadVoyageCommand = new Command(async () => await ExecuteLoadVoyageCommand(email));
        }
        private async Task ExecuteLoadVoyageCommand(string email)
        {
            // IsBusy drops overlapping loads, and the finally block always clears it.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                VoyageList.Clear();
                // Either of the two constant accounts gets every trip from the admin query. Any
                // other e-mail is first resolved to a user, and that user's id selects the trips.
                if (email == Constants.AdminUser || email == Constants.RaltarexUser)
                {
                    List<Voyage> voyages = await App.Database.GetVoyageAdminAsync();
                    foreach (var voyage in voyages)
                    {
                        VoyageList.Add(voyage);
                    }
                }
                else
                {
                    // Result blocks until the user lookup finishes, and the user id is then needed
                    // for the trip query.
                    User utilisateur = App.Database.GetUserAsync(email).Result;
                    List<Voyage> voyages = await App.Database.GetVoyageAsync(utilisateur.id);

                    foreach (var voyage in voyages)
                    {
                        VoyageList.Add(voyage);
                    }
                }
                // Set only after a successful load; if an exception is caught, PasDeVoy keeps its
                // previous value.
                if (VoyageList.Count > 0)
                    PasDeVoy = false;
                else
                    PasDeVoy = true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

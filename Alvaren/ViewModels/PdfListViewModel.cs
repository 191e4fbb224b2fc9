/*
 * Loads the PDF documents of one voyage from the local database and shows those with a non-empty
 * file name in PdfList. The command captures the profile and voyage id. The loader passes the id
 * as a string to GetPdfListAsync, which keeps "VOY" entries whose PDF_VoyNum matches that string
 * and then applies a profile-dependent mask filter. IsBusy stops overlapping runs.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Alvaren.Views;
using Alvaren.Models;
using System.Net.Http;
using Newtonsoft.Json;

using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Alvaren.ViewModels
{
    public class PdfListViewModel : BaseViewModel
    {
        public ListView PdfListView;
        private string profil;

        public ObservableCollection<PDF> PdfList { get; set; }
        public Command LoadPdfListCommand { get; set; }

        public PdfListViewModel(string argProfil, int voyage)
        {
            profil = argProfil;
            PdfList = new ObservableCollection<PDF>();
            LoadPdfListCommand = new Command(async () => await ExecuteLoadPdfListCommand(profil, voyage));

        }

        async Task ExecuteLoadPdfListCommand(string profil, int voyage)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
               
                PdfList.Clear();
                // The voyage number is compared as text, so 12 matches a PDF_VoyNum of "12" but
                // not "012".
                var Pdf = await GetPdfListAsync(profil, voyage.ToString());
                foreach(var pdf in Pdf)
                {
                    // Only an empty file name is dropped; null passes this test.
                    if(pdf.PDF_NomFichier != "")
                    {
                        PdfList.Add(pdf);
                    }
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

        public async Task<IEnumerable<PDF>> GetPdfListAsync(string profil, string voyage)
        {
            // Result waits synchronously for the database task before any filtering starts.
            List<PDF> pdflist = App.Database.GetPdfListAsync(voyage).Result;

            // For "prof" an entry also needs PDF_MasquerP equal to "Faux", and for "chauffeur"
            // PDF_MasquerC equal to "Faux". Any other profile skips the mask check.
            if (profil == "prof") return await Task.FromResult(pdflist.Where(arg => arg.PDF_PrestaType == "VOY" && arg.PDF_VoyNum == voyage && arg.PDF_MasquerP == "Faux"));
            if (profil == "chauffeur") return await Task.FromResult(pdflist.Where(arg => arg.PDF_PrestaType == "VOY" && arg.PDF_VoyNum == voyage && arg.PDF_MasquerC == "Faux"));

            return await Task.FromResult(pdflist.Where(arg => arg.PDF_PrestaType == "VOY" && arg.PDF_VoyNum == voyage )); 
        }

    }
}

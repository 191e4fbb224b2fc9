/*
 * Holds a list of PDF entries handed in by the caller and shows those with a non-empty file name.
 * The constructor copies the given list into PdfListPresta and wires LoadPdfListPrestaCommand with
 * the profile and the caller's list. GetPdfListAsync narrows a list to "VOY" entries and then
 * applies a mask filter chosen by profile.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;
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
    public class PdfListPrestaViewModel : BaseViewModel
    {
        public ListView PdfListPrestaView;
        private string profil;

        public List<PDF> PdfListPresta { get; set; }
        public Command LoadPdfListPrestaCommand { get; set; }

        public PdfListPrestaViewModel(string argProfil, List<PDF> list)
        {
            profil = argProfil;
            // A copy, so clearing PdfListPresta in the loader leaves the caller's list, which the
            // loader reads from, intact.
            PdfListPresta = new List<PDF>(list);
            LoadPdfListPrestaCommand = new Command(async () => await ExecuteLoadPdfListCommand(profil, list));

        }

        async Task ExecuteLoadPdfListCommand(string profil, List<PDF> list)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
               
                PdfListPresta.Clear();
                var Pdf = await GetPdfListAsync(profil, list);
                // The loop reads the list passed in. A null file name passes the test; only an
                // empty string is skipped.
                foreach(var pdf in list)
                {
                    if(pdf.PDF_NomFichier != "")
                    {
                        PdfListPresta.Add(pdf);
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

        public async Task<IEnumerable<PDF>> GetPdfListAsync(string profil, List<PDF> list)
        {
            List<PDF> pdflist = list;

            // "prof" keeps entries whose PDF_MasquerP is exactly "Faux", and "chauffeur" tests
            // PDF_MasquerC the same way. Any other profile, null included, gets every "VOY" entry,
            // and a null mask value fails the "Faux" test.
            if (profil == "prof") return await Task.FromResult(pdflist.Where(arg => arg.PDF_PrestaType == "VOY" && arg.PDF_MasquerP == "Faux"));
            if (profil == "chauffeur") return await Task.FromResult(pdflist.Where(arg => arg.PDF_PrestaType == "VOY" && arg.PDF_MasquerC == "Faux"));

            return await Task.FromResult(pdflist.Where(arg => arg.PDF_PrestaType == "VOY"));
        }

    }
}

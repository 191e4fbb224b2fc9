/*
 * Removes one voyage's stored PDFs as soon as the object is constructed. The voyage's PDF rows are
 * read, and each named file is deleted from the folder that DevicePath picks. Then every PDF row
 * with that voyage number is deleted. Calls are blocked on, and any exception sets App.etat to
 * erreur.erreur_serveur_SincroPrestations and is logged.
 */
using System;
using System.Collections.Generic;
using Alvaren.Models;
using System.Diagnostics;
using System.IO;
using Xamarin.Forms;

namespace Alvaren.Data
{
    class SuppJsonPdf{
        
        public SuppJsonPdf(string voyage)
        {
            try
            {

                //SUPPRESSION PDF
                List<PDF> pdfs;
                var results = App.Database.GetPdfVoyListAsync(voyage); //Récupérer pdf
                string folderPath;

                if (results.Result != null)
                {
                    pdfs = results.Result;

                    foreach (PDF pdfSupp in pdfs)
                    {
                        if (pdfSupp.PDF_NomFichier != "" && pdfSupp.PDF_NomFichier != null)
                        {
                            folderPath = DevicePath();
                            string localPath = System.IO.Path.Combine(folderPath, pdfSupp.PDF_NomFichier);
                            if (File.Exists(localPath))
                            {
                                File.Delete(localPath);
                            }
                        }
                    }

                }

                // The voyage string is parsed only here, so with a non-numeric value the file loop
                // above still runs before int.Parse throws into the catch.
                App.Database.DeleteItemAsyncPdf(int.Parse(voyage)).Wait();
            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroPrestations;
                Debug.WriteLine("\t\t\t\tERROR {0}", ex.Message);
            }
        }


        /// <summary>
        /// Returns the documents folder on iOS and Android, and an empty string on any other
        /// platform.
        /// </summary>
        private string DevicePath()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            }
            else
            {
                return "";
            }

        }
    }
}

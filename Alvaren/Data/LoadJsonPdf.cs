using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using Alvaren.Models;
using System.Diagnostics;
using System.Text;
using Xamarin.Forms;
using System.Collections.Generic;

namespace Alvaren.Data
{
    class LoadJsonPdf
    {
        public LoadJsonPdf(string voyage)
        {
            string RestUrl = Constants.RestJson + voyage + "/" + voyage + "_PDF.json";

            HttpClient client;
            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

            client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeaderValue);

            Uri uri = new Uri(string.Format(RestUrl, string.Empty));

            try
            {

                System.Threading.Tasks.Task<string> task = client.GetStringAsync(uri);
                string result = task.Result;

                RootobjectPdf p = JsonConvert.DeserializeObject<RootobjectPdf>(result);
                PDF[] f;
                f = p.Pdfs;

                //supprimer tous les fichiers pdf déjà téléchargés
                var requete = App.Database.GetPdfVoyListAsync(voyage);
                if (requete.Result != null)
                {
                    List<PDF> listeP = requete.Result;
                    foreach (var PF in listeP)
                    {
                        if (PF.PDF_NomFichier != "" && PF.PDF_NomFichier != null)
                        {
                            string documentsPath = DevicePath();
                            string path = Path.Combine(documentsPath, PF.PDF_NomFichier);
                            if (IsUnderFolder(documentsPath, path) && File.Exists(path))
                            {
                                File.Delete(path);
                            }
                        }
                    }
                }

                //supprimer tous les enregistrements de la db
                App.Database.DeleteItemAsyncPdf((int.Parse(voyage))).Wait();
                // remplir la nouvelle table et télécharger les fichiers les uns derrière les autres
                foreach (PDF oF in f)
                {
                    if (oF.PDF_NomFichier != "" && oF.PDF_NomFichier != null)
                    {
                        string documentsPath = DevicePath();
                        string RestDocUrl = Constants.RestPDF + voyage + "/" + oF.PDF_NomFichier;
                        string path = Path.Combine(documentsPath, oF.PDF_NomFichier);
                        if (!IsUnderFolder(documentsPath, path))
                        {
                            Debug.WriteLine(@"				ERROR invalid file name {0}", oF.PDF_NomFichier);
                            continue;
                        }

                        using (var clientP = new WebClient())
                        {
                            try
                            {
                                clientP.DownloadFile(RestDocUrl, path);
                            }
                            catch (Exception ex)
                            {
                                do
                                {
                                    Console.WriteLine(ex.Message);
                                    ex = ex.InnerException;
                                } while (ex != null);
                                App.etat = erreur.erreur_serveur_SincroPrestations;
                                continue;
                            }
                        }

                        App.Database.SavePdfAsync(oF).Wait();
                    }


                }


            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroPrestations;
                Debug.WriteLine(@"				ERROR {0}", ex.Message);
            }
            client.Dispose();
        }

        private static bool IsUnderFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        string DevicePath()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            else
            {
                return "";
            }
        }
    }
}

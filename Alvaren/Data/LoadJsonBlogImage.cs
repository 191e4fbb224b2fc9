using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using Alvaren.Models;
using System.Diagnostics;

namespace Alvaren.Data
{
    public class LoadJsonBlogImage
    {
 
        public LoadJsonBlogImage(string fileName, int voyage)
        {
            String documentsPath = Environment.GetFolderPath(
                Environment.SpecialFolder.MyDocuments);
            String RestImgUrl = Constants.RestImageArticle +voyage+"/"+ fileName;
            String path = Path.Combine(documentsPath, fileName);

            try
            {
                if (!IsUnderFolder(documentsPath, path))
                {
                    Debug.WriteLine(@"				ERROR invalid file name {0}", fileName);
                    return;
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                using (var client = new WebClient())
                {
                    try
                    {
                        client.DownloadFile(RestImgUrl, path);

                    }
                    catch (Exception ex)
                    {
                        App.etat = erreur.erreur_serveur_SincroPrestations;
                        do
                        {
                            Console.WriteLine(ex.Message);
                            ex = ex.InnerException;
                        } while (ex != null);
                    }
                }

            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroPrestations;
                Debug.WriteLine(@"				ERROR {0}", ex.Message);
            }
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
    }
}

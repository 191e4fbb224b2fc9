using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Alvaren.Models;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Text;

namespace Alvaren.Data
{
    public class LoadJsonBilan
    {
        public LoadJsonBilan(string voyage)
        {
            string RestUrl = Constants.RestJson + voyage + "/" + voyage + "_Bilan.json";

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
                
                RootobjectB liste = JsonConvert.DeserializeObject<RootobjectB>(result);
                Bilan[] b;
                b = liste.Bilans;

                int nb = b.Length;
                App.Database.DeleteItemAsyncBilan((int.Parse(voyage))).Wait();
                
                int num = 0;
                foreach (Bilan bilan in b)
                {
                    num = num + 1;
                    bilan.BILAN_nbQuestion = nb;
                    bilan.BILAN_Question_NumLocal = num;
                    bilan.BILAN_Etat = 0;
                    App.Database.SaveBilanAsync(bilan).Wait();
                    Debug.WriteLine($"bilan: {bilan.BILAN_Num} inséré avec num question {bilan.BILAN_Question_NumLocal}sur {bilan.BILAN_nbQuestion}");
                }

            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroPrestations;
                Debug.WriteLine(@"				ERROR {0}", ex.Message);
            }
            client.Dispose();
        }
 
    }
}

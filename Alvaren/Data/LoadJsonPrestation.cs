using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net;
using Alvaren.Models;
using System.Diagnostics;
using System.Text;

namespace Alvaren.Data
{
    class LoadJsonPrestation
    {
        public LoadJsonPrestation(string voyage)
        {
            
            string RestUrl = Constants.RestJson +  voyage + "/" + voyage + "_IFD.json";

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

                RootobjectP voys = JsonConvert.DeserializeObject<RootobjectP>(result);
                Prestation[] v;
                v = voys.Prestations;

                App.Database.DeleteItemAsyncPrestation(int.Parse(voyage)).Wait();
                
                foreach (Prestation p in v)
                {
                    App.Database.SaveItemAsync(p).Wait();
                    Debug.WriteLine($"prestation: {p.IFD_Num} inséré");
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

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Alvaren.Models;
using System.Net;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.Serialization.Json;

namespace Alvaren.Data
{
    public class DownloadJson
    {
        HttpClient client;

        public List<Voyage> Voyages { get; private set; }

        string RestUrl = "http://developer.xamarin.com:8081/api/todoitems/{0}";

        public DownloadJson()
        {
            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

            client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization =
                new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeaderValue);
            
        }

        public async Task<List<Voyage>> RefreshDataAsync()
        {
            Voyages = new List<Voyage>();

            Uri uri = new Uri(string.Format(RestUrl, string.Empty));

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    string content = await response.Content.ReadAsStringAsync();
                    Voyages = JsonConvert.DeserializeObject<List<Voyage>>(content);
                }
            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroJson;
                Debug.WriteLine(@"ERROR {0}", ex.Message);
            }

            return Voyages;
        }

        public async Task SaveTodoItemAsync(Voyage item, bool isNewItem = false)
        {
            Uri uri = new Uri(string.Format(RestUrl, string.Empty));

            try
            {
                var json = JsonConvert.SerializeObject(item);
                var content = new StringContent(json, Encoding.UTF8, "application/json");

                HttpResponseMessage response = null;
                if (isNewItem)
                {
                    response = await client.PostAsync(uri, content);
                }
                else
                {
                    response = await client.PutAsync(uri, content);
                }

                if (response.IsSuccessStatusCode)
                {
                    Debug.WriteLine(@"Voyage successfully saved.");
                }
                else
                {
                    App.etat = erreur.erreur_serveur_SincroJson;
                }

            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroJson;
                Debug.WriteLine(@"ERROR {0}", ex.Message);
            }
        }

        public async Task DeleteTodoItemAsync(string id)
        {
            Uri uri = new Uri(string.Format(RestUrl, id));

            try
            {
                HttpResponseMessage response = await client.DeleteAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    Debug.WriteLine(@"Voyage successfully deleted.");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(@"ERROR {0}", ex.Message);
            }
        }


    }
}

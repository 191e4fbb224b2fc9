using Alvaren.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Alvaren.Data
{
class LoadJsonUserParent
{
    HttpClient client;

    public LoadJsonUserParent(string voyage)
    {
            string RestUrl = Constants.RestJsonUser + voyage + "_USR.json";

            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

            client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeaderValue);
            client.DefaultRequestHeaders.Accept.Clear();

            Uri uri = new Uri(string.Format(RestUrl, string.Empty));

            try
            {
                Task<string> task = client.GetStringAsync(uri);

                string result = task.Result;
                RootobjectU liste = JsonConvert.DeserializeObject<RootobjectU>(result);
                User[] u;
                u = liste.users;

                foreach (User user in u)
                {
                    Task<User> requete = App.Database.GetUserAsync(user.email);
                    if (requete.Result != null)
                    //c'est l'utilisateur parent qui met a jour
                    {
                        User suppr = requete.Result;
                        App.Database.DeleteUserAsync(suppr).Wait();
                    }
                    //c'est tout nouveau
                    App.Database.SaveUserAsync(user).Wait();

                    App.etat = erreur.sans;
                    Debug.WriteLine($"user: {user.id} inséré");
                    
                }

            }
            catch (Exception ex)
            {
                App.etat = erreur.mauvais_login_ou_mdp;
                Debug.WriteLine("\t\t\t\tERROR {0}", ex.Message);
            }
        }

    public async Task<string> AccesServeur(string RestUrl)
    {
        Uri uri = new Uri(string.Format(RestUrl, string.Empty));

        try
        {
            HttpResponseMessage response = await client.GetAsync(uri);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync();
            }
            else
            {
                return "";
            }

        }
        catch (Exception ex)
        {
            App.erreur = erreur.message_de_fin;
            Debug.WriteLine(@"				ERROR {0}", ex.Message);
            return "";
        }
    }



}

}

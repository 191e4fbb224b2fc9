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
    class LoadJsonUser
    {
        HttpClient client;

        public LoadJsonUser(string email)
        {
            string RestUrl = UrlJson(email);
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

                string result = task. Result;
                if (result != null)
                {
                    RootobjectU liste = JsonConvert.DeserializeObject<RootobjectU>(result);
                    User[] u;
                    u = liste.users;

                    foreach (User user in u)
                    {
                        Task<User> requete = App.Database.GetUserAsync(user.email);
                        if(requete.Result != null)
                        //c'est l'utilisateur parent qui met a jour
                        {
                            User util = requete.Result;
                            Debug.WriteLine("l'id actuel est: "+ util.id);
                            Debug.WriteLine("le voyage actuel est: " + util.USER_Voy);
                            Debug.WriteLine("le voyage nouveau est: " + user.USER_Voy);
                            
                            util.USER_Voy = user.USER_Voy;
                            util.USER_Group = 0;
                            App.Database.UpdateUserAsync(util).Wait();

                            App.etat = erreur.sans;
                            Debug.WriteLine($"user: {user.id} mis a jour");

                        }
                        else
                        {
                            //c'est tout nouveau
                            user.USER_Group = 0;
                            App.Database.SaveUserAsync(user).Wait();
                            
                            App.etat = erreur.sans;
                            Debug.WriteLine($"user: {user.id} inséré");
                        }
                              
                    }
                }
                else
                {
                    App.etat = erreur.mauvais_login_ou_mdp;
                }

            }
            catch (Exception ex)
            {
                App.etat = erreur.mauvais_login_ou_mdp;
                Debug.WriteLine(@"				ERROR {0}", ex.Message);
            }
        }

        public string UrlJson(String email)
        {
            if (email == Constants.AdminUser) 
            //mot de passe d'admin
            {
                return Constants.RestJsonAdmin + email + ".json";
            }

            else if (email == Constants.RaltarexUser)
            //Mot de passe d'astreinte
            {
                return Constants.RestJsonAdmin + "astreinte.json";
            }

            else
            // le nom d'utilisateur
            {
                return Constants.RestJsonUser + email + "_USR.json";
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

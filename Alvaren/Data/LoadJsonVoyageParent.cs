using Alvaren.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Alvaren.Data
{
    /// <summary>
    /// This is the same per-id sync as the non-admin path of LoadJsonVoyage. It differs in two
    /// ways: it loads only prestations for each voyage, with no bilans or PDFs, and an empty
    /// USER_Voy sets the error state instead of requesting a blank id.
    /// </summary>
    public class LoadJsonVoyageParent
    {
        public int upload;
        public string update;


        public LoadJsonVoyageParent(string email)
        {
            Task<Models.User> r = App.Database.GetUserAsync(email);
            if (r.Result != null)
            {
                Models.User user = r.Result;
                string voyageDe = user.USER_Voy;
                // An empty list means there is nothing to fetch; it is reported through App.etat
                // below.
                if (voyageDe != "") 
                {
                    string[] res = voyageDe.Split('|');
                    foreach (String s in res)
                    {
                        Console.WriteLine(s);
                        var RestUrl = Constants.RestJson + s + "/" + s + "_VOY.json";

                        HttpClient client;
                        var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
                        var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

                        client = new HttpClient();
                        client.MaxResponseContentBufferSize = 256000;
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeaderValue);

                        Uri uri = new Uri(string.Format(RestUrl, string.Empty));

                        // There is one try per id, so one failing file does not stop the others.
                        try
                        {
                            Task<string> task = client.GetStringAsync(uri);
                            string result = task.Result;
                            RootobjectV voys = JsonConvert.DeserializeObject<RootobjectV>(result);
                            Voyage[] v;
                            v = voys.voyages;

                            foreach (Voyage voy in v)
                            {
                                // Voyages with VOY_Supp equal to -1 are neither saved nor removed
                                // locally.
                                if (voy.VOY_Supp != -1)
                                {
                                    //je teste l'existence du voyage
                                    var requete = App.Database.GetItemAsyncVoyage(voy.VOY_Id);
                                    // The row is deleted and then inserted, because
                                    // SaveVoyageAsync never updates.
                                    if (requete.Result != null)
                                    {
                                        App.Database.DeleteItemAsyncVoyage(voy).Wait();
                                    }
                                    voy.VOY_User = user.id;

                                    Debug.WriteLine("date mise a jour : " + voy.updated_at);
                                    App.Database.SaveVoyageAsync(voy).Wait();
                                    LoadJsonPrestation loadprestation = new LoadJsonPrestation(Convert.ToString(voy.VOY_Id));
                                    // The flag and the local time are written with a second update
                                    // after the insert.
                                    voy.Upload = 1;
                                    voy.DerniereMAJ = DateTime.Now;
                                    App.Database.UpdateVoyageAsync(voy).Wait();
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            App.etat = erreur.erreur_serveur_SincroJson;
                            Debug.WriteLine(@" ERROR {0}", ex.Message);
                        }
                        client.Dispose();

                    }
                }//fin voy ne null
                else
                {
                    // An empty voyage list uses the same code as a server failure.
                    App.etat = erreur.erreur_serveur_SincroJson;
                }
            }
            else
            {
                App.etat = erreur.erreur_serveur_SincroJson;
            }
        }
    }
}

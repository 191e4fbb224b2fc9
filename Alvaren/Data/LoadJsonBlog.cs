using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net;
using Alvaren.Models;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Text;

namespace Alvaren.Data
{
    public class LoadJsonBlog
    {
        public LoadJsonBlog(string voyage)
        {
            string RestBlogUrl = Constants.RestJson + voyage + "/" + voyage + "_Blog.json";
            
            HttpClient client;
            var authData = string.Format("{0}:{1}", Constants.Username, Constants.Password);
            var authHeaderValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(authData));

            client = new HttpClient();
            client.MaxResponseContentBufferSize = 256000;
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", authHeaderValue);
                
            Uri uri = new Uri(string.Format(RestBlogUrl, string.Empty));
            
            try
            {
                System.Threading.Tasks.Task<string> task = client.GetStringAsync(uri);
                string result = task.Result;
                if (result == null) return;
                
                App.Database.DeleteItemAsyncBlog((int.Parse(voyage))).Wait();
                
                RootobjectBl liste = JsonConvert.DeserializeObject<RootobjectBl>(result);
                Blog[] b;
                b = liste.Blogs;

                foreach (Blog blog in b)
                {
                    Blog l = App.Database.GetBlogServeurAsync(blog.Libelle, blog.NomFichier).Result;
                    // download image
                    if (blog.NomFichier != "" && blog.NomFichier != null)
                    {
                        LoadJsonBlogImage loadImage = new LoadJsonBlogImage(blog.NomFichier, blog.IdVoyage);
                    }
                    App.Database.SaveArtBlogAsync(blog).Wait();
                    Debug.WriteLine($"bilan: {blog.ID} inséré avec le titre {blog.Libelle}");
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

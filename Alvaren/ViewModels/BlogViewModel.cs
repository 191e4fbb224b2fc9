/*
 * Loads the blog articles of one voyage from the local database into an observable collection for
 * binding. The constructor stores the profile and wires LoadArtCommand to the loader, which
 * captures the voyage id. Each run clears Articles, sets Publier on every article and, where a
 * file name exists, a full photo path, then adds the article. IsBusy keeps runs from overlapping.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.Views;
using Newtonsoft.Json;
using System.IO;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

namespace Alvaren.ViewModels
{
    public class BlogViewModel : BaseViewModel
    {
        public ListView ArtListView;
        public string profil;
        public ObservableCollection<Blog> Articles { get; set; }
        public Command LoadArtCommand { get; set; }
        /// <summary>
        /// A static initializer, so the network check runs once, before the class is first used,
        /// and every instance shares that value rather than re-checking per load.
        /// </summary>
        public static bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();

        public BlogViewModel(int voyage, string argProfil)
        {
            profil = argProfil;
            Articles = new ObservableCollection<Blog>();
            LoadArtCommand = new Command(async () => await ExecuteLoadArtCommand(voyage));
        }

        async Task ExecuteLoadArtCommand(int voyage)
        {
            // A call made while a load is still awaiting the database returns at once, so two runs
            // cannot interleave their Clear and Add calls on Articles.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Articles.Clear();
                var articles = await App.Database.GetArtBlogAsync(voyage);
                foreach (var art in articles)
                {
                    string path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                    // Publier is true only when Envoye is 0; any other value gives false.
                    if (art.Envoye == 0)
                    {
                        art.Publier = true;
                    }
                    else
                    {
                        art.Publier = false;
                    }

                    // A null or empty name leaves Photo as loaded; otherwise a name such as a.jpg
                    // becomes the MyDocuments folder path joined with a.jpg.
                    if (art.NomFichier != null && art.NomFichier != "")
                    {
                        art.Photo = (Path.Combine(path, art.NomFichier));
                    }
                    Articles.Add(art); 
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output; Clear has already run, so Articles
                // may be left empty or partly filled.
                System.Diagnostics.Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

/*
 * Shows one blog article, and for the "prof" profile lets it be published once. The constructor
 * keeps the trip number and profile for later navigation, then shows the publish button only while
 * the article's Envoye flag is 0. Publishing checks the network through the dependency service and
 * builds an EnvoiJsonBlog. It then reads the static EnvoiJsonBlog.envoy flag, and on 1 marks the
 * article as sent in the local database. In every publish attempt made while online on an unsent
 * article, the page and the one beneath it are replaced by a fresh article list.
 */
using Alvaren.Data;
using Alvaren.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogArtPage : ContentPage
    {
        public BlogDetailViewModel viewModel;
        public BlogAffImgViewModel affImgModel;
        int voyage;
        string profil;
        public BlogArtPage(int argVoyage, string argProfil , BlogDetailViewModel viewModel)
        {
            InitializeComponent();

            voyage = argVoyage;
            profil = argProfil;

            BindingContext = this.viewModel = viewModel;

            // For any other profile the button's visibility is left as the XAML sets it.
            if (profil == "prof")
            {
                if (viewModel.Blog.Envoye==0)
                {
                    PublierArticle.IsVisible = true;
                }
                else
                {
                    PublierArticle.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// With this constructor voyage stays 0 and profil stays null, so later navigation from
        /// this page carries those values.
        /// </summary>
        public BlogArtPage()
        {
            InitializeComponent();

            Models.Blog post = new Models.Blog
            {
                Libelle = "Titre article",
                Commentaire = "Description Article",
                Photo = "nom photo",
                DatePub = "date publication article"
            };

            viewModel = new BlogDetailViewModel(post);
            BindingContext = viewModel;
        }

        async void PhotoImage_Clicked(object sender, EventArgs e)
        {
            Models.Blog postphoto = viewModel.Blog;

            await Navigation.PushAsync(new BlogAffImgPage(new BlogAffImgViewModel(postphoto)));
        }

        async void Ajout_Clicked(object sender, EventArgs e)
        {
            // The new page is pushed before this one is removed, so the stack never empties; it is
            // bound to a fresh, empty Blog.
            await Navigation.PushAsync(new BlogNewArtTitrePage(voyage, profil) { BindingContext = new Models.Blog() });

            Navigation.RemovePage(this);
        }

        void Modifier_clicked(object sender, EventArgs e)
        {
        }

        async void PublierButtonClicked(object sender, EventArgs e)
        {
            bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();

            Models.Blog postenvoi = viewModel.Blog;
            if (connexion == true)
            {
                // When online, an article whose Envoye is not 0 does nothing here.
                if (postenvoi.Envoye == 0)
                {
                    // The timestamp uses day/month/year and a 24-hour clock, and this exact string
                    // is both sent and stored as DatePub.
                    string datepubfr = "Publié le " + DateTime.Now.ToString("dd/MM/yyyy HH:mm");
                    EnvoiJsonBlog envoiBlog = new EnvoiJsonBlog(postenvoi.ID, postenvoi.IdVoyage, postenvoi.Photo, postenvoi.NomFichier, datepubfr);
                    if (EnvoiJsonBlog.envoy == 1)
                    {
                        PublierArticle.IsVisible = false;
                        // Setting Envoye to 1 and saving it keeps the publish button hidden when
                        // this article is shown again.
                        postenvoi.Envoye = 1;
                        postenvoi.Publier = false;
                        postenvoi.DatePub = datepubfr;
                        await App.Database.UpdateBlogAsync(postenvoi);
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert("Raltarex", "Article publié avec succes", "OK");
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert("Raltarex", "Echec publication. Merci de réessayer ultérieurement.", "OK");
                        });
                    }
                    // Count-2 is the page just under this one, so a stack of home, list and
                    // article ends as home and a new list; this needs at least two pages.
                    Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count-2]);
                    await Navigation.PushAsync(new BlogListArtPage(voyage, profil));
                    Navigation.RemovePage(this);
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Raltarex", "Vous devez avoir accès à internet pour publier votre article", "OK");
                });
            }
        }

    }
}

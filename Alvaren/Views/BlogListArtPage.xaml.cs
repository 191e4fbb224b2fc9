using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Alvaren.Models;
using Alvaren.Data;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Alvaren.ViewModels;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogListArtPage : ContentPage
    {
        /// <summary>
        ///  Idvoyage et profil
        /// </summary>
        private int voyage;
        private string profil;
        /// <summary>
        ///  ViewModel du Blog
        /// </summary>
        private BlogViewModel blogViewModel;

        /// <summary>
        ///  Initialisation de la page du Blog
        /// </summary>
        public BlogListArtPage(int idvoyage, string argProfil)
        {
            InitializeComponent();
            voyage = idvoyage;
            profil = argProfil;
            // Only the "prof" profile gets the button for adding an article; any other value, null
            // included, hides it.
            if (profil == "prof") { NouvelArticle.IsVisible = true; }
            else { NouvelArticle.IsVisible = false; }

            // The loader is built from the trip id as text, before the view model exists, and the
            // instance is not kept afterwards.
            LoadJsonBlog loadBlog = new LoadJsonBlog(Convert.ToString(voyage));
            // The view model is kept in a field as well as bound, so OnAppearing can test its
            // article count.
            BindingContext = blogViewModel = new BlogViewModel(idvoyage, profil);
        }

        /// <summary>
        ///  Gestion action sur ajout d'article
        /// </summary>
        async void Ajout_Clicked(object sender, EventArgs e)
        {
            // The new-article page is pushed first and this list removed after, so going back
            // never returns to this instance.
            await Navigation.PushAsync(new BlogNewArtTitrePage(voyage, profil) { BindingContext = new Blog() });
            Navigation.RemovePage(this);
        }
        
        /// <summary>
        ///  Gestion action sur selection article
        /// </summary>
        async void OnArticleSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises this event again with null, which ends here.
            var blog = e.SelectedItem as Models.Blog;
            if (blog == null)
                return;

            // Navigation vers la page Article
            await Navigation.PushAsync(new BlogArtPage(voyage, profil, new BlogDetailViewModel(blog)));

            // Deselection Item
            ArticleListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Articles load only while the collection is empty, so coming back to the page keeps
            // the list already shown.
            if (blogViewModel.Articles.Count == 0)
                blogViewModel.LoadArtCommand.Execute(null);
        }

        /// <summary>
        ///  Gestion action sur publier / dépublier
        /// </summary>
        async void Publier_Clicked(object sender, SelectedItemChangedEventArgs e)
        {
            // Same steps as OnArticleSelected: a null selection is ignored, otherwise the article
            // page opens.
            var blog = e.SelectedItem as Models.Blog;
            if (blog == null)
                return;

            // Navigation vers la page Article
            await Navigation.PushAsync(new BlogArtPage(voyage, profil, new BlogDetailViewModel(blog)));
        }
    }
}

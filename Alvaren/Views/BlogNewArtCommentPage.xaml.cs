/*
 * Stores the text typed for an existing blog entry as that entry's comment, then moves on to the
 * next article-creation page. The trip id, profile and blog id given to the constructor are kept
 * only to be passed on to that page and to find the entry.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.Data;
using System.Net.Http;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogNewArtCommentPage : ContentPage
    {
        #region Data Members

        private int voyage;
        private string profil;
        /// <summary>
        /// Id of the stored blog entry that gets the comment; it is also passed to the next page.
        /// </summary>
        private int idBlog;

        #endregion

        public BlogNewArtCommentPage(int idVoyage, int argBlog, string argProfil)
        {
            InitializeComponent();
            voyage = idVoyage;
            profil = argProfil;
            idBlog = argBlog;
        }

        /// <summary>
        ///  Gestion action sur validation du bouton valider du menu: Controle des données
        /// </summary>
        async void Suivant_Clicked(object sender, EventArgs e)
        {
            // Vérification que le contenu n'est pas vide
            if (CommentaireText != null && !string.IsNullOrEmpty(CommentaireText.Text))
            {
                // Fetches the entry by id, sets its comment, then saves it before navigating.
                Blog blog = App.Database.GetBlogAsync(idBlog).Result;
                blog.Commentaire = CommentaireText.Text;
                await App.Database.UpdateBlogAsync(blog);
                await Navigation.PushAsync(new BlogNewArtPage(voyage, idBlog, profil));
                // Removing this page after pushing the next one means Back skips the comment step.
                Navigation.RemovePage(this);
            }
            else
            {
                // Null or empty text saves nothing and keeps the user on this page.
                await DisplayAlert("Blog", "Merci d'insérer le contenu de l'article", "OK");
                return;
            }
        }
    }
}

/*
 * First step in adding an article. It checks that a title was entered, saves a new `Blog` with the
 * title, comment, current time and trip ID, and opens `BlogNewArtPage` for that record's ID.
 */
using System;
using Alvaren.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogNewArtTitrePage : ContentPage
    {
        int voyage;
        string profil;
        public BlogNewArtTitrePage(int idVoyage, string argProfil)
        {
            InitializeComponent();
            this.voyage = idVoyage;
            this.profil = argProfil;
        }
        async void Suivant_Clicked(object sender, EventArgs e)
        {
            
            // Checks for a null control as well as empty text, so a missing title stops here with
            // an alert and nothing is saved.
            if (LibelleText == null || string.IsNullOrEmpty(LibelleText.Text)){
                await DisplayAlert("Blog", "Merci d'insérer le libellé", "OK");
                return;
            }

            Blog blog = new Blog
            {
                Libelle = LibelleText.Text,
                Commentaire = CommentaireText.Text,
                DateArticle = System.DateTime.Now,
                IdVoyage =voyage

            };

                await App.Database.SaveArtBlogAsync(blog);
            // `blog.ID` is read after the awaited save, and the photo page loads the record by
            // that ID.
            await Navigation.PushAsync(new BlogNewArtPage(this.voyage, blog.ID, profil));
        }
    }
}

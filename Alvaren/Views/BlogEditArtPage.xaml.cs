/*
 * Lets the user add a blog article to a trip by taking a photo with the camera or picking one from
 * the gallery. Either photo handler stores the chosen file and copies its path, the current time
 * and the title and description boxes into fields. Save builds a Blog record from those fields,
 * stores it through App.Database, then opens the trip's article list and removes this page. Cancel
 * does the same navigation without saving.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Alvaren.ViewModels;
using Alvaren.Models;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogEditArtPage : ContentPage
    {
        public BlogDetailViewModel viewModel;
        /// <summary>
        /// Set by either photo handler, and Save_Clicked only acts while it is non-null. When
        /// permissions are refused it keeps any earlier photo.
        /// </summary>
        private MediaFile file;
        private String libelle, chemin, commentaire;
        private DateTime dateArticle;
        /// <summary>
        /// Trip id used for the photo name, the saved Blog and the list page. It stays 0 with the
        /// parameterless constructor, which never sets it.
        /// </summary>
        int voyage;

        public BlogEditArtPage(int idVoyage, BlogDetailViewModel viewModel)
        {
            InitializeComponent();
            voyage = idVoyage;
            BindingContext = this.viewModel = viewModel;
        }

        /// <summary>
        /// Binds a view model built from a placeholder Blog.
        /// </summary>
        public BlogEditArtPage()
        {
            InitializeComponent();
            Blog blogArt = new Blog { Libelle="Titre article", Commentaire="Description Article", Photo="nom photo" };
            viewModel = new BlogDetailViewModel(blogArt);
            BindingContext = viewModel;
        }

        private async void Camera_clicked(object sender, EventArgs e)
        {
            var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var storageStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            // Asks only when either permission is missing. The answers replace both statuses so
            // the check below uses what the user chose.
            if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                cameraStatus = results[Permission.Camera];
                storageStatus = results[Permission.Storage];
            }
            if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
            {
                // The name carries the trip id, so trip 7 gives "voyage7.jpg" in the "Blog"
                // directory.
                file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "Blog", Name = "voyage"+voyage+".jpg", SaveToAlbum = true });
            }
            else
            {
                await DisplayAlert("Permission Refusée", "Impossible de prendre une photo.", "OK");
            }
            if (file == null)
                return;
            // The path is copied here because the stream factory below disposes the MediaFile once
            // it has opened the stream.
            chemin = file.Path;
            dateArticle = DateTime.Now;
            commentaire = CommentaireText.Text;
            libelle = LibelleText.Text;
            PhotoImage.Source = ImageSource.FromStream(() =>
            {
                var stream = file.GetStream();
                file.Dispose();
                return stream;
            });
        }

        private async void Galerie_clicked(object sender, EventArgs e)
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Photo", "Impossible d'accéder à la galerie", "ok");
                return;
            }
            // Requests the same camera and storage pair as the camera handler, even though only a
            // pick is made.
            var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var storageStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                cameraStatus = results[Permission.Camera];
                storageStatus = results[Permission.Storage];
            }
            if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
            {
                file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { PhotoSize = PhotoSize.Medium });
            }
            else
            {
                await DisplayAlert("Permission Refusée", "Impossible de choisir une photo.", "OK");
            }
            if (file == null)
                return;
            chemin = file.Path;
            dateArticle = DateTime.Now;
            commentaire = CommentaireText.Text;
            libelle = LibelleText.Text;
            // Unlike the camera handler, this factory does not dispose the file.
            PhotoImage.Source = ImageSource.FromStream(() => file.GetStream());
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            // With no photo chosen, the click does nothing and shows no message.
            if (file != null)
            {
                // The boxes are read again so edits made after choosing the photo are saved.
                commentaire = CommentaireText.Text;
                libelle = LibelleText.Text;
                // Every new article is saved with Envoye 0 and Publier true.
                Blog blog = new Blog { Commentaire=commentaire, Libelle=libelle, Photo=chemin, DateArticle=dateArticle, IdVoyage=voyage, Envoye=0, Publier=true };
                await App.Database.SaveArtBlogAsync(blog);
                await DisplayAlert("Blog", "Article ajouté", "OK");

                // The list is pushed first and this page then removed, so going back from the list
                // skips the editor.
                await Navigation.PushAsync(new BlogListArtPage(voyage, "prof"));
                Navigation.RemovePage(this);
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BlogListArtPage(voyage, "prof"));
            Navigation.RemovePage(this);
        }
    }
}

/*
 * Lets the user attach a photo to a blog article that already exists, then save it and go to the
 * article list. The constructor stores the trip ID, blog ID and profile. The camera and gallery
 * handlers ask for camera and storage permission, then keep the chosen photo in the shared `file`
 * and `chemin` fields and show it in `PhotoImage`. Save reloads the blog by `idBlog` and copies
 * the photo into the app's documents folder, or clears the photo fields if there is none. Save and
 * Cancel both leave by pushing `BlogListArtPage` and then removing this page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvaren.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlogNewArtPage : ContentPage
    {
        /// <summary>
        /// Evaluated once, when the class is first used, so it does not follow later network
        /// changes.
        /// </summary>
        public static bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
        MediaFile file;
        string chemin;
        DateTime dateArticle;
        int voyage;
        string profil;
        int idBlog;
        string fileName;
        byte[] ImageBytes;
        string titre;
        string commentaire;

        public BlogNewArtPage(int idVoyage, int argBlog, string argProfil)
        {
            InitializeComponent();
            this.voyage = idVoyage;
            this.profil = argProfil;
            this.idBlog = argBlog;
        }

        async void Camera_clicked(object sender, EventArgs e)
        {
            // Both permissions are checked and requested together, so the photo is taken only when
            // both are granted.
            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                cameraStatus = results[Permission.Camera];
                storageStatus = results[Permission.Storage];
            }

            if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
            {
                 // The name uses the trip ID and the time to the minute (`ddMMyyHHmm`), so two
                 // photos of the same trip taken in the same minute get the same name.
                 file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "Blog",
                     Name = voyage + "_"+ DateTime.Now.ToString("ddMMyyHHmm")  +"_voyage.jpg",
                    SaveToAlbum = true
                });
            }
            else
            {
                await DisplayAlert("Permission Refusée", "Impossible de prendre une photo.", "OK");
            }

            // `file` is null when the user cancels the camera, and the handler stops with nothing
            // changed.
            if (file == null)
                return;

            // Only the path is used when saving, so disposing `file` inside the stream factory
            // below does not affect Save.
            chemin = file.Path;
            dateArticle = DateTime.Now;
            PhotoImage.Source = ImageSource.FromStream(() =>
            {
                var s = file.GetStream();
                file.Dispose();
                return s;
            });
        }

        async void Galerie_clicked(object sender, EventArgs e)
        {
            // Stops early when the platform cannot pick photos, before any permission is asked.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayAlert("Photo", "Impossible d'accéder à la galerie", "ok");
                return;
            }

            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                cameraStatus = results[Permission.Camera];
                storageStatus = results[Permission.Storage];
            }

            if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
            {
                file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {

                });
            }
            else
            {
                await DisplayAlert("Permission Refusée", "Impossible de choisir une photo.", "OK");
            }

            if (file == null)
                return;
            chemin = file.Path;
            dateArticle = DateTime.Now;
            PhotoImage.Source = ImageSource.FromStream(() =>
            {
                return file.GetStream();
            });

            // Reads the picked photo a second time, apart from the preview stream, and keeps its
            // bytes in `ImageBytes`.
            using (MemoryStream memoryStream = new MemoryStream())
            using (Stream photo = file.GetStream())
            {
                photo.CopyTo(memoryStream);
                ImageBytes = memoryStream.ToArray();
            }

        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            // The blog record, created on the title page, is reloaded so the photo fields are
            // added to its saved values.
            Blog blog = await App.Database.GetBlogAsync(idBlog);
            this.titre = blog.Libelle;
            if (file != null)
            {
                string contenu = blog.Commentaire;
                string path;
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                // Keeps the text after the last "/", so "/x/Blog/7_a_voyage.jpg" gives
                // "7_a_voyage.jpg". With no "/", LastIndexOf returns -1 and the whole path is
                // kept.
                fileName = chemin.Substring(chemin.LastIndexOf("/") + 1);
                // `File.Copy` without the overwrite flag throws if the target exists, so any file
                // with the same name is deleted first.
                if (File.Exists(System.IO.Path.Combine(path, fileName)))
                {
                    File.Delete(System.IO.Path.Combine(path, fileName));
                }
                String nouveauChemin = System.IO.Path.Combine(path, fileName);
                File.Copy(chemin, nouveauChemin);
                blog.NomFichier = fileName;
                blog.Photo = nouveauChemin;

            }
            else {
                // With no photo chosen, both photo fields are cleared before the update.
                blog.NomFichier = null;
                blog.Photo = null;
            }
             await App.Database.UpdateBlogAsync(blog);

            // Removes the page just below this one, the title page that opened it, so Back cannot
            // return to it. This needs at least two pages on the stack.
            Navigation.RemovePage(this.Navigation.NavigationStack[this.Navigation.NavigationStack.Count - 2]);
            await DisplayAlert("Blog", "Article "+this.titre+" ajouté", "OK");
            await Navigation.PushAsync(new BlogListArtPage(voyage, profil));
            // This page is removed after the list page is pushed, so the list takes its place on
            // the stack.
            Navigation.RemovePage(this);
        }
        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new BlogListArtPage(voyage, profil));
            Navigation.RemovePage(this);
        }
    }
}

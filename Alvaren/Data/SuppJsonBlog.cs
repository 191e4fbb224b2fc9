/*
 * Deletes one voyage's stored blog content as soon as the object is constructed. The voyage string
 * is parsed, the voyage's articles are read back, and each file named by an article is removed
 * from the documents folder. Then the voyage's Blog rows with Envoye = 1 are deleted. Each
 * database call is blocked on, and any failure sets App.etat to
 * erreur.erreur_serveur_SincroPrestations and is logged.
 */
using System;
using System.Collections.Generic;
using Alvaren.Models;
using System.Diagnostics;
using System.IO;

namespace Alvaren.Data
{
    class SuppJsonBlog
    {

        public SuppJsonBlog(string voyage)
        {
            try
            {

                //Supprimer les images
                List<Blog> blogImages;
                // A non-numeric voyage makes int.Parse throw here, before any file or row is
                // touched.
                var blogs = App.Database.GetArtBlogAsync(int.Parse(voyage)); //Récupérer articles blogs
                if (blogs.Result != null)
                {
                    blogImages = blogs.Result;

                    // Files are deleted before the rows because their names are known only from
                    // those rows.
                    foreach(Blog image in blogImages)
                    {
                        if(image.NomFichier != "" && image.NomFichier != null)
                        {
                            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                            string localPath = System.IO.Path.Combine(folderPath, image.NomFichier);
                            if (File.Exists(localPath))
                            {
                                File.Delete(localPath);
                            }
                        }
                    }
                }

                //Supprimer les informations à partir du voyage
                App.Database.DeleteItemAsyncBlog(int.Parse(voyage)).Wait();
            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroPrestations;
                Debug.WriteLine("\t\t\t\tERROR {0}", ex.Message);
            }
        }
    }
}

/*
 * Checks the trip blog. Articles come from the server with their photos, which the listing saves
 * into the documents folder. The teacher writes new articles with a photo from the gallery or the
 * camera; they are saved locally and marked to publish until sent. Publishing is checked in the
 * server's data files under Donnees. The last test makes sure a downloaded photo name cannot put a
 * file outside the documents folder. The gallery is the Galerie folder under the per-test home,
 * set in Banc.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Alvaren.Views;
using Xunit;

namespace Alvaren.Tests
{
    // The trip's blog, its articles from the server and the teacher's new ones.
    public class BlogTests : Banc
    {
        /// <summary>
        /// A property read on each use, since it resolves under the HOME that changes with each
        /// test.
        /// </summary>
        static string Documents => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        [Fact]
        public void ArticlesDuServeurAvecLeurPhoto()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Blog");
            Assert.IsType<BlogListArtPage>(Ecran.Page);
            Assert.Contains("1. Publié le 02/12/2026 18:00 | (101_arrivee.png) | Arrivée à Caen", Ecrit);
            // Listing the blog downloads each article's photo into the documents folder.
            Assert.True(File.Exists(Path.Combine(Documents, "101_arrivee.png")));

            Ecran.Select("Arrivée à Caen");
            Assert.IsType<BlogArtPage>(Ecran.Page);
            Assert.Contains("Tout le monde est bien arrivé, il fait beau !", Ecrit);
            // An article already on the server offers no publish button.
            Assert.DoesNotContain("[Publier Article]", Ecrit);
            Ecran.Tap("101_arrivee.png");
            Assert.IsType<BlogAffImgPage>(Ecran.Page);
            Assert.Contains("Image: 101_arrivee.png", Ecrit);
        }

        [Fact]
        public void NouvelArticleAvecPhotoDeLaGaleriePublie()
        {
            Directory.CreateDirectory(Path.Combine(Dossier, "Galerie"));
            // The gallery needs a picture to choose; a sample photo is copied in under a new name.
            File.Copy(Path.Combine(Donnees, "blog", "101", "101_arrivee.png"), Path.Combine(Dossier, "Galerie", "plage.png"));
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Blog");
            Ecran.Tap("Ajouter un nouvel article");
            Ecran.Tap("Suivant");
            // Suivant without a title is refused; the content may stay empty, as the camera test
            // shows.
            Assert.Equal("Merci d'insérer le libellé\n", Alertes());
            Ecran.Type("titre", "Plage");
            Ecran.Type("contenu de l'article", "Baignade au soleil");
            Ecran.Tap("Suivant");
            Assert.IsType<BlogNewArtPage>(Ecran.Page);
            Ecran.Tap("Choisir Photo");
            // OK confirms the chosen photo and saves the article locally, not yet published.
            Ecran.Tap("OK");
            Assert.Equal("Article Plage ajouté\n", Alertes());
            Assert.IsType<BlogListArtPage>(Ecran.Page);
            // The new article is numbered after the server's one and marked A publier until sent.
            Assert.Contains("2. (plage.png) | Plage | A publier", Ecrit);

            Ecran.Select("Plage");
            Assert.Contains("Baignade au soleil", Ecrit);
            Ecran.Tap("Publier Article");
            Assert.Equal("Article publié avec succes\n", Alertes());
            Assert.IsType<BlogListArtPage>(Ecran.Page);
            Assert.DoesNotContain("A publier", Ecrit);
            // Publishing uploads the photo byte for byte into the server's blog folder for trip
            // 101.
            Assert.Equal(File.ReadAllBytes(Path.Combine(Dossier, "Galerie", "plage.png")), File.ReadAllBytes(Path.Combine(Donnees, "blog", "101", "plage.png")));
            // Index 1 is the second blog entry, after the one already on the server.
            JsonNode publie = JsonNode.Parse(File.ReadAllText(Path.Combine(Donnees, "json", "101", "101_Blog.json")))["Blogs"][1];
            Assert.Equal("Plage", (string)publie["Libelle"]);
            Assert.Equal("Baignade au soleil", (string)publie["Commentaire"]);
            Assert.Equal("plage.png", (string)publie["NomFichier"]);

            // the next download brings it back from the server, with its photo
            File.Delete(Path.Combine(Documents, "plage.png"));
            // Leaving and opening the blog again downloads the list anew.
            Ecran.Back();
            Ecran.Tap("Blog");
            Assert.Contains("| (plage.png) | Plage", Ecrit);
            // No third entry: the downloaded article takes the local one's place instead of being
            // added beside it.
            Assert.DoesNotContain("  3. ", Ecrit);
            Assert.True(File.Exists(Path.Combine(Documents, "plage.png")));
        }

        [Fact]
        public void NouvelArticleAvecPhotoDeLAppareil()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Blog");
            Ecran.Tap("Ajouter un nouvel article");
            Ecran.Type("titre", "Musée");
            Ecran.Tap("Suivant");
            Ecran.Tap("Prendre Photo");
            Ecran.Tap("OK");
            Assert.Equal("Article Musée ajouté\n", Alertes());
            Assert.Contains("| Musée | A publier", Ecrit);
            // Read from the local database, since this article is not yet on the server.
            var article = App.Database.GetArtBlogAsync(101).Result.Single(b => b.Libelle == "Musée");
            // Only the end of the camera picture's name is checked.
            Assert.EndsWith("_voyage.jpg", article.NomFichier);
            // Envoye 0 marks the article as not yet published.
            Assert.Equal(0, article.Envoye);
            Assert.True(File.Exists(Path.Combine(Documents, article.NomFichier)));
        }

        [Fact]
        public void PhotoTelechargeeSeulementDansLeDossierDesDocuments()
        {
            string fichierBlog = Path.Combine(Donnees, "json", "101", "101_Blog.json");
            JsonNode blog = JsonNode.Parse(File.ReadAllText(fichierBlog));
            // An extra entry whose file name climbs one level up with ../, pointing at x.png.
            blog["Blogs"].AsArray().Add(new JsonObject { ["Libelle"] = "Ailleurs", ["NomFichier"] = "../x.png", ["IdVoyage"] = 101, ["Envoye"] = 1 });
            File.WriteAllText(fichierBlog, blog.ToJsonString());
            // The server does hold x.png, so its absence above Documents comes from the app
            // refusing the name, not from a failed download.
            File.Copy(Path.Combine(Donnees, "blog", "101", "101_arrivee.png"), Path.Combine(Donnees, "blog", "x.png"));

            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Blog");
            // The entry is still listed; only its photo is not saved.
            Assert.Contains("Ailleurs", Ecrit);
            Assert.True(File.Exists(Path.Combine(Documents, "101_arrivee.png")));
            Assert.False(File.Exists(Path.GetFullPath(Path.Combine(Documents, "../x.png"))));
        }
    }
}

/*
 * Drives the app through the Banc helpers (Connexion, Voyage, Ecran, Ecrit, Alertes) and checks
 * its French screen texts: the update notice on the teacher, parent and driver home pages, the
 * trip map and the Météo and Traducteur shortcuts. Each update test first edits the server copy of
 * trip 101 under Donnees so its updated_at differs from the stored one. It then taps the notice
 * and compares the alert texts and the date read back from App.Database. Moving a file to ".bak"
 * makes one download fail, and the test moves it back itself before going on.
 */
using System.IO;
using System.Linq;
using Alvaren.Models;
using Alvaren.Views;
using Xunit;

namespace Alvaren.Tests
{
    // The update notice of the Accueil pages, the trip's map, Météo and Traducteur.
    public class AccueilTests : Banc
    {
        /// <summary>
        /// Must match the on-screen notice exactly, since Tap and the Contains checks find it by
        /// this text.
        /// </summary>
        const string Notice = "Cliquez ici pour obtenir les mises à jour.";

        // Changes the trip's updated_at in the server's copy of the data.
        void DateServeur(int voyage, string ancienne, string nouvelle)
        {
            // For voyage 101 this is json/101/101_VOY.json. Replace is a plain text replace, so if
            // the old date is not in the file it is rewritten unchanged and no notice will appear.
            string fichier = Path.Combine(Donnees, "json", voyage.ToString(), voyage + "_VOY.json");
            File.WriteAllText(fichier, File.ReadAllText(fichier).Replace(ancienne, nouvelle));
        }

        /// <summary>
        /// Blocks on the database task with .Result and returns the locally stored date, which each
        /// test compares with the date written to the server copy.
        /// </summary>
        string DateStockee(int voyage) => App.Database.GetItemAsyncVoyage(voyage).Result.updated_at;

        [Fact]
        public void NoticeDeMiseAJourRechargeLeVoyage()
        {
            Connexion("prof@ecole.fr", "prof@ecole.fr");
            // The result is discarded: alerts raised by logging in are not part of what this test
            // checks.
            Alertes();
            DateServeur(101, "2026-11-20 10:00:00", "2026-12-01 09:00:00");
            Ecran.Select("ALV2027-01");
            Assert.Contains(Notice, Ecrit);

            Ecran.Tap(Notice);
            Assert.Equal("Mise à jour", Ecran.Alert.Title);
            Ecran.Answer("Oui");
            // The question was already read through Ecran.Alert and answered, so only the success
            // text, ending in a newline, is compared here.
            Assert.Equal("Chargement effectué avec succès\n", Alertes());
            Assert.IsType<AccueilPage>(Ecran.Page);
            Assert.DoesNotContain(Notice, Ecrit);
            Assert.Equal("2026-12-01 09:00:00", DateStockee(101));
        }

        [Fact]
        public void MiseAJourSansUnDocumentOuUnePhotoEchoue()
        {
            Connexion("prof@ecole.fr", "prof@ecole.fr");
            Alertes();
            DateServeur(101, "2026-11-20 10:00:00", "2026-12-01 09:00:00");
            Ecran.Select("ALV2027-01");
            string pdf = Path.Combine(Donnees, "pdf", "101", "101_programme.pdf");
            // With the programme PDF gone the update fails, and Documents Utiles afterwards has no
            // programme entry.
            File.Move(pdf, pdf + ".bak");
            Ecran.Tap(Notice);
            Assert.Equal("Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?\nErreur chargement. Merci de réessayer\n", Alertes());
            Ecran.Tap("Documents Utiles");
            Assert.DoesNotContain("Programme du séjour", Ecrit);
            Ecran.Back();

            File.Move(pdf + ".bak", pdf);
            string photo = Path.Combine(Donnees, "blog", "101", "101_arrivee.png");
            File.Move(photo, photo + ".bak");
            Ecran.Tap(Notice);
            Assert.Equal("Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?\nErreur chargement. Merci de réessayer\n", Alertes());
            // After the failed photo download the stored date keeps its old value, as after the
            // failed PDF download.
            Assert.Equal("2026-11-20 10:00:00", DateStockee(101));
        }

        [Fact]
        public void PasDeNoticeQuandLaDateEstLaMeme()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Assert.DoesNotContain(Notice, Ecrit);

            // The first visit, with equal dates, shows no notice; after logging out and moving the
            // server date on, the same visit shows it.
            Ecran.Tap("Se deconnecter");
            DateServeur(101, "2026-11-20 10:00:00", "2026-12-01 09:00:00");
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap(Notice);
            // Answering Non keeps the notice on the page and leaves the stored date unchanged.
            Ecran.Answer("Non");
            Assert.Contains(Notice, Ecrit);
            Assert.Equal("2026-11-20 10:00:00", DateStockee(101));
        }

        [Fact]
        public void NoticeSurLesAccueilsParentEtChauffeur()
        {
            Connexion("ALV2027-01", "parent101");
            Alertes();
            DateServeur(101, "2026-11-20 10:00:00", "2026-12-01 09:00:00");
            Ecran.Select("ALV2027-01");
            Assert.IsType<AccueilPageParent>(Ecran.Page);
            string prestations = Path.Combine(Donnees, "json", "101", "101_IFD.json");
            // Without 101_IFD.json the parent's update fails and the notice stays; once the file
            // is restored the second tap succeeds and the notice goes.
            File.Move(prestations, prestations + ".bak");
            Ecran.Tap(Notice);
            Assert.Equal("Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?\nErreur chargement. Merci de réessayer\n", Alertes());
            Assert.Contains(Notice, Ecrit);
            File.Move(prestations + ".bak", prestations);
            Ecran.Tap(Notice);
            Assert.Equal("Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?\nChargement effectué avec succès\n", Alertes());
            Assert.Equal("2026-12-01 09:00:00", DateStockee(101));
            Assert.DoesNotContain(Notice, Ecrit);

            Ecran.Tap("Se deconnecter");
            Connexion("ALV2027-01", "chauffeur101");
            Alertes();
            // The old value has to be the date the parent's update stored, otherwise Replace finds
            // nothing and no notice is shown.
            DateServeur(101, "2026-12-01 09:00:00", "2026-12-05 18:00:00");
            Ecran.Select("ALV2027-01");
            Assert.IsType<AccueilPageTransporteur>(Ecran.Page);
            Ecran.Tap(Notice);
            Assert.Equal("Des mises à jour du voyage sont disponibles, souhaitez vous les effectuer?\nChargement effectué avec succès\n", Alertes());
            Assert.Equal("2026-12-05 18:00:00", DateStockee(101));
            Assert.DoesNotContain(Notice, Ecrit);
        }

        [Fact]
        public void CarteDuVoyage()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Carte");
            Assert.IsType<Carte>(Ecran.Page);
            string carte = Ecrit;
            Assert.Contains("Carte (Street)", carte);
            // Exactly ten markers are expected, because a point without coordinates, such as the
            // crêperie, gets no marker.
            Assert.Equal(10, carte.Split('\n').Count(l => l.Contains("Repère :")));
            Assert.Contains("Repère : Visite du Mémorial de Caen (49.1973, -0.3838)", carte);
            Assert.DoesNotContain("Crêperie du port", carte); // sans coordonnées
            Assert.Contains("Région : centre (49.1255, 0.37892), 4.2931° x 6.5603°", carte); // moyenne des repères, rayon de 148,5 miles

            Ecran.Tap("Hybride");
            Assert.Contains("Carte (Hybrid)", Ecrit);
            Ecran.Tap("Satellite");
            Assert.Contains("Carte (Satellite)", Ecrit);
            Ecran.Tap("Carte");
            Assert.Contains("Carte (Street)", Ecrit);

            // Moving the slider to 10 keeps the centre and changes only the span, which becomes
            // square.
            Ecran.Slide(10);
            Assert.Contains("Région : centre (49.1255, 0.37892), 0.3516° x 0.3516°", Ecrit); // 360 / 2^10
        }

        [Fact]
        public void CarteSansCoordonneesMontreRaltarex()
        {
            string fichier = Path.Combine(Donnees, "json", "102", "102_IFD.json");
            string json = File.ReadAllText(fichier);
            // Blanks the coordinates of all eight points of trip 102, so the map has a single
            // Raltarex marker and is centred on it.
            foreach (var coordonnee in new[] { "48.8414", "2.3200", "48.6493", "-2.0257", "48.6470", "-2.0080", "48.6480", "-2.0070" })
                json = json.Replace("\"" + coordonnee + "\"", "\"\"");
            File.WriteAllText(fichier, json);

            Voyage("ALV2027-02", "chauffeur102", "ALV2027-02");
            Ecran.Tap("Carte.png");
            string carte = Ecrit;
            Assert.Equal(1, carte.Split('\n').Count(l => l.Contains("Repère :")));
            Assert.Contains("Repère : Raltarex (49.141166, -0.330746)", carte);
            Assert.Contains("Région : centre (49.141166, -0.330746)", carte);
        }

        [Fact]
        public void MeteoEtTraducteurOuvrentLeurAdresse()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Météo");
            Assert.Contains("> Ouverture de https://weather.com/", Ecrit);
            Ecran.Tap("Traducteur.png");
            // Ouvertures lists the addresses opened, in order, and the home page stays shown after
            // both taps.
            Assert.Equal(new[] { "https://weather.com/", "http://mobile.reverso.net/" }, Ecran.Ouvertures);
            Assert.IsType<AccueilPage>(Ecran.Page);
        }
    }
}

/*
 * Xunit tests drive the app's programme screens through helpers from Banc: they log in with
 * Voyage, tap and select items on Ecran, and check the page type and the rendered text in Ecrit.
 * They cover the list of dates, one date's prestations, and a prestation's detail page with its
 * map and documents. They also check hidden hours, missing coordinates, which documents each login
 * sees, and a login for which the detail page does not open. Any server data change, made through
 * Prestation or Document, is done before Voyage, so the app reads the altered data from the start.
 */
using System;
using System.IO;
using System.Linq;
using Alvaren.Models;
using Alvaren.Views;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Alvaren.Tests
{
    // The programme's dates, a date's prestations, the detail with its map and documents.
    public class ProgrammeTests : Banc
    {
        [Fact]
        public void ProgrammeDatesPrestationsEtDetail()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Programme");
            Assert.IsType<ProgsDatePage>(Ecran.Page);
            // Dates are numbered and indented by two spaces. Carriage returns are stripped so the
            // check holds whatever line endings Ecrit uses.
            Assert.Contains("1. mercredi 18 novembre\n  2. lundi 10 mai\n  3. mardi 11 mai\n  4. mercredi 12 mai", Ecrit.Replace("\r", ""));

            Ecran.Select("lundi 10 mai");
            Assert.IsType<ProgsPage>(Ecran.Page);
            Assert.Equal("lundi 10 mai", Ecran.Page.Title);
            // Each entry reads icon, time and label, separated by pipes.
            Assert.Contains("1. (TransportsNoir.png) | 07:30 | Départ en car vers Caen", Ecrit);
            Assert.Contains("3. (VisitesNoir.png) | 14:30 | Visite du Mémorial de Caen", Ecrit);

            Ecran.Select("Mémorial");
            Assert.IsType<ProgDetailPage>(Ecran.Page);
            Assert.Contains("Label: lundi 10 mai 14:30", Ecrit);
            Assert.Contains("WebView: Billets groupe dans les documents Visite guidée de 2 h", Ecrit);
            Assert.Contains("Réf. VI-2027-101", Ecrit);

            // With a single document, tapping the icon opens PdfPage directly. The third test
            // shows that two documents lead to a list page instead.
            Ecran.Tap("DocumentsNoir.png");
            Assert.IsType<PdfPage>(Ecran.Page);
            Assert.Contains("101_billets_memorial.pdf", Ecrit);
            Ecran.Back();
            Ecran.Tap("CarteNoir.png");
            Assert.IsType<CartePrestation>(Ecran.Page);
            Assert.Contains("Repère : Visite du Mémorial de Caen (49.1973, -0.3838)", Ecrit);
            // Only this prestation's marker is shown, so no other prestation's name appears on the
            // map.
            Assert.DoesNotContain("Abbaye", Ecrit);
        }

        [Fact]
        public void HeureMasqueeEtPrestationsSansCoordonnees()
        {
            // Drops both coordinate keys from prestation 9 before logging in.
            Prestation(9, p => { p.Remove("IFD_GPS_Lat"); p.Remove("IFD_GPS_Long"); });
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Programme");
            Ecran.Select("lundi 10 mai");
            // No time sits between the icon and the label, so this entry's hour is hidden.
            Assert.Contains("4. (HebergementNoir.png) | Auberge de jeunesse de Caen", Ecrit);
            Ecran.Select("Auberge");
            // The trailing newline proves the date is followed by no time.
            Assert.Contains("Label: lundi 10 mai\n", Ecrit.Replace("\r", ""));
            Assert.Contains("[image CarteNoir.png]", Ecrit);
            Ecran.Back();

            // empty coordinates
            Ecran.Select("Déjeuner");
            // With empty coordinates the map icon is absent entirely, not just disabled.
            Assert.DoesNotContain("CarteNoir.png", Ecrit);
            Ecran.Back();
            Ecran.Back();
            Ecran.Select("mardi 11 mai");
            // "NULL" coordinates, then none at all
            Ecran.Select("Crêperie");
            Assert.DoesNotContain("CarteNoir.png", Ecrit);
            Ecran.Back();
            Ecran.Select("cerf-volant");
            // Confirms the detail page did open, so the missing icon is not explained by staying
            // on the list.
            Assert.IsType<ProgDetailPage>(Ecran.Page);
            Assert.DoesNotContain("CarteNoir.png", Ecrit);
        }

        [Fact]
        public void DocumentsDeLaPrestationSelonLeProfil()
        {
            Document(5, "5", "Faux", "Vrai", "101_plan_memorial.pdf", "Plan du Mémorial");
            Document(6, "7", "Vrai", "Faux", "101_horaires_marees.pdf", "Horaires des marées");
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Programme");
            Ecran.Select("mardi 11 mai");
            Ecran.Select("Arromanches");
            // For this login Arromanches offers no documents icon.
            Assert.DoesNotContain("DocumentsNoir.png", Ecrit);
            Ecran.Back();
            Ecran.Back();
            Ecran.Select("lundi 10 mai");
            Ecran.Select("Mémorial");
            Ecran.Tap("DocumentsNoir.png");
            Assert.IsType<PdfListPrestaPage>(Ecran.Page);
            Assert.Contains("1. Billets du Mémorial de Caen", Ecrit);
            Assert.Contains("2. Plan du Mémorial", Ecrit);
            // The refresh command is run on the UI thread, and the added document must survive the
            // reload.
            UiThread.Run(() => Ecran.Page.FindByName<ListView>("PdfListPrestaView").RefreshCommand.Execute(null)); // pull to refresh
            Assert.Contains("2. Plan du Mémorial", Ecrit);
            Ecran.Select("Plan du Mémorial");
            Assert.IsType<PdfPage>(Ecran.Page);
            Assert.Contains("101_plan_memorial.pdf", Ecrit);

            while (!(Ecran.Page is AccueilPage)) Ecran.Back();
            Ecran.Tap("Se deconnecter");
            Voyage("ALV2027-01", "chauffeur101", "ALV2027-01");
            Ecran.Tap("Programme");
            Ecran.Select("lundi 10 mai");
            Ecran.Select("Mémorial");
            Ecran.Tap("DocumentsNoir.png");
            // This login sees only one Mémorial document, so the PDF opens without a list.
            Assert.IsType<PdfPage>(Ecran.Page);
            Assert.Contains("101_billets_memorial.pdf", Ecrit);
            Ecran.Back();
            Ecran.Back();
            Ecran.Back();
            Ecran.Select("mardi 11 mai");
            Ecran.Select("Arromanches");
            Assert.Contains("[image DocumentsNoir.png]", Ecrit);
        }

        [Fact]
        public void LeParentNOuvrePasLeDetail()
        {
            Voyage("ALV2027-01", "parent101", "ALV2027-01");
            Ecran.Tap("Programme");
            Ecran.Select("lundi 10 mai");
            Ecran.Select("Mémorial");
            // Selecting the prestation does not navigate, so the page stays the prestation list.
            Assert.IsType<ProgsPage>(Ecran.Page);
        }


        // Adds a document of a visit of trip 101 on the server.
        void Document(int num, string prestation, string masquerP, string masquerC, string nomFichier, string libelle)
        {
            // Appends a VIS entry with string fields to trip 101's PDF JSON file and rewrites the
            // whole file.
            string fichier = Path.Combine(Donnees, "json", "101", "101_PDF.json");
            var racine = JObject.Parse(File.ReadAllText(fichier));
            ((JArray)racine["Pdfs"]).Add(new JObject
            {
                ["PDF_Num"] = num, ["PDF_VoyNum"] = "101", ["PDF_PrestaType"] = "VIS", ["PDF_PrestaContexte"] = "VIS",
                ["PDF_VoyPrestaNum"] = prestation, ["PDF_MasquerP"] = masquerP, ["PDF_MasquerC"] = masquerC,
                ["PDF_NomFichier"] = nomFichier, ["PDF_Libelle"] = libelle
            });
            File.WriteAllText(fichier, racine.ToString());
            // Copies the programme PDF under the new name so the listed file exists. File.Copy
            // throws if that name is already present.
            File.Copy(Path.Combine(Donnees, "pdf", "101", "101_programme.pdf"), Path.Combine(Donnees, "pdf", "101", nomFichier));
        }
    }
}

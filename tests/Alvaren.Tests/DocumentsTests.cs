/*
 * Checks which trip documents each profile sees, that choosing one downloads the PDF into the
 * documents folder and shows it in a WebView, and that a document whose file name leaves that
 * folder is neither downloaded nor stored. The profile filter is also called directly through
 * PdfListPrestaViewModel on the documents read from the local database, for each of the three
 * profiles.
 */
using System.IO;
using System.Linq;
using Alvaren.ViewModels;
using Alvaren.Views;
using Xunit;

namespace Alvaren.Tests
{
    // The trip's documents by profile, the PDF page, the documents folder of LoadJsonPdf.
    public class DocumentsTests : Banc
    {
        [Fact]
        public void DocumentsDuProfOuvrentLePdf()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Documents Utiles");
            Assert.IsType<PdfListPage>(Ecran.Page);
            string liste = Ecrit;
            Assert.Contains("1. Programme du séjour", liste);
            Assert.Contains("2. Liste des élèves", liste);
            Assert.DoesNotContain("Consignes au chauffeur", liste); // PDF_MasquerP
            Assert.DoesNotContain("Billets", liste);                // document d'une visite

            Ecran.Select("Programme du séjour");
            Assert.IsType<PdfPage>(Ecran.Page);
            // The PDF is saved under Documents in the per-test home, under its server file name.
            string fichier = Path.Combine(Dossier, "Documents", "101_programme.pdf");
            Assert.Contains("WebView: " + fichier, Ecrit);
            Assert.True(File.Exists(fichier));
        }

        [Fact]
        public void DocumentsMasquesSelonLeProfil()
        {
            Voyage("ALV2027-01", "chauffeur101", "ALV2027-01");
            // The driver's home page shows this entry as an image button, tapped by its file name.
            Ecran.Tap("Documents.png");
            string liste = Ecrit;
            Assert.Contains("Programme du séjour", liste);
            Assert.Contains("Consignes au chauffeur", liste);
            Assert.DoesNotContain("Liste des élèves", liste); // PDF_MasquerC

            var pdfs = App.Database.GetPdfVoyListAsync("101").Result;
            // Calls the filter directly for a profile and joins the labels it keeps, in list
            // order.
            string Libelles(string profil) => string.Join("|", new PdfListPrestaViewModel(profil, pdfs).GetPdfListAsync(profil, pdfs).Result.Select(p => p.PDF_Libelle));
            Assert.Equal("Programme du séjour|Liste des élèves", Libelles("prof"));
            Assert.Equal("Programme du séjour|Consignes au chauffeur", Libelles("chauffeur"));
            // The parent sees all three, so neither hiding flag applies to that profile.
            Assert.Equal("Programme du séjour|Liste des élèves|Consignes au chauffeur", Libelles("parent"));
        }

        [Fact]
        public void DocumentHorsDuDossierNiTelechargeNiEnregistre()
        {
            string json = Path.Combine(Donnees, "json", "101", "101_PDF.json");
            // Inserts a ninth document before the end of the array, naming a file one level up;
            // the Replace relies on the file ending with a newline followed by ]}.
            File.WriteAllText(json, File.ReadAllText(json).Replace("\n]}", ",\n  {\"PDF_Num\": 9, \"PDF_VoyNum\": \"101\", \"PDF_PrestaType\": \"VOY\", \"PDF_PrestaContexte\": \"VOY\", \"PDF_VoyPrestaNum\": \"0\", \"PDF_MasquerP\": \"Faux\", \"PDF_MasquerC\": \"Faux\", \"PDF_NomFichier\": \"../x.pdf\", \"PDF_Libelle\": \"Hors du dossier\"}\n]}"));
            // The server does hold x.pdf, so its absence in the home comes from the app refusing
            // the name.
            File.WriteAllText(Path.Combine(Donnees, "pdf", "x.pdf"), "%PDF-1.4");

            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Assert.False(File.Exists(Path.Combine(Dossier, "x.pdf")));
            var noms = App.Database.GetPdfVoyListAsync("101").Result.Select(p => p.PDF_NomFichier).ToList();
            // Only the four sample documents are stored; the ninth is left out of the local
            // database.
            Assert.Equal(4, noms.Count);
            Assert.DoesNotContain("../x.pdf", noms);
            Ecran.Tap("Documents Utiles");
            Assert.DoesNotContain("Hors du dossier", Ecrit);
        }
    }
}

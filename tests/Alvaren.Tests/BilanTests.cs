/*
 * Walks a teacher's trip bilan through its six questions, checking the page type each answer leads
 * to and what the send leaves in the server's data. Another test pages back and forth between the
 * first and last questions and checks which buttons show. One test covers a trip without a bilan,
 * and one shows that a driver reaches the same first question and a blog page not yet available.
 * To make a first send fail, a plain file is put where the server stores its bilans folder, then
 * removed for the retry.
 */
using System.IO;
using System.Text.Json.Nodes;
using Alvaren.Views;
using Xunit;

namespace Alvaren.Tests
{
    // The bilan of a teacher's trip; the driver's Bilan and Blog.
    public class BilanTests : Banc
    {
        [Fact]
        public void BilanReponduEtEnvoyeAuServeur()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Bilan");
            Assert.IsType<BilanTBTMPage>(Ecran.Page);
            // Tapping an answer on this page moves straight to the next question; this answer is
            // sent as 4.
            Ecran.Tap("bien");
            Assert.IsType<BilanOuiNonPage>(Ecran.Page);
            // Toggles the yes/no switch, which is sent as 1.
            Ecran.Toggle();
            Ecran.Tap("Suivant");
            // This answer is sent as 5, going by the checks below.
            Ecran.Tap("Très bien");
            Assert.IsType<BilanCommentairePage>(Ecran.Page);
            Ecran.Type("1", "Guide excellent");
            Ecran.Tap("Suivant");
            // Question 5 is left empty; the sent array still holds six entries.
            Ecran.Tap("Suivant");
            Assert.IsType<BilanTextePage>(Ecran.Page);
            Ecran.Type("1", "Revenir en mai");

            // the server refuses it once: the bilan stays to send
            File.WriteAllText(Path.Combine(Donnees, "bilans"), "");
            Ecran.Tap("ENVOYER");
            Assert.Equal("Erreur lors de l'envoi du bilan. Merci de réessayer ultérieurement\n", Alertes());
            Assert.IsType<BilanTextePage>(Ecran.Page);
            // With the file gone, the retry writes bilans/101.json.
            File.Delete(Path.Combine(Donnees, "bilans"));

            Ecran.Tap("ENVOYER");
            Assert.Equal("Votre bilan a été envoyé. Votre aide et vos suggestions seront toujours les bienvenues\n", Alertes());
            Assert.IsType<AccueilPage>(Ecran.Page);
            // Answers are kept in question order: index 0 is question 1, index 5 is question 6.
            JsonArray envoi = JsonNode.Parse(File.ReadAllText(Path.Combine(Donnees, "bilans", "101.json"))).AsArray();
            Assert.Equal(6, envoi.Count);
            Assert.Equal("4", (string)envoi[0]["BILAN_Reponse_TBTM"]);
            Assert.Equal("1", (string)envoi[1]["BILAN_Reponse_OuiNon"]);
            Assert.Equal("5", (string)envoi[2]["BILAN_Reponse_TBTM"]);
            Assert.Equal("Guide excellent", (string)envoi[3]["BILAN_Reponse_Texte"]);
            Assert.Equal("Revenir en mai", (string)envoi[5]["BILAN_Reponse_Texte"]);

            // Once sent, the bilan cannot be opened again and the home page stays.
            Ecran.Tap("Bilan");
            Assert.Equal("Votre bilan a déjà été envoyé. Merci\n", Alertes());
            Assert.IsType<AccueilPage>(Ecran.Page);
        }

        [Fact]
        public void PrecedentEtSuivantDeLaPremiereALaDerniereQuestion()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Bilan");
            // The counter shows the question's position and the count, with two spaces on each
            // side of the slash.
            Assert.Contains("1  /  6", Ecrit);
            Assert.DoesNotContain("[Précédent]", Ecrit);
            Assert.Contains("[Suivant]", Ecrit);
            Assert.DoesNotContain("[ENVOYER]", Ecrit);

            // Going back to question 1 keeps the answer already stored locally: moyen is stored as
            // 3.
            Ecran.Tap("moyen");
            Assert.Contains("2  /  6", Ecrit);
            Ecran.Tap("Précédent");
            Assert.Contains("1  /  6", Ecrit);
            Assert.Equal("3", App.Database.GetBilanQuestionNumLocal(101, 1).Result.BILAN_Reponse_TBTM);

            Ecran.Tap("Suivant");
            Ecran.Tap("Suivant");
            Ecran.Tap("Suivant");
            Assert.Contains("4  /  6", Ecrit);
            Ecran.Type("1", "Guide excellent");
            Ecran.Tap("Suivant");
            // Going back restores the text typed in the editor of question 4.
            Ecran.Tap("Précédent");
            Assert.Contains("4  /  6", Ecrit);
            Assert.Contains("Editor 1: Guide excellent", Ecrit);

            Ecran.Tap("Suivant");
            Ecran.Tap("Suivant");
            Assert.Contains("6  /  6", Ecrit);
            Assert.Contains("[Précédent]", Ecrit);
            Assert.DoesNotContain("[Suivant]", Ecrit);
            Assert.Contains("[ENVOYER]", Ecrit);
            // Reaching the last question sends nothing; only ENVOYER does.
            Assert.False(File.Exists(Path.Combine(Donnees, "bilans", "101.json")));
        }

        [Fact]
        public void VoyageSansBilan()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-02");
            Ecran.Tap("Bilan");
            // The alert is the only outcome, and the home page stays on top.
            Assert.Equal("Le bilan n'est pas disponible\n", Alertes());
            Assert.IsType<AccueilPage>(Ecran.Page);
        }

        [Fact]
        public void ChauffeurBilanEtBlog()
        {
            Voyage("ALV2027-01", "chauffeur101", "ALV2027-01");
            Ecran.Tap("Bilan");
            Assert.IsType<BilanTBTMPage>(Ecran.Page);
            Assert.Contains("Comment jugez-vous le transport en car ?", Ecrit);
            Assert.Contains("1  /  6", Ecrit);
            // Two back steps leave the bilan for the driver's home page.
            Ecran.Back();
            Ecran.Back();
            Assert.IsType<AccueilPageTransporteur>(Ecran.Page);
            Ecran.Tap("Blog");
            Assert.IsType<BlogPage>(Ecran.Page);
            Assert.Contains("BIENTOT DISPONIBLE...", Ecrit);
        }
    }
}

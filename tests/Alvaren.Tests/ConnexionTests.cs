/*
 * Checks the start page and the login of each kind of account: a teacher by identifier, a parent
 * or driver by trip code, and the admin account. It covers the alerts for a wrong password, an
 * unknown account or trip, and an account without trips. Several tests restart the app with
 * Redemarrer and log in again against the database an earlier login filled, since a stored account
 * follows another path than a first connection. Server data under Donnees is edited or moved
 * before a login to change the server's answer.
 */
using System.IO;
using Alvaren.Data;
using Alvaren.Views;
using Xunit;

namespace Alvaren.Tests
{
    // The start, the logins of each profile, the trip list.
    public class ConnexionTests : Banc
    {
        [Fact]
        public void DemarreSurLaPageDeConnexion()
        {
            Assert.IsType<LoginPage>(Ecran.Page);
            Assert.Contains("Entry 1 (Identifiant)", Ecrit);
            Assert.Contains("Version 1943.1", Ecrit);
            Ecran.Tap("SE CONNECTER");
            // Read without answering; Dispose declines it at the end of the test.
            Assert.Equal("Vous devez saisir le nom d'utilisateur", Ecran.Alert.Message);
        }

        [Fact]
        public void ProfPremiereConnexionChargeSesVoyages()
        {
            Connexion("prof@ecole.fr", "prof@ecole.fr");
            // A first connection raises two alerts in turn, the load result then an offer to save
            // the password; Alertes answers both with their first button.
            Assert.Equal("Chargement effectué avec succès\nEnregistrer mot de passe?\n", Alertes());
            Assert.IsType<VoyagePage>(Ecran.Page);
            Assert.Contains("1. ALV2027-01", Ecrit);
            Assert.Contains("2. ALV2027-02", Ecrit);
            Assert.DoesNotContain("ALV2027-03", Ecrit);
            // After the first login the user, the trip's prestations, its documents and its bilan
            // questions are all in the local database.
            Assert.Equal(1, App.Database.GetUserAsync("prof@ecole.fr").Result.USER_Cnx);
            Assert.NotEmpty(App.Database.GetPrestsVoyageAsync(101).Result);
            Assert.NotEmpty(App.Database.GetPdfVoyListAsync("101").Result);
            Assert.NotNull(App.Database.GetBilanQuestionNumLocal(101, 1).Result);
            Assert.Equal(1, App.Database.GetItemAsyncVoyage(101).Result.Upload);
        }

        [Fact]
        public void ProfErreursDeConnexion()
        {
            // The password is the account's on the server, not its identifier: at the first connection, once
            // stored, and for an account not yet stored.
            string fichier = Path.Combine(Donnees, "json", "users", "prof@ecole.fr_USR.json");
            // Changes the account's password in the server data, so the identifier no longer works
            // as the password.
            File.WriteAllText(fichier, File.ReadAllText(fichier).Replace("\"password\":\"prof@ecole.fr\"", "\"password\":\"secret\""));
            Connexion("prof@ecole.fr", "prof@ecole.fr");
            Assert.Equal("Identifiants incorrects\n", Alertes());
            Connexion("inconnu@ecole.fr", "inconnu@ecole.fr");
            Assert.Equal("Les identifiants ne correspondent à aucun compte\n", Alertes());
            Assert.IsType<LoginPage>(Ecran.Page);
            // The server's password succeeds and stores the account on the phone.
            Connexion("prof@ecole.fr", "secret");
            Alertes();
            Assert.IsType<VoyagePage>(Ecran.Page);
            // After the restart the stored account is checked, and the identifier as password is
            // still refused.
            Redemarrer();
            Connexion("prof@ecole.fr", "prof@ecole.fr");
            Assert.Equal("Identifiants incorrects\n", Alertes());
            // An account neither stored on the phone nor known to the server.
            Connexion("sansvoyage@ecole.fr", "faux");
            Assert.Equal("Les identifiants ne correspondent à aucun compte\n", Alertes());
        }

        [Fact]
        public void ParentEtChauffeurParCodeDuVoyage()
        {
            // A wrong password stores the trip code's user without its trip; the right one, after a restart, loads it.
            Connexion("alv2027/-01", "faux");
            Assert.Equal("Les identifiants ne correspondent à aucun voyage\n", Alertes());
            Redemarrer();
            // This login, typed in lower case with a slash, still reaches trip ALV2027-01.
            Connexion("alv2027/-01", "parent101");
            Alertes();
            // LoginPage.profil is static and keeps the profile the login chose.
            Assert.Equal("parent", LoginPage.profil);
            Ecran.Select("ALV2027-01");
            Assert.IsType<AccueilPageParent>(Ecran.Page);

            // Logging out returns to the login page without a restart.
            Ecran.Tap("Se deconnecter");
            Connexion("ALV2027-01", "chauffeur101");
            Alertes();
            Assert.Equal("chauffeur", LoginPage.profil);
            Ecran.Select("ALV2027-01");
            Assert.IsType<AccueilPageTransporteur>(Ecran.Page);
            Assert.Equal("ALV2027-01", Ecran.Page.Title);

            Ecran.Tap("Se deconnecter");
            // Same path as the parent: a failed login, a restart, then the right password.
            Connexion("ALV2027-02", "faux");
            Alertes();
            Redemarrer();
            Connexion("ALV2027-02", "chauffeur102");
            Ecran.Select("ALV2027-02");
            Assert.IsType<AccueilPageTransporteur>(Ecran.Page);
        }

        [Fact]
        public void AdminEtRaltarexVoientTousLesVoyages()
        {
            // Constants holds the admin identifier and password; a wrong password is refused like
            // any account's.
            Connexion(Constants.AdminUser, "faux");
            Assert.Equal("Identifiants incorrects\n", Alertes());
            Connexion(Constants.AdminUser, Constants.AdminPwd);
            Alertes();
            // The admin sees both trips, not just those of one account.
            Assert.Contains("ALV2027-01", Ecrit);
            Assert.Contains("ALV2027-02", Ecrit);
            Ecran.Select("ALV2027-02");
            Assert.IsType<AccueilPage>(Ecran.Page);
        }

        [Fact]
        public void AdminSansListeDesVoyagesVoitLErreur()
        {
            // A phone with a stored teacher: the admin account is not yet stored, then it is.
            Connexion("prof@ecole.fr", "prof@ecole.fr");
            Alertes();
            Redemarrer();
            // Moving the admin trip list aside makes the server unable to serve it.
            string voyages = Path.Combine(Donnees, "json", "admin", "VOY.json");
            File.Move(voyages, voyages + ".bak");
            Connexion(Constants.AdminUser, Constants.AdminPwd);
            // First admin login: without the list, the no-trip alert shows and the login page
            // stays.
            Assert.Equal("Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX\n", Alertes());
            Assert.IsType<LoginPage>(Ecran.Page);
            Redemarrer();
            Connexion(Constants.AdminUser, Constants.AdminPwd);
            // Second admin login, with the account stored: the load error shows, yet ALV2027-01 is
            // still listed though the server list is gone.
            Assert.Equal("Erreur chargement, Veuillez réessayer ultérieurement\n", Alertes());
            Assert.Contains("ALV2027-01", Ecrit);
        }

        [Fact]
        public void SansVoyageOuvrePasDeVoyagePage()
        {
            Connexion("sansvoyage@ecole.fr", "sansvoyage@ecole.fr");
            // The first login ends with the no-trip alert; the second opens PasDeVoyagePage.
            Assert.Equal("Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX\n", Alertes());
            Connexion("sansvoyage@ecole.fr", "sansvoyage@ecole.fr");
            Alertes();
            Assert.IsType<PasDeVoyagePage>(Ecran.Page);
        }

        [Fact]
        public void DeconnexionRameneALaConnexion()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Assert.IsType<AccueilPage>(Ecran.Page);
            Ecran.Tap("Se deconnecter");
            Assert.IsType<LoginPage>(Ecran.Page);
            // IsUserLoggedIn is static on App and logging out clears it.
            Assert.False(App.IsUserLoggedIn);
            // A second login in the same run can choose another trip, whose code becomes the page
            // title.
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-02");
            Assert.Equal("ALV2027-02", Ecran.Page.Title);
        }
    }
}

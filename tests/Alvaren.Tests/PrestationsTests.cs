/*
 * Checks the prestation lists of a teacher's trip, one page per type, with their detail pages,
 * their maps of GPS pins and the way back home. Some tests first edit prestations in the server
 * data through Prestation, removing, blanking or merging GPS points or dating them yesterday and
 * today, so the login downloads the changed file. One test opens list pages itself with the date
 * filter on, which the prestations menu never does. The last one checks that a parent's tap on a
 * list item opens no detail page.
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
    // The lists of each type of prestation, their detail, their map and the way back home.
    public class PrestationsTests : Banc
    {
        [Fact]
        public void VisitesListeDetailCarteEtAccueil()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Prestations");
            Ecran.Tap("Visites");
            Assert.IsType<VisiteListPage>(Ecran.Page);
            // Each line shows its number, the date and time, then the title.
            Assert.Contains("1. 18/11/2026 17:30 | Visite préparatoire du musée de l'Armée", Ecrit);
            Assert.Contains("4. 12/05/2027 10:00 | Abbaye aux Hommes", Ecrit);

            Ecran.Select("Abbaye");
            Assert.IsType<ProgDetailPage>(Ecran.Page);
            // The detail gives the date spelled out in French, with the day and month names.
            Assert.Contains("Label: mercredi 12 mai 10:00", Ecrit);
            Ecran.Back();
            // The map button is an image, tapped by its file name; the map shows the pins of
            // visits only.
            Ecran.Tap("Carte.png");
            Assert.IsType<CarteListPrestation>(Ecran.Page);
            // Each pin shows its title with latitude and longitude.
            Assert.Contains("Repère : Visite du Mémorial de Caen (49.1973, -0.3838)", Ecrit);
            Assert.Contains("Repère : Abbaye aux Hommes", Ecrit);
            Assert.DoesNotContain("Départ en car", Ecrit);
            Ecran.Back();
            // Accueil returns to the home page from within the prestation pages.
            Ecran.Tap("Accueil");
            Assert.IsType<AccueilPage>(Ecran.Page);
        }

        [Fact]
        public void TransportsHebergementsRestaurationEtDivers()
        {
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Prestations");
            Ecran.Tap("Transports");
            Assert.Contains("1. 10/05/2027 07:30 | Départ en car vers Caen", Ecrit);
            Assert.Contains("2. 12/05/2027 15:00 | Retour en car vers Paris", Ecrit);
            Ecran.Tap("Carte.png");
            Assert.Contains("Repère : Retour en car vers Paris", Ecrit);
            Ecran.Back();
            // Two back steps: from the map, then from the list to the prestations menu.
            Ecran.Back();

            Ecran.Tap("Hebergements");
            Assert.IsType<HebListPage>(Ecran.Page);
            // The first line shows no time, the second one does.
            Assert.Contains("1. 10/05/2027 | Auberge de jeunesse de Caen", Ecrit);
            Assert.Contains("2. 11/05/2027 19:00 | Centre d'hébergement de Colleville", Ecrit);
            Ecran.Select("Colleville");
            // The accommodation detail shows its reference.
            Assert.Contains("Réf. CE-2027-101", Ecrit);
            Ecran.Back();
            Ecran.Back();

            Ecran.Tap("Restauration");
            Assert.Contains("3. 12/05/2027 12:00 | Pique-nique au jardin des plantes", Ecrit);
            Ecran.Back();

            Ecran.Tap("Divers");
            Assert.IsType<DiversListPage>(Ecran.Page);
            Assert.Contains("2. 11/05/2027 15:30 | Atelier cerf-volant sur la plage", Ecrit);
            Ecran.Select("cerf-volant");
            Assert.IsType<ProgDetailPage>(Ecran.Page);
            Assert.Contains("Prévoir un coupe-vent", Ecrit);
        }

        [Fact]
        public void SansPointsGpsPasDeCarte()
        {
            // The transports numbered 3 and 13 lose both coordinates; prestation 7 gets the text
            // NULL as latitude.
            foreach (int transport in new[] { 3, 13 })
                Prestation(transport, p => { p.Remove("IFD_GPS_Lat"); p.Remove("IFD_GPS_Long"); });
            Prestation(7, p => p["IFD_GPS_Lat"] = "NULL");
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Prestations");

            // coordinates empty or "NULL"
            Ecran.Tap("Restauration");
            Ecran.Tap("Carte.png");
            // With no usable point the map does not open, and the list page stays on top.
            Assert.Equal("Pas de points GPS renseignés\n", Alertes());
            Assert.IsType<RestauListPage>(Ecran.Page);
            Ecran.Back();
            // coordinates missing
            Ecran.Tap("Transports");
            Ecran.Tap("Carte.png");
            Assert.Equal("Pas de points GPS renseignés\n", Alertes());
            Assert.IsType<TranspListPage>(Ecran.Page);
            Ecran.Back();
            // one visit without a pin
            Ecran.Tap("Visites");
            Ecran.Tap("Carte.png");
            // A visit without coordinates gets no pin, while the others still show.
            Assert.Contains("Repère : Abbaye aux Hommes", Ecrit);
            Assert.DoesNotContain("Arromanches", Ecrit);
        }

        [Fact]
        public void CarteDePointsConfondus()
        {
            foreach (int transport in new[] { 3, 13 })
                Prestation(transport, p => { p["IFD_GPS_Lat"] = "48.4088"; p["IFD_GPS_Long"] = "2.3447"; });
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Prestations");
            Ecran.Tap("Transports");
            Ecran.Tap("Carte.png");
            // The map centers on the shared point with a span of zero in both directions.
            Assert.Contains("Région : centre (48.4088, 2.3447), 0° x 0°", Ecrit);
        }

        [Fact]
        public void LesPrestationsPasseesRestentSaufAvecLeFiltreDuJour()
        {
            // The "s" format gives yyyy-MM-ddTHH:mm:ss, here midnight yesterday and midnight
            // today.
            string hier = DateTime.Today.AddDays(-1).ToString("s"), aujourdhui = DateTime.Today.ToString("s");
            Prestation(2, p => p["IFD_Date"] = hier);
            Prestation(3, p => p["IFD_Date"] = hier);
            Prestation(5, p => p["IFD_Date"] = aujourdhui);
            Prestation(13, p => p["IFD_Date"] = aujourdhui);
            Voyage("prof@ecole.fr", "prof@ecole.fr", "ALV2027-01");
            Ecran.Tap("Prestations");
            // PrestAccueilPage opens the lists without the filter (etat false)
            Ecran.Tap("Visites");
            Assert.Contains("Visite préparatoire", Ecrit);
            Ecran.Back();
            Ecran.Tap("Transports");
            Assert.Contains("Départ en car", Ecrit);

            // with etat true, the lists keep the prestations from today on
            Ouvrir(() => new VisiteListPage(101, "prof@ecole.fr", "prof", true, ""));
            // The visit dated yesterday is gone while the one dated today stays, so the filter
            // keeps today's date.
            Assert.DoesNotContain("Visite préparatoire", Ecrit);
            Assert.Contains("Visite du Mémorial de Caen", Ecrit);
            Ouvrir(() => new TranspListPage(101, "prof@ecole.fr", "prof", true, ""));
            Assert.DoesNotContain("Départ en car", Ecrit);
            Assert.Contains("Retour en car vers Paris", Ecrit);
        }

        [Fact]
        public void LeParentNOuvrePasLeDetail()
        {
            Voyage("ALV2027-01", "parent101", "ALV2027-01");
            Ecran.Tap("Prestations");
            // For each list type, selecting the first item must leave the same page on top.
            foreach (string liste in new[] { "Visites", "Transports", "Hebergements", "Restauration" })
            {
                Ecran.Tap(liste);
                var page = Ecran.Page;
                Ecran.Select(1);
                // The same page instance, so no detail page was pushed.
                Assert.Same(page, Ecran.Page);
                Ecran.Back();
            }
            Ecran.Tap("Visites");
            Ecran.Tap("Accueil");
            Assert.IsType<AccueilPageParent>(Ecran.Page);
        }

        /// <summary>
        /// Builds the page and pushes it on the UI thread, on top of whatever page is showing.
        /// </summary>
        void Ouvrir(Func<Page> page) => UiThread.Run(() => { Application.TopPage.Navigation.PushAsync(page()); });
    }
}

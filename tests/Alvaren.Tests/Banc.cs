/*
 * Gives each test a fresh phone. The static constructor points the app at a local server on a
 * loopback port picked once per run, and sets French culture. Each instance makes a temporary home
 * folder, copies the sample server data into it, restarts the server on that copy and starts the
 * app. Tests then drive the screen through Ecran with the helpers here, and may edit the copied
 * data before logging in. Dispose declines pending alerts, stops the server and deletes the
 * folder. The assembly attribute runs tests one at a time, because the server, the environment
 * variables and App's state are all static.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Alvaren;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Serveur;
using Xamarin.Forms;
using Xamarin.Forms.Platform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alvaren.Tests
{
    // The phone for one test: a new home folder (database, documents, camera, gallery), the server stand-in on a copy
    // of its sample data, and the app started on the text display.
    public abstract class Banc : IDisposable
    {
        /// <summary>
        /// Chosen once per run, so the server address set in the static constructor stays right for
        /// every test.
        /// </summary>
        static readonly int Port = PortLibre();
        /// <summary>
        /// Shared by all tests: each constructor stops the one left running before starting another
        /// on the new copy.
        /// </summary>
        static WebApplication serveur;

        protected readonly string Dossier = Directory.CreateTempSubdirectory("alvaren").FullName;
        protected readonly Ecran Ecran = new Ecran();
        protected string Donnees => Path.Combine(Dossier, "donnees");

        static Banc()
        {
            Environment.SetEnvironmentVariable("ALVAREN_SERVEUR", "http://127.0.0.1:" + Port + "/");
            // French culture on every thread, so dates, numbers and day names on screen read as
            // the assertions expect.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("fr-FR");
        }

        protected Banc()
        {
            // Special folders such as the documents folder resolve under HOME, so each test gets
            // its own.
            Environment.SetEnvironmentVariable("HOME", Dossier);
            // Cleared so local application data also resolves under the new HOME and not under a
            // value already in the environment.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            // With SpecialFolderOption.Create the documents folder exists before the app writes
            // downloads into it.
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            Environment.SetEnvironmentVariable("ALVAREN_GALERIE", Path.Combine(Dossier, "Galerie"));
            Copier(Path.Combine(AppContext.BaseDirectory, "donnees"), Donnees);
            // After Dispose the field is null and this call is skipped.
            serveur?.StopAsync().Wait();
            serveur = ServeurRaltarex.Demarrer(Donnees, Port);
            Redemarrer();
        }

        // Starts the app again on the same phone: its database is opened anew.
        protected void Redemarrer()
        {
            // Clears the app's private static database field through reflection, so the next start
            // opens the database file again instead of reusing the earlier instance.
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            UiThread.Run(() => new App().SendStart());
        }

        protected string Ecrit => Ecran.Screen();

        protected void Connexion(string identifiant, string motDePasse)
        {
            Ecran.Type("Identifiant", identifiant);
            Ecran.Type("Mot de Passe", motDePasse);
            Ecran.Tap("SE CONNECTER");
        }

        // Answers every alert with its first button and returns their messages.
        protected string Alertes()
        {
            string messages = "";
            // The loop ends only when no alert is pending, so an alert raised by answering the
            // previous one is also read.
            for (AlertRequest alerte; (alerte = Ecran.Alert) != null;)
            {
                messages += alerte.Message + "\n";
                // Accept is null for an alert with a single button, and Cancel is used then.
                Ecran.Answer(alerte.Accept ?? alerte.Cancel);
            }
            return messages;
        }

        // Logs in and chooses the trip, answering the loading alerts.
        protected void Voyage(string identifiant, string motDePasse, string code)
        {
            Connexion(identifiant, motDePasse);
            // The loading alerts must be answered before the trip list can be used.
            Alertes();
            Ecran.Select(code);
        }

        // Changes the prestation numbered num in trip 101's data on the server.
        protected void Prestation(int num, Action<JObject> changer)
        {
            string fichier = Path.Combine(Donnees, "json", "101", "101_IFD.json");
            var racine = JObject.Parse(File.ReadAllText(fichier));
            // Single throws if the number is missing or appears twice, so a wrong num fails the
            // setup at once.
            changer(racine["Prestations"].Cast<JObject>().Single(p => (int)p["IFD_Num"] == num));
            // Tests call this before logging in, so the login downloads the changed file.
            File.WriteAllText(fichier, racine.ToString());
        }

        static void Copier(string source, string cible)
        {
            Directory.CreateDirectory(cible);
            // Recurses into subfolders first, then copies the files of this level; the target is a
            // new temporary folder, so File.Copy finds no file already there.
            foreach (string dossier in Directory.GetDirectories(source))
                Copier(dossier, Path.Combine(cible, Path.GetFileName(dossier)));
            foreach (string fichier in Directory.GetFiles(source))
                File.Copy(fichier, Path.Combine(cible, Path.GetFileName(fichier)));
        }

        static int PortLibre()
        {
            // Port 0 lets the system pick a free loopback port, which is read back and released
            // for the server.
            var ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            int port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
            ecoute.Stop();
            return port;
        }

        public void Dispose()
        {
            // Declines each alert still pending, on the UI thread, so no dialog carries over into
            // the next test.
            UiThread.Run(() => { while (Application.PendingAlerts.Count > 0) Application.PendingAlerts[0].Answer(false); });
            serveur.StopAsync().Wait();
            serveur = null;
            // Removes the home folder with the database, documents and gallery.
            Directory.Delete(Dossier, true);
        }
    }
}

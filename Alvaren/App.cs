using System;
using System.IO;
using Xamarin.Forms;
using Alvaren.Data;
using Alvaren.Views;

namespace Alvaren
{
    public class App : Application
    {
        static RaltarexDatabase database;

        public static int etat;              // résultat du dernier chargement (valeurs de erreur)
        public static bool IsUserLoggedIn;
        public static int firstCnx;          // 1 : aucun utilisateur enregistré sur le téléphone
        public static int erreur;            // 0 : le téléphone n'a jamais eu de connexion

        public App()
        {
            if (Database.GetUserAsync().Result == null)
                firstCnx = 1;
            else
                firstCnx = 0;

            bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
            if (firstCnx == 1 && !connexion)
                erreur = 0;
            else
                erreur = 1;

            MainPage = new NavigationPage(new LoginPage());
        }

        public static RaltarexDatabase Database
        {
            get
            {
                if (database == null)
                {
                    string dossier = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                    database = new RaltarexDatabase(Path.Combine(dossier, "Raltarex.db3"));
                }
                return database;
            }
        }
    }
}

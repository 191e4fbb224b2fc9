using System;
using Alvaren.Models;
using System.Diagnostics;

namespace Alvaren.Data
{
    public class SuppJsonBilan
    {
        /// <summary>
        /// voyage must parse as an int. Otherwise a FormatException is caught, nothing is deleted
        /// and erreur_serveur_SincroPrestations is recorded.
        /// </summary>
        public SuppJsonBilan(string voyage)
        {
            try
            {
                App.Database.DeleteItemAsyncBilan((int.Parse(voyage))).Wait();
            }

            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroPrestations;
                Debug.WriteLine(@"				ERROR {0}", ex.Message);
            }
        }
    }
}

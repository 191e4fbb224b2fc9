/*
 * Deletes every Prestation row of the given voyage on construction and waits until done. A
 * non-numeric voyage or a database failure sets App.etat to
 * erreur.erreur_serveur_SincroPrestations.
 */
using System;

using Alvaren.Models;
using System.Diagnostics;

namespace Alvaren.Data
{
    public class SuppJsonPrestation
    {
        public SuppJsonPrestation(string voyage)
        {
            try
            {
                App.Database.DeleteItemAsyncPrestation(int.Parse(voyage)).Wait();
            }
            catch (Exception ex)
            {
                App.etat = erreur.erreur_serveur_SincroPrestations;
                Debug.WriteLine("\t\t\t\tERROR {0}", ex.Message);
            }
        }
    }
}

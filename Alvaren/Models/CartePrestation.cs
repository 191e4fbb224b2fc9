namespace Alvaren.Models
{
    // Carte d'une seule prestation
    public class CartePrestation : Carte
    {
        /// <summary>
        /// Waits synchronously on the database lookup to get the voyage number before the base
        /// constructor runs.
        /// </summary>
        public CartePrestation(int idPrestation)
            : base(App.Database.GetItemAsync(idPrestation).Result.IFD_Voy_Num, prestation => prestation.IFD_Num == idPrestation)
        {
        }
    }
}

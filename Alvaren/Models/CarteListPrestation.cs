namespace Alvaren.Models
{
    // Carte des prestations d'un type (VIS, TRSP, HEB, RESTAU) du voyage
    public class CarteListPrestation : Carte
    {
        /// <summary>
        /// Keeps only prestations whose type equals the given code exactly; the comparison is
        /// case-sensitive.
        /// </summary>
        public CarteListPrestation(int idVoyage, string type)
            : base(idVoyage, prestation => prestation.IFD_Presta_Type == type)
        {
        }
    }
}

using SQLite;
using System;

namespace Alvaren.Models
{
    /// <summary>
    /// One programme item of a voyage, keyed by IFD_Num. IFD_Presta_Type decides which list view
    /// shows it and which icon it gets.
    /// </summary>
    public class Prestation
    {
        [PrimaryKey]
        public int IFD_Num { get; set; }
        public int IFD_Voy_Num { get; set; }
        public DateTime IFD_Date { get; set; }
        public string IFD_Heure { get; set; }
        /// <summary>
        /// The value "Vrai" makes the list view models blank IFD_Heure before display.
        /// </summary>
        public string IFD_HeureMasque { get; set; }
        public string IFD_Presta_Type { get; set; }
        public string IFD_PrestaTitre { get; set; }
        public string IFD_PrestaComm { get; set; }
        public string IFD_Texte { get; set; }
        public string IFD_PrestaAffiche { get; set; }
        public string IFD_Adresse { get; set; }
        public string IFD_Ville { get; set; }
        public string IFD_Tel { get; set; }
        public string IFD_PrestaRef { get; set; }
        public string IFD_GPS_Lat { get; set; }
        public string IFD_GPS_Long { get; set; }
        public string IFD_VoyPrestaContexte { get; set; }
        public string IFD_VoyPrestaNum { get; set; }
        public string HtmlText { get; set; }
        public string PrestaImage { get; set; }
        public string DateHeure
        {
            get
            {
                // Trim drops the trailing space when IFD_Heure is empty, so the result is then the
                // date alone.
                return (string.Format("{0:dd/MM/yyyy}", IFD_Date) + " " + IFD_Heure).Trim();
            }
        }
        public string DatePres
        {
            get
            {
                // Day and month names follow the current culture.
                return string.Format("{0:dddd dd MMMM}", IFD_Date);
            }
        }
        public string DateDetailPres
        {
            get
            {
                // Same Trim rule as DateHeure when the hour has been blanked.
                return (string.Format("{0:dddd dd MMMM}", IFD_Date) + " " + IFD_Heure).Trim();
            }
        }
    }

    public class RootobjectP
    {
        public Prestation[] Prestations { get; set; }
    }
}

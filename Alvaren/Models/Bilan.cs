/*
 * SQLite-mapped record for one assessment question and its answer within a trip, keyed by
 * BILAN_Num. RootobjectB only wraps an array of these records.
 */
using SQLite;

namespace Alvaren.Models
{
    public class Bilan
    {
        /// <summary>
        /// As the primary key, BILAN_Num must be unique, so a second row with the same number
        /// conflicts with the first.
        /// </summary>
        [PrimaryKey]
        public int BILAN_Num { get; set; }
        public int BILAN_Voy { get; set; }
        public string BILAN_Chapitre { get; set; }
        public int BILAN_Presta_Num { get; set; }
        public string BILAN_Presta_Nom { get; set; }
        public string BILAN_Presta_Type { get; set; }
        public string BILAN_Presta_Type_Detail { get; set; }
        public string BILAN_Presta_Type_Ordre { get; set; }
        public string BILAN_Question_Lib { get; set; }
        public int BILAN_Question_Ordre { get; set; }
        public int BILAN_Reponse_Type { get; set; }
        public string BILAN_Reponse_TBTM { get; set; }
        public string BILAN_Reponse_OuiNon { get; set; }
        public string BILAN_Reponse_Texte { get; set; }
        public int BILAN_Question_Num { get; set; }
        public string BILAN_Presta_Ville { get; set; }
        public int BILAN_UserId { get; set; }
        public int BILAN_Question_NumLocal { get; set; }
        public int BILAN_nbQuestion { get; set; }
        public int BILAN_Etat { get; set; }
        /// <summary>
        /// Computed on each read from two stored counters, for example NumLocal 3 and nbQuestion 12
        /// give "3  /  12", with two spaces on each side of the slash.
        /// </summary>
        public string BILAN_QuestionRef
        {
            get
            {
                return BILAN_Question_NumLocal + "  /  " + BILAN_nbQuestion;
        }
        }
    }

    public class RootobjectB
    {
        public Bilan[] Bilans { get; set; }
    }
}

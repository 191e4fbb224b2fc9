using SQLite;

namespace Alvaren.Models
{
    /// <summary>
    /// One document row in the local SQLite table, keyed by PDF_Num. The view models show an entry
    /// only if its masking flag equals the string "Faux" exactly.
    /// </summary>
    public class PDF
    {
        [PrimaryKey]
        public int PDF_Num { get; set; }
        public string PDF_VoyNum { get; set; }
        public string PDF_PrestaType { get; set; }
        public string PDF_PrestaContexte { get; set; }
        public string PDF_VoyPrestaNum { get; set; }
        public string PDF_MasquerP { get; set; }
        public string PDF_MasquerC { get; set; }
        public string PDF_NomFichier { get; set; }
        public string PDF_Libelle { get; set; }
    }

    /// <summary>
    /// Wrapper holding the Pdfs array.
    /// </summary>
    public class RootobjectPdf
    {
        public PDF[] Pdfs { get; set; }
    }
}

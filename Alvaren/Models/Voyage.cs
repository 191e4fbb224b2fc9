using SQLite;
using System;

namespace Alvaren.Models
{
    /// <summary>
    /// VOY_Id is the primary key that the view models use to filter prestations. PDFs match it
    /// through its decimal string form.
    /// </summary>
    public class Voyage
    {
        [PrimaryKey]
        public int VOY_Id { get; set; }
        public string VOY_Code { get; set; }
        public int VOY_User { get; set; }
        public int VOY_Supp { get; set; }
        public int Upload { get; set; }
        public string updated_at { get; set; }
        public DateTime DerniereMAJ { get; set; }
    }

    public class RootobjectV
    {
        public Voyage[] voyages { get; set; }
    }
}

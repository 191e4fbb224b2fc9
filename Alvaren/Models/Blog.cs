/*
 * SQLite-mapped blog article tied to a trip by IdVoyage. RootobjectBl only wraps an array of these
 * articles.
 */
using SQLite;
using System;

namespace Alvaren.Models
{
    public class Blog
    {
        /// <summary>
        /// SQLite assigns the ID on insert, so a new article can leave it at zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Libelle { get; set; }
        public string Commentaire { get; set; }
        public string Photo { get; set; }
        public string NomFichier { get; set; }
        public DateTime DateArticle { get; set; }
        public string DatePub { get; set; }
        public int IdVoyage { get; set; }
        public int Envoye { get; set; }
        public bool Publier { get; set; }
        public string emailUser { get; set; }
    }
    
    public class RootobjectBl
    {
        public Blog[] Blogs { get; set; }
    }
}

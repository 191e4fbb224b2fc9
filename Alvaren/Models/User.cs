using SQLite;

namespace Alvaren.Models
{
    /// <summary>
    /// One user row in the local SQLite table; the primary key id identifies the row.
    /// </summary>
    public class User
    {
        [PrimaryKey]
        public int id { get; set; }
        public string email { get; set; }
        public string password { get; set; }
        public int USER_Cnx { get; set; }
        public string USER_Voy { get; set; }
        public int USER_Group { get; set; }
        public string USER_PwdP { get; set; }
        public string USER_PwdT { get; set; }
    }

    /// <summary>
    /// Wrapper holding the users array.
    /// </summary>
    public class RootobjectU
    {
        public User[] users { get; set; }
    }
}

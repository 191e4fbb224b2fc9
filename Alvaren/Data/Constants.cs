using System;

namespace Alvaren.Data
{
    public static class Constants
    {
        // Adresse du serveur Raltarex : réglage ALVAREN_SERVEUR, toujours terminée par "/"
        static readonly string Serveur = AdresseServeur();

        public static readonly string RestJson = Serveur + "json/";
        public static readonly string RestJsonAdmin = Serveur + "json/admin/";
        public static readonly string RestJsonUser = Serveur + "json/users/";
        public static readonly string RestPDF = Serveur + "pdf/";
        public static readonly string RestImageArticle = Serveur + "blog/";
        public static readonly string RestBilan = Serveur + "bilan";
        public static readonly string RestPhoto = Serveur + "photo";

        public const string Username = "alvaren";
        public const string Password = "raltarex";

        public const string AdminUser = "admin";
        public const string RaltarexUser = "raltarex";
        public const string AdminPwd = "Adm1n-Alvaren";
        public const string RaltarexPwd = "Astreinte-Raltarex";

        static string AdresseServeur()
        {
            string adresse = Environment.GetEnvironmentVariable("ALVAREN_SERVEUR");
            if (string.IsNullOrEmpty(adresse))
                adresse = "http://127.0.0.1:5080/";
            if (!adresse.EndsWith("/"))
                adresse += "/";
            return adresse;
        }
    }
}

namespace Alvaren.Data
{
    /// <summary>
    /// Codes written to App.etat by the sync and purge classes. A sync failure and an empty voyage
    /// list both use 2.
    /// </summary>
    public class erreur
    {
        public const int sans = 0;
        public const int mauvais_login_ou_mdp = 1;
        public const int erreur_serveur_SincroJson = 2;
        public const int erreur_serveur_SincroPrestations = 3;
        public const int message_de_fin = 4;
    }
}

/*
 * Names four menu item kinds: Accueil, Carte, Browse and About.
 */
namespace Alvaren.Models
{
    public enum MenuItemType
    {
        Accueil,
        Carte,
        Browse,
        About
    }
}

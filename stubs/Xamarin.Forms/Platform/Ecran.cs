// Stand-in for the phone's screen (the platform renderers): shows Application.TopPage as text and carries out typed
// commands (taps, typing, list selection, switches, sliders, alerts, back). Every operation runs on the UI thread
// through UiThread.Run and returns once the app is idle again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Xamarin.Forms.Platform
{
    public class Ecran
    {
        public const string Aide =
@"Commandes (français ou anglais) :
  tap CIBLE           | touche CIBLE         bouton (son texte), image (Carte.png) ou élément de la barre d'outils
  type CHAMP = TEXTE  | saisir CHAMP = TEXTE champ repéré par son texte indicatif, son x:Name ou son numéro
  select N            | choisir N            ligne N de la liste (ou : select TEXTE, la première ligne qui le contient)
  toggle [N]          | basculer [N]         inverser l'interrupteur (le N-ième)
  slide V             | curseur V            mettre le curseur à la valeur V (slide N = V pour le N-ième)
  answer BOUTON       | repondre BOUTON      répondre à l'alerte ; ok : son premier bouton
  back                | retour               page précédente (ou fermer la page modale)
  show                | afficher             réafficher l'écran
  help                | aide                 cette aide
  quit                | quitter              quitter";

        readonly List<string> ouvertures = new List<string>();
        readonly List<string> messages = new List<string>();

        public Ecran()
        {
            Device.OpenUriAction = uri =>
            {
                lock (messages)
                {
                    ouvertures.Add(uri.ToString());
                    messages.Add("Ouverture de " + uri);
                }
            };
        }

        /// <summary>Set by the quit command.</summary>
        public bool Fini { get; private set; }

        /// <summary>Every address the app opened with Device.OpenUri, oldest first.</summary>
        public IReadOnlyList<string> Ouvertures
        {
            get { lock (messages) return ouvertures.ToList(); }
        }

        public Page Page => UiThread.Run(() => Application.TopPage);

        public AlertRequest Alert => UiThread.Run(() => Application.PendingAlerts.FirstOrDefault());

        public string Screen() => UiThread.Run(Rendre);

        public void Tap(string target) => Faire(() => Toucher(target));

        public void Type(string field, string text) => Faire(() => Saisir(field, text));

        /// <summary>Row numbers start at 1, as shown on screen.</summary>
        public void Select(int row) => Faire(() => Choisir(row.ToString(CultureInfo.InvariantCulture)));

        public void Select(string rowTextContains) => Faire(() => Choisir(rowTextContains));

        public void Toggle(int number = 1) => Faire(() => Basculer(number));

        public void Slide(double value, int number = 1) => Faire(() => Glisser(number, value));

        public void Answer(string button) => Faire(() => Repondre(button));

        public void Back() => Faire(Retour);

        static void Faire(Func<string> action)
        {
            var erreur = UiThread.Run(action);
            if (erreur != null)
                throw new InvalidOperationException(erreur);
        }

        /// <summary>Runs one typed command and returns what to print: its message, if any, then the screen.</summary>
        public string Execute(string commande)
        {
            commande = (commande ?? "").Trim();
            if (commande.Length == 0)
                return Screen();
            int espace = commande.IndexOf(' ');
            string mot = Normaliser(espace < 0 ? commande : commande.Substring(0, espace));
            string reste = espace < 0 ? "" : commande.Substring(espace + 1).Trim();
            string message;
            try
            {
                switch (mot)
                {
                    case "tap": case "touche": case "toucher": case "appuyer": case "clic":
                        message = UiThread.Run(() => Toucher(reste));
                        break;
                    case "type": case "saisir": case "ecrire":
                        int egal = reste.IndexOf('=');
                        message = egal < 0
                            ? "Syntaxe : type CHAMP = TEXTE"
                            : UiThread.Run(() => Saisir(reste.Substring(0, egal).Trim(), reste.Substring(egal + 1).Trim()));
                        break;
                    case "select": case "choisir":
                        message = UiThread.Run(() => Choisir(reste));
                        break;
                    case "toggle": case "basculer":
                        message = reste.Length == 0 ? UiThread.Run(() => Basculer(1))
                            : int.TryParse(reste, out int n) ? UiThread.Run(() => Basculer(n)) : "Syntaxe : toggle [N]";
                        break;
                    case "slide": case "curseur":
                        message = Curseur(reste);
                        break;
                    case "answer": case "repondre": case "reponds":
                        message = UiThread.Run(() => Repondre(reste));
                        break;
                    case "ok":
                        message = UiThread.Run(() => Repondre(null));
                        break;
                    case "back": case "retour":
                        message = UiThread.Run(Retour);
                        break;
                    case "show": case "afficher": case "ecran":
                        message = null;
                        break;
                    case "help": case "aide": case "?":
                        return Aide;
                    case "quit": case "quitter": case "exit":
                        Fini = true;
                        return "Au revoir.";
                    default:
                        message = "Commande inconnue : " + mot + " (help pour la liste)";
                        break;
                }
            }
            catch (Exception e)
            {
                message = "L'application a levé une exception : " + e;
            }
            string ecran;
            try
            {
                ecran = Screen();
            }
            catch (Exception e)
            {
                ecran = "L'application a levé une exception : " + e;
            }
            return message == null ? ecran : message + Environment.NewLine + ecran;
        }

        string Curseur(string reste)
        {
            int egal = reste.IndexOf('=');
            int numero = 1;
            if (egal >= 0 && !int.TryParse(reste.Substring(0, egal).Trim(), out numero))
                return "Syntaxe : slide V ou slide N = V";
            if (!double.TryParse(reste.Substring(egal + 1).Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double valeur))
                return "Syntaxe : slide V ou slide N = V";
            return UiThread.Run(() => Glisser(numero, valeur));
        }

        static string Normaliser(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s.ToLowerInvariant().Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            return sb.ToString();
        }

        // ---- what is on screen ----

        static List<object> Visibles(object racine)
        {
            var liste = new List<object>();
            Parcourir(racine, liste);
            return liste;
        }

        static void Parcourir(object o, List<object> liste)
        {
            if (o == null || (o is VisualElement ve && !ve.IsVisible))
                return;
            liste.Add(o);
            if (o is ListView)
                return; // rows are rendered through the template
            foreach (var enfant in Enfants(o))
                Parcourir(enfant, liste);
        }

        static IEnumerable<object> Enfants(object o)
        {
            var attr = (ContentPropertyAttribute)Attribute.GetCustomAttribute(o.GetType(), typeof(ContentPropertyAttribute), true);
            var prop = attr == null ? null : o.GetType().GetProperty(attr.Name, BindingFlags.Public | BindingFlags.Instance);
            var valeur = prop?.GetValue(o);
            if (valeur == null || valeur is string)
                return Enumerable.Empty<object>();
            if (valeur is IEnumerable enfants)
            {
                var liste = enfants.Cast<object>().ToList();
                if (o is Grid)
                    return liste.OrderBy(e => e is BindableObject b ? Grid.GetRow(b) : 0)
                                .ThenBy(e => e is BindableObject b ? Grid.GetColumn(b) : 0).ToList();
                return liste;
            }
            return new[] { valeur };
        }

        static bool Touchable(object o)
        {
            return o is View v && v.GestureRecognizers != null && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        static string NomImage(ImageSource source)
        {
            if (source == null)
                return null;
            if (source is FileImageSource f)
                return string.IsNullOrEmpty(f.File) ? null : Path.GetFileName(f.File);
            if (source is StreamImageSource)
                return "photo";
            return source.ToString();
        }

        static string TexteBouton(object o)
        {
            switch (o)
            {
                case Button b: return (b.Text ?? "").Trim();
                case Image i: return NomImage(i.Source) ?? "";
                case ToolbarItem t: return !string.IsNullOrEmpty(t.Text) ? t.Text.Trim() : NomImage(t.Icon) ?? "";
            }
            return "";
        }

        static List<ListView> Listes(List<object> visibles) => visibles.OfType<ListView>().ToList();

        static List<View> Champs(List<object> visibles) => visibles.Where(o => o is Entry || o is Editor).Cast<View>().ToList();

        string Rendre()
        {
            var sb = new StringBuilder();
            lock (messages)
            {
                foreach (var m in messages)
                    sb.AppendLine("> " + m);
                messages.Clear();
            }
            var page = Application.TopPage;
            if (page == null)
            {
                sb.AppendLine("(écran vide)");
                return sb.ToString();
            }
            sb.AppendLine("=== " + (string.IsNullOrWhiteSpace(page.Title) ? "" : page.Title.Trim() + " ") + "(" + page.GetType().Name + ") ===");
            var barre = page.ToolbarItems?.Select(t => "[" + TexteBouton(t) + "]").ToList();
            if (barre != null && barre.Count > 0)
                sb.AppendLine("Barre : " + string.Join(" ", barre));

            var visibles = Visibles(page);
            var champs = Champs(visibles);
            var listes = Listes(visibles);
            var interrupteurs = visibles.OfType<Switch>().ToList();
            var curseurs = visibles.OfType<Slider>().ToList();
            foreach (var o in visibles)
            {
                string ligne = Ligne(o, champs, listes, interrupteurs, curseurs);
                if (ligne != null)
                    sb.AppendLine(ligne);
            }

            var alerte = Application.PendingAlerts.FirstOrDefault();
            if (alerte != null)
            {
                sb.Append("ALERTE: " + alerte.Title + " — " + alerte.Message);
                if (alerte.Accept != null)
                    sb.Append(" [" + alerte.Accept + "]");
                if (alerte.Cancel != null)
                    sb.Append(" [" + alerte.Cancel + "]");
                sb.AppendLine();
            }
            return sb.ToString();
        }

        static string Numero<T>(List<T> liste, T o) => liste.Count > 1 ? " " + (liste.IndexOf(o) + 1) : "";

        string Ligne(object o, List<View> champs, List<ListView> listes, List<Switch> interrupteurs, List<Slider> curseurs)
        {
            switch (o)
            {
                case Label l:
                    return string.IsNullOrWhiteSpace(l.Text) ? null : "Label: " + l.Text;
                case Button b:
                    return "[" + (b.Text ?? "").Trim() + "]" + (b.IsEnabled ? "" : " (inactif)");
                case Entry e:
                    return "Entry " + (champs.IndexOf(e) + 1) + Entre(e.Placeholder) + ": "
                        + (e.IsPassword ? new string('*', (e.Text ?? "").Length) : e.Text);
                case Editor ed:
                    return "Editor " + (champs.IndexOf(ed) + 1) + Entre(ed.Placeholder) + ": " + ed.Text;
                case Image i:
                    var nom = NomImage(i.Source);
                    if (Touchable(i))
                        return "[image" + (nom == null ? "" : " " + nom) + "]";
                    return nom == null ? null : "Image: " + nom;
                case Switch s:
                    return "Switch" + Numero(interrupteurs, s) + ": " + (s.IsToggled ? "on" : "off");
                case Slider sl:
                    return "Slider" + Numero(curseurs, sl) + ": " + sl.Value.ToString("0.##", CultureInfo.InvariantCulture)
                        + " (" + sl.Minimum.ToString(CultureInfo.InvariantCulture) + ".." + sl.Maximum.ToString(CultureInfo.InvariantCulture) + ")";
                case ListView lv:
                    return Lignes(lv, listes);
                case WebView w:
                    return "WebView: " + Web(w);
            }
            // views this display does not know (e.g. Xamarin.Forms.Maps.Map) describe themselves
            var declarant = o.GetType().GetMethod("ToString", System.Type.EmptyTypes).DeclaringType;
            if (o is View && declarant != typeof(object) && declarant.Assembly != typeof(View).Assembly)
                return o.ToString();
            return null;
        }

        static string Entre(string indicatif) => string.IsNullOrEmpty(indicatif) ? "" : " (" + indicatif + ")";

        static string Web(WebView w)
        {
            var uri = w.GetType().GetProperty("Uri", BindingFlags.Public | BindingFlags.Instance)?.GetValue(w);
            if (uri != null)
                return uri.ToString();
            switch (w.Source)
            {
                case HtmlWebViewSource h:
                    var texte = Regex.Replace(h.Html ?? "", "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    texte = Regex.Replace(texte, "<[^>]*>", " ");
                    texte = Regex.Replace(WebUtility.HtmlDecode(texte), "\\s+", " ").Trim();
                    return texte.Length > 500 ? texte.Substring(0, 500) + "…" : texte;
                case UrlWebViewSource u:
                    return u.Url;
            }
            return "(vide)";
        }

        static List<object> Elements(ListView lv) => lv.ItemsSource == null ? new List<object>() : lv.ItemsSource.Cast<object>().ToList();

        string Lignes(ListView lv, List<ListView> listes)
        {
            var sb = new StringBuilder("Liste" + Numero(listes, lv) + " :");
            if (lv.IsRefreshing)
                sb.Append(" (actualisation…)");
            var elements = Elements(lv);
            if (elements.Count == 0)
                sb.Append(" (vide)");
            for (int i = 0; i < elements.Count; i++)
                sb.Append(Environment.NewLine + "  " + (i + 1) + ". " + TexteLigne(lv, elements[i])
                          + (Equals(lv.SelectedItem, elements[i]) ? "  <" : ""));
            return sb.ToString();
        }

        static string TexteLigne(ListView lv, object element)
        {
            if (lv.ItemTemplate == null)
                return element?.ToString();
            var contenu = lv.ItemTemplate.CreateContent();
            if (contenu is BindableObject b)
                b.BindingContext = element;
            var racine = contenu is ViewCell cellule ? cellule.View : contenu;
            var morceaux = new List<string>();
            foreach (var o in Visibles(racine))
            {
                if (o is Label l && !string.IsNullOrWhiteSpace(l.Text))
                    morceaux.Add(l.Text.Trim());
                else if (o is Image i && NomImage(i.Source) != null)
                    morceaux.Add("(" + NomImage(i.Source) + ")");
                else if (o is Button bt)
                    morceaux.Add("[" + bt.Text + "]");
            }
            return string.Join(" | ", morceaux);
        }

        // ---- actions (run on the UI thread; return an error message or null) ----

        static string AlerteEnAttente()
        {
            var a = Application.PendingAlerts.FirstOrDefault();
            return a == null ? null : "Une alerte attend une réponse (" + a.Title + ") : answer BOUTON";
        }

        static bool Pareil(string a, string b) => string.Equals(Normaliser(a.Trim()), Normaliser(b.Trim()));

        static bool Contient(string a, string b) => b.Length > 0 && Normaliser(a).Contains(Normaliser(b.Trim()));

        string Toucher(string cible)
        {
            var erreur = AlerteEnAttente();
            if (erreur != null)
                return erreur;
            var page = Application.TopPage;
            if (page == null)
                return "Pas de page à l'écran";
            var candidats = new List<object>();
            if (page.ToolbarItems != null)
                candidats.AddRange(page.ToolbarItems);
            candidats.AddRange(Visibles(page).Where(o => o is Button || Touchable(o)));
            var trouve = candidats.FirstOrDefault(o => Pareil(TexteBouton(o), cible))
                ?? candidats.FirstOrDefault(o => Pareil(Path.GetFileNameWithoutExtension(TexteBouton(o)), cible))
                ?? candidats.FirstOrDefault(o => Contient(TexteBouton(o), cible));
            switch (trouve)
            {
                case null:
                    return "Rien à toucher qui s'appelle « " + cible + " »";
                case ToolbarItem t:
                    t.Activate();
                    return null;
                case Button b when !Touchable(b):
                    if (!b.IsEnabled)
                        return "Le bouton « " + TexteBouton(b) + " » est inactif";
                    b.SendClicked();
                    return null;
                default:
                    var v = (View)trouve;
                    foreach (var g in v.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        g.SendTapped(v);
                    return null;
            }
        }

        string Saisir(string champ, string texte)
        {
            var erreur = AlerteEnAttente();
            if (erreur != null)
                return erreur;
            var page = Application.TopPage;
            var champs = page == null ? new List<View>() : Champs(Visibles(page));
            View trouve = null;
            if (int.TryParse(champ.TrimStart('#'), out int n) && n >= 1 && n <= champs.Count)
                trouve = champs[n - 1];
            trouve = trouve
                ?? champs.FirstOrDefault(c => Pareil(Indicatif(c) ?? "", champ))
                ?? champs.FirstOrDefault(c => ParNom(page, champ) == c)
                ?? champs.FirstOrDefault(c => Contient(Indicatif(c) ?? "", champ));
            if (trouve == null)
                return "Pas de champ « " + champ + " » (champs : " + string.Join(", ", champs.Select((c, i) => (i + 1) + " " + Indicatif(c))) + ")";
            if (trouve is Entry e)
                e.Text = texte;
            else
                ((Editor)trouve).Text = texte;
            return null;
        }

        static string Indicatif(View c) => c is Entry e ? e.Placeholder : (c as Editor)?.Placeholder;

        static object ParNom(Page page, string nom)
        {
            try
            {
                return page.FindByName<object>(nom.Trim());
            }
            catch (Exception)
            {
                return null;
            }
        }

        string Choisir(string ligne)
        {
            var erreur = AlerteEnAttente();
            if (erreur != null)
                return erreur;
            var page = Application.TopPage;
            var lv = page == null ? null : Listes(Visibles(page)).FirstOrDefault();
            if (lv == null)
                return "Pas de liste à l'écran";
            var elements = Elements(lv);
            object element;
            if (int.TryParse(ligne.Trim(), out int n))
            {
                if (n < 1 || n > elements.Count)
                    return "Pas de ligne " + n + " (la liste en a " + elements.Count + ")";
                element = elements[n - 1];
            }
            else
            {
                element = elements.FirstOrDefault(x => Contient(TexteLigne(lv, x) ?? "", ligne));
                if (element == null)
                    return "Pas de ligne contenant « " + ligne + " »";
            }
            lv.SelectedItem = element;
            return null;
        }

        string Basculer(int numero)
        {
            var erreur = AlerteEnAttente();
            if (erreur != null)
                return erreur;
            var page = Application.TopPage;
            var liste = page == null ? new List<Switch>() : Visibles(page).OfType<Switch>().ToList();
            if (numero < 1 || numero > liste.Count)
                return "Pas d'interrupteur " + numero;
            liste[numero - 1].IsToggled = !liste[numero - 1].IsToggled;
            return null;
        }

        string Glisser(int numero, double valeur)
        {
            var erreur = AlerteEnAttente();
            if (erreur != null)
                return erreur;
            var page = Application.TopPage;
            var liste = page == null ? new List<Slider>() : Visibles(page).OfType<Slider>().ToList();
            if (numero < 1 || numero > liste.Count)
                return "Pas de curseur " + numero;
            liste[numero - 1].Value = valeur;
            return null;
        }

        string Repondre(string bouton)
        {
            var alerte = Application.PendingAlerts.FirstOrDefault();
            if (alerte == null)
                return "Pas d'alerte à l'écran";
            if (string.IsNullOrWhiteSpace(bouton))
                alerte.Answer(alerte.Accept != null);
            else if (alerte.Accept != null && Pareil(alerte.Accept, bouton))
                alerte.Answer(true);
            else if (alerte.Cancel != null && Pareil(alerte.Cancel, bouton))
                alerte.Answer(false);
            else
                return "L'alerte n'a pas de bouton « " + bouton + " »";
            return null;
        }

        // the phone's back button: the top page (a NavigationPage pops) first, else the modal page closes
        string Retour()
        {
            var erreur = AlerteEnAttente();
            if (erreur != null)
                return erreur;
            var app = Application.Current;
            if (app?.MainPage == null)
                return "Pas de page à l'écran";
            var modales = app.MainPage.Navigation.ModalStack;
            var haut = modales.Count > 0 ? modales[modales.Count - 1] : app.MainPage;
            if (haut.SendBackButtonPressed())
                return null;
            if (modales.Count == 0)
                return "Déjà sur la première page";
            haut.Navigation.PopModalAsync();
            return null;
        }
    }
}

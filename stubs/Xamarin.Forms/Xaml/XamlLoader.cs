// Stand-in for Xamarin.Forms.Xaml: builds a page's object tree from its embedded .xaml at run time, by reflection
// (called by the InitializeComponent that the XamlGenerator emits).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }

    public static class XamlLoader
    {
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        internal const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";

        // per assembly: x:Class -> (resource name, xaml text)
        static readonly Dictionary<Assembly, Dictionary<string, (string Nom, string Texte)>> fichiers =
            new Dictionary<Assembly, Dictionary<string, (string, string)>>();

        public static void Load(object root, string xamlFile)
        {
            var type = root.GetType();
            var (nom, texte) = Trouver(type, xamlFile);
            var doc = XDocument.Parse(texte, LoadOptions.SetLineInfo);
            new Lecteur(root, nom).Appliquer(doc.Root, root, root as Element);
        }

        static (string, string) Trouver(Type type, string xamlFile)
        {
            var asm = type.Assembly;
            lock (fichiers)
            {
                if (!fichiers.TryGetValue(asm, out var parClasse))
                {
                    parClasse = new Dictionary<string, (string, string)>();
                    foreach (var nom in asm.GetManifestResourceNames())
                    {
                        if (!nom.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                            continue;
                        string texte;
                        using (var flux = asm.GetManifestResourceStream(nom))
                        using (var lecteur = new StreamReader(flux))
                            texte = lecteur.ReadToEnd();
                        var classe = (string)XDocument.Parse(texte).Root.Attribute(XName.Get("Class", XNs));
                        if (classe != null)
                            parClasse[classe] = (nom, texte);
                    }
                    fichiers[asm] = parClasse;
                }
                if (parClasse.TryGetValue(type.FullName, out var trouve))
                    return trouve;
            }
            throw new XamlParseException("No embedded .xaml with x:Class=\"" + type.FullName + "\" (" + xamlFile + ") in " + asm.GetName().Name);
        }

        sealed class Lecteur
        {
            /// <summary>
            /// Names in this set that the type does not have as a property are skipped, and so are
            /// values for them that fail to convert (such as FontSize="Large"). Xamarin.Forms
            /// instead raises a XamlParseException for a property the type lacks, and its
            /// converters would read such values.
            /// </summary>
            static readonly HashSet<string> StyleSeulement = new HashSet<string>
            {
                "TextColor", "BackgroundColor", "FontSize", "FontAttributes", "HeightRequest", "WidthRequest",
                "MinimumHeightRequest", "Padding", "Margin", "Spacing", "RowSpacing", "ColumnSpacing", "HasShadow",
                "PlaceholderColor", "HorizontalTextAlignment", "VerticalTextAlignment", "LineBreakMode",
                "BackgroundImage", "CachingStrategy", "HasUnevenRows", "AutoSize", "Keyboard",
                "HorizontalOptions", "VerticalOptions", "NumberOfTapsRequired",
            };

            readonly object racine;
            readonly string fichier;

            public Lecteur(object racine, string fichier)
            {
                this.racine = racine;
                this.fichier = fichier;
            }

            Exception Erreur(XObject o, string message, Exception inner = null)
            {
                var ligne = (IXmlLineInfo)o;
                string ou = ligne.HasLineInfo() ? "(" + ligne.LineNumber + "," + ligne.LinePosition + ")" : "";
                return new XamlParseException(fichier + ou + ": " + message, inner);
            }

            public void Appliquer(XElement e, object obj, Element portee)
            {
                foreach (var a in e.Attributes())
                    Attribut(e, a, obj, portee);
                foreach (var enfant in e.Elements())
                    Enfant(enfant, obj, portee);
            }

            object Construire(XElement e, Element portee)
            {
                var type = TypeDe(e, e.Name.NamespaceName, e.Name.LocalName);
                if (type == typeof(DataTemplate))
                {
                    var contenu = e.Elements().ToList();
                    if (contenu.Count != 1)
                        throw Erreur(e, "a DataTemplate holds exactly one element");
                    // a fresh tree for each row; names inside go to the row's own scope
                    return new DataTemplate(() =>
                    {
                        var t = TypeDe(contenu[0], contenu[0].Name.NamespaceName, contenu[0].Name.LocalName);
                        var ligne = Creer(contenu[0], t);
                        Appliquer(contenu[0], ligne, ligne as Element);
                        return ligne;
                    });
                }
                var obj = Creer(e, type);
                Appliquer(e, obj, portee);
                return obj;
            }

            object Creer(XElement e, Type type)
            {
                try
                {
                    return Activator.CreateInstance(type);
                }
                catch (Exception ex)
                {
                    throw Erreur(e, "cannot create " + type.FullName + ": " + ex.Message, ex);
                }
            }

            Type TypeDe(XObject o, string ns, string nom)
            {
                Type t = null;
                if (ns == FormsNs || ns == "")
                    t = typeof(Element).Assembly.GetType("Xamarin.Forms." + nom);
                else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
                {
                    string clr = ns.Substring("clr-namespace:".Length);
                    string assembly = null;
                    int pv = clr.IndexOf(';');
                    if (pv >= 0)
                    {
                        var reste = clr.Substring(pv + 1).Trim();
                        if (reste.StartsWith("assembly=", StringComparison.Ordinal))
                            assembly = reste.Substring("assembly=".Length).Trim();
                        clr = clr.Substring(0, pv);
                    }
                    string complet = clr.Trim() + "." + nom;
                    if (assembly != null)
                        t = Assembly.Load(new AssemblyName(assembly)).GetType(complet);
                    t = t ?? racine.GetType().Assembly.GetType(complet);
                    if (t == null)
                        foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                            if ((t = a.GetType(complet)) != null)
                                break;
                    if (t == null)
                        foreach (var an in racine.GetType().Assembly.GetReferencedAssemblies())
                            if ((t = Assembly.Load(an).GetType(complet)) != null)
                                break;
                }
                if (t == null)
                    throw Erreur(o, "unknown type " + nom + " in XML namespace '" + ns + "'");
                return t;
            }

            void Attribut(XElement e, XAttribute a, object obj, Element portee)
            {
                if (a.IsNamespaceDeclaration)
                    return;
                string nom = a.Name.LocalName;
                if (a.Name.NamespaceName == XNs)
                {
                    if (nom == "Class")
                        return;
                    if (nom == "Name")
                    {
                        // Inside a DataTemplate the scope is the row's own root, and only when
                        // that root is an Element. Otherwise the name is dropped.
                        portee?.RegisterName(a.Value, obj);
                        return;
                    }
                    // Only x:Class and x:Name are accepted here. Xamarin.Forms also takes other x:
                    // attributes such as x:Key, x:TypeArguments and x:FieldModifier.
                    throw Erreur(a, "unsupported attribute x:" + nom);
                }

                int point = nom.IndexOf('.');
                if (point > 0)
                {
                    Attache(a, obj, a.Name.NamespaceName, nom.Substring(0, point), nom.Substring(point + 1));
                    return;
                }

                var type = obj.GetType();
                var ev = type.GetEvent(nom, BindingFlags.Public | BindingFlags.Instance);
                if (ev != null)
                {
                    ev.AddEventHandler(obj, Gestionnaire(a, ev));
                    return;
                }

                var prop = Propriete(type, nom);
                if (prop == null)
                {
                    if (StyleSeulement.Contains(nom))
                        return;
                    throw Erreur(a, type.Name + " has no property or event " + nom);
                }

                var binding = Liaison(a);
                if (binding != null)
                {
                    ((BindableObject)obj).SetBinding(ProprieteLiable(a, type, nom), binding);
                    return;
                }
                if (!prop.CanWrite)
                    throw Erreur(a, type.Name + "." + nom + " cannot be set");
                object valeur;
                try
                {
                    valeur = Convertir(a.Value, prop.PropertyType);
                }
                catch (Exception ex)
                {
                    if (StyleSeulement.Contains(nom))
                        return; // e.g. FontSize="Large"
                    throw Erreur(a, "cannot convert \"" + a.Value + "\" to " + prop.PropertyType.Name + " for " + nom, ex);
                }
                prop.SetValue(obj, valeur);
            }

            // Grid.Row="1" -> Grid.SetRow(obj, 1)
            void Attache(XAttribute a, object obj, string ns, string nomType, string nomProp)
            {
                var type = TypeDe(a, ns, nomType);
                var binding = Liaison(a);
                if (binding != null)
                {
                    ((BindableObject)obj).SetBinding(ProprieteLiable(a, type, nomProp), binding);
                    return;
                }
                var methode = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(m => m.Name == "Set" + nomProp && m.GetParameters().Length == 2);
                if (methode == null)
                    throw Erreur(a, "unknown attached property " + nomType + "." + nomProp);
                object valeur;
                try
                {
                    valeur = Convertir(a.Value, methode.GetParameters()[1].ParameterType);
                }
                catch (Exception ex)
                {
                    throw Erreur(a, "cannot convert \"" + a.Value + "\" for " + nomType + "." + nomProp, ex);
                }
                methode.Invoke(null, new[] { obj, valeur });
            }

            Delegate Gestionnaire(XAttribute a, EventInfo ev)
            {
                bool existe = false;
                for (var t = racine.GetType(); t != null; t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != a.Value)
                            continue;
                        existe = true;
                        var d = Delegate.CreateDelegate(ev.EventHandlerType, racine, m, false);
                        if (d != null)
                            return d;
                    }
                throw Erreur(a, existe
                    ? "handler " + a.Value + " of " + racine.GetType().FullName + " does not match event " + ev.Name + " (" + ev.EventHandlerType + ")"
                    : "handler " + a.Value + " for event " + ev.Name + " not found in " + racine.GetType().FullName);
            }

            static PropertyInfo Propriete(Type type, string nom)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    var p = t.GetProperty(nom, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (p != null)
                        return p;
                }
                return null;
            }

            BindableProperty ProprieteLiable(XObject o, Type type, string nom)
            {
                var champ = type.GetField(nom + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                if (champ?.GetValue(null) is BindableProperty bp)
                    return bp;
                throw Erreur(o, type.Name + "." + nom + " is not bindable (no " + nom + "Property field)");
            }

            // {Binding Path}, {Binding Path, Mode=OneWay}, {Binding Path=X}
            Binding Liaison(XAttribute a)
            {
                string v = a.Value.Trim();
                if (!v.StartsWith("{", StringComparison.Ordinal) || v.StartsWith("{}", StringComparison.Ordinal))
                    return null;
                if (!v.EndsWith("}", StringComparison.Ordinal))
                    throw Erreur(a, "bad markup extension " + v);
                v = v.Substring(1, v.Length - 2).Trim();
                int espace = v.IndexOfAny(new[] { ' ', ',' });
                string ext = espace < 0 ? v : v.Substring(0, espace);
                // Only {Binding} is read. Xamarin.Forms also supports extensions such as
                // {StaticResource}, {DynamicResource} and {x:Static}, which throw here.
                if (ext != "Binding")
                    throw Erreur(a, "unsupported markup extension {" + ext + "}");
                string chemin = ".";
                var mode = BindingMode.Default;
                if (espace >= 0)
                    foreach (var morceau in v.Substring(espace).Split(','))
                    {
                        var p = morceau.Trim();
                        if (p.Length == 0)
                            continue;
                        int egal = p.IndexOf('=');
                        if (egal < 0)
                        {
                            chemin = p;
                            continue;
                        }
                        string cle = p.Substring(0, egal).Trim(), val = p.Substring(egal + 1).Trim();
                        if (cle == "Path")
                            chemin = val;
                        else if (cle == "Mode")
                            mode = (BindingMode)Enum.Parse(typeof(BindingMode), val);
                        else
                            throw Erreur(a, "unsupported Binding option " + cle);
                    }
                return new Binding(chemin, mode);
            }

            void Enfant(XElement enfant, object obj, Element portee)
            {
                // Every x: element is rejected, for example x:Arguments, which Xamarin.Forms
                // accepts.
                if (enfant.Name.NamespaceName == XNs)
                    throw Erreur(enfant, "unsupported element x:" + enfant.Name.LocalName);
                string nom = enfant.Name.LocalName;
                int point = nom.IndexOf('.');
                PropertyInfo prop;
                List<object> valeurs;
                if (point > 0)
                {
                    // property element: <ContentPage.ToolbarItems>, <Grid.RowDefinitions>, <WebView.Source> ...
                    string nomProp = nom.Substring(point + 1);
                    prop = Propriete(obj.GetType(), nomProp);
                    if (prop == null)
                        throw Erreur(enfant, obj.GetType().Name + " has no property " + nomProp);
                    valeurs = enfant.Elements().Select(x => Construire(x, portee)).ToList();
                }
                else
                {
                    var attr = (ContentPropertyAttribute)Attribute.GetCustomAttribute(obj.GetType(), typeof(ContentPropertyAttribute), true);
                    if (attr == null)
                        throw Erreur(enfant, obj.GetType().Name + " takes no child element (no [ContentProperty])");
                    prop = Propriete(obj.GetType(), attr.Name);
                    valeurs = new List<object> { Construire(enfant, portee) };
                }

                var actuel = prop.CanRead ? prop.GetValue(obj) : null;
                bool unSeul = valeurs.Count == 1 && prop.CanWrite && prop.PropertyType.IsInstanceOfType(valeurs[0]);
                if (actuel != null && !(actuel is string) && !unSeul && EstCollection(actuel))
                {
                    foreach (var v in valeurs)
                        Ajouter(actuel, v);
                    return;
                }
                if (valeurs.Count != 1)
                    throw Erreur(enfant, obj.GetType().Name + "." + prop.Name + " takes one value");
                if (!prop.CanWrite)
                    throw Erreur(enfant, obj.GetType().Name + "." + prop.Name + " cannot be set");
                prop.SetValue(obj, valeurs[0]);
            }

            static Type CollectionGenerique(Type t)
            {
                return t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
            }

            static bool EstCollection(object o)
            {
                return o is IList || CollectionGenerique(o.GetType()) != null;
            }

            static void Ajouter(object collection, object valeur)
            {
                var generique = CollectionGenerique(collection.GetType());
                if (generique != null)
                    generique.GetMethod("Add").Invoke(collection, new[] { valeur });
                else
                    ((IList)collection).Add(valeur);
            }
        }

        internal static object Convertir(string s, Type t)
        {
            // No [TypeConverter] on the target type or property is consulted. The string is
            // matched against a fixed list of cases instead, and Xamarin.Forms would use those
            // converters.
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t == typeof(string) || t == typeof(object))
                return s;
            if (t.IsEnum)
                return Enum.Parse(t, s.Trim(), true);
            if (t == typeof(bool))
                return bool.Parse(s.Trim());
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(s.Trim(), t, CultureInfo.InvariantCulture);
            s = s.Trim();
            if (t == typeof(Color) && s.StartsWith("#", StringComparison.Ordinal))
                return Color.FromHex(s);
            if (t == typeof(Thickness))
            {
                var n = s.Split(',').Select(x => double.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
                if (n.Length == 1) return new Thickness(n[0]);
                if (n.Length == 2) return new Thickness(n[0], n[1]);
                if (n.Length == 4) return new Thickness(n[0], n[1], n[2], n[3]);
                throw new FormatException("Thickness: " + s);
            }
            if (t == typeof(GridLength))
            {
                if (string.Equals(s, "Auto", StringComparison.OrdinalIgnoreCase))
                    return GridLength.Auto;
                if (s.EndsWith("*", StringComparison.Ordinal))
                {
                    var n = s.Substring(0, s.Length - 1);
                    return new GridLength(n.Length == 0 ? 1 : double.Parse(n, CultureInfo.InvariantCulture), GridUnitType.Star);
                }
                return new GridLength(double.Parse(s, CultureInfo.InvariantCulture), GridUnitType.Absolute);
            }
            if (t.IsAssignableFrom(typeof(UrlWebViewSource)))
                return new UrlWebViewSource { Url = s };
            if (typeof(ImageSource).IsAssignableFrom(t))
            {
                // Every string becomes a file source. The Xamarin.Forms ImageSource converter
                // makes a URI source for an absolute non-file URI such as an http address.
                var source = ImageSource.FromFile(s);
                if (t.IsInstanceOfType(source))
                    return source;
            }
            // named values: Color.White, LayoutOptions.Center, Keyboard.Email, ...
            var champ = t.GetField(s, BindingFlags.Public | BindingFlags.Static);
            if (champ != null && t.IsAssignableFrom(champ.FieldType))
                return champ.GetValue(null);
            var propriete = t.GetProperty(s, BindingFlags.Public | BindingFlags.Static);
            if (propriete != null && t.IsAssignableFrom(propriete.PropertyType))
                return propriete.GetValue(null);
            var implicite = t.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
            if (implicite != null)
                return implicite.Invoke(null, new object[] { s });
            var parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null)
                return parse.Invoke(null, new object[] { s });
            throw new FormatException("no conversion from \"" + s + "\" to " + t.FullName);
        }
    }
}

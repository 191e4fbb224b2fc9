// The phone's part: starts the UI thread, creates the app on it, then shows its pages as text and carries out the
// commands typed on standard input (help lists them) until quit or the end of the input.
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Platform;

CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("fr-FR"); // a French phone
Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create); // the phone's documents folder
var ecran = new Ecran();
UiThread.Run(() => new Alvaren.App().SendStart());
Console.WriteLine(ecran.Screen());
Console.WriteLine("(help : liste des commandes)");
while (!ecran.Fini)
{
    if (!Console.IsInputRedirected)
        Console.Write("> ");
    string ligne = Console.ReadLine();
    if (ligne == null)
        break;
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + ligne);
    Console.WriteLine(ecran.Execute(ligne));
}

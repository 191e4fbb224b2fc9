/*
 * Shows the service categories for one trip (voyage) and opens the matching list page for each.
 * The constructor loads the trip once and keeps it in voy. Each click handler then pushes its page
 * with the trip id, email, profile and the trip's updated_at value. The visit and transport pages
 * also get a false flag.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrestAccueilPage : ContentPage
    {
        int idVoyage;
        public string mail;
        public string profil;
        Voyage voy;

        
        public PrestAccueilPage(int argVoyage, string email, string argProfil)
        {
            InitializeComponent();
            idVoyage = argVoyage;
            // Reading Result waits for the database call to finish, so voy is set before any click
            // handler reads updated_at.
            voy = App.Database.GetItemAsyncVoyage(idVoyage).Result;
            Title = "Prestations";
            mail = email;
            profil = argProfil;
        }

        async void Visite_Clicked(object sender, EventArgs e)
        {
            // Each handler awaits PushAsync, so the new page sits on top of this one.
            await Navigation.PushAsync(new VisiteListPage(idVoyage, mail, profil, false, voy.updated_at));
                    
        }

        async void Transport_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TranspListPage(idVoyage, mail, profil, false, voy.updated_at));
        }

        async void Hebergement_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new HebListPage(idVoyage, mail, profil, voy.updated_at));
        }

        async void Restau_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new RestauListPage(idVoyage, mail, profil, voy.updated_at));
        }

        async void Divers_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DiversListPage(idVoyage, mail, profil, voy.updated_at));
        }
    }
}

/*
 * Swaps in a login page based on the app-wide login flag: a LoginPage is inserted beneath this
 * page and this page is popped, both when it is built with no user logged in and again on logout.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Application;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {            
            InitializeComponent();

            if (App.IsUserLoggedIn)
            {
                Navigation.PopAsync();
            }
            else
            {
                // Inserting before popping makes the pop land on the login page.
                Navigation.InsertPageBefore(new LoginPage(), this);
                Navigation.PopAsync();
            }            
        }

        async void LogoutButtonClicked(object sender, EventArgs e)
        {
            App.IsUserLoggedIn = false;
            Navigation.InsertPageBefore(new LoginPage(), this);
            await Navigation.PopAsync();
        }
    }
}

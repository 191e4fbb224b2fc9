/*
 * Checks an email and password from bound fields against the user record stored locally for that
 * email. On a match it sets App.IsUserLoggedIn and creates a LoadJsonVoyage for the email. The
 * setters raise PropertyChanged so bound views refresh, and SubmitCommand runs OnSubmit.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Runtime.InteropServices.ComTypes;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.Data;



namespace Alvaren.ViewModels
{
    public class LoginViewModel : INotifyPropertyChanged
    {
        private string email;
        private string password;
        public string Email
        {
            get => this.email;
            set
            {
                this.email = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(Email)));
            }
        }
        public string Password
        {
            get => this.password;
            set
            {
                this.password = value;
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(Password)));
            }
        }

        public ICommand SubmitCommand { get; protected set; }

        /// <summary>
        /// Starts with an empty delegate, so the setters can raise the event without a null check
        /// even when nothing is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };
        public LoginViewModel()
        {
            SubmitCommand = new Command(OnSubmit);
        }


        public async void OnSubmit()
        {
            User userCnx = await App.Database.GetUserAsync(email);

            // Both strings must equal the stored ones exactly. With no record, or with any
            // mismatch, the method ends without changing any state or reporting anything.
            if (userCnx != null && email == userCnx.email && password == userCnx.password)
            {

                App.IsUserLoggedIn = true;
                LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
            }
        }
    }
}

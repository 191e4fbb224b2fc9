/*
 * Starts a trip's review questionnaire: the constructor stores the trip id and email, then begins
 * loading that trip's questions from App.Database. If there are none, or the first one shows the
 * review was already sent, the page only shows an alert. Otherwise the first question's answer
 * type picks which question page is pushed.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Alvaren.ViewModels;
using Alvaren.Models;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BilanPage : ContentPage
    {
        Bilan BilanFirstQuestion;
        public string mail;
        public string profil;
        public int voyage;

        public BilanPage(int idVoyage, string email, string argProfil)
        {
            voyage = idVoyage;
            mail = email;
            profil = argProfil;

            // CommencerBilan is async void and not awaited, so the constructor returns before the
            // questions load.
            CommencerBilan();
        }

        async void CommencerBilan()
        {
            BilanFirstQuestion = new Bilan();
            List<Bilan> question = await App.Database.GetBilanQuestion(voyage);
            // The question count goes to the next page along with the first question's number.
            int nbQuestion = question.Count;
            if (nbQuestion == 0)
            {
                // The alert is queued on the main thread because this code runs after an await.
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Information", "Le bilan n'est pas disponible", "OK"); });
                return;
            }

            BilanFirstQuestion = question[0];
            // Only the first question's state is checked; a value of 1 stops the flow.
            if (BilanFirstQuestion.BILAN_Etat == 1)
            {
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Information", "Votre bilan a déjà été envoyé. Merci", "OK"); });
                return;
            }

            int bilanNum = BilanFirstQuestion.BILAN_Num;

            // Types 1 to 4 each open their own page, and any other type opens nothing.
            if (BilanFirstQuestion.BILAN_Reponse_Type == 1)
            {
                await Navigation.PushAsync(new BilanTBTMPage(bilanNum, nbQuestion, voyage, mail, new BilanTBTMViewModel(BilanFirstQuestion)));
                return;
            }

            if (BilanFirstQuestion.BILAN_Reponse_Type == 2)
            {
                await Navigation.PushAsync(new BilanOuiNonPage(bilanNum, nbQuestion, voyage, mail, new BilanOuiNonViewModel(BilanFirstQuestion)));
                return;
            }

            if (BilanFirstQuestion.BILAN_Reponse_Type == 3)
            {
                await Navigation.PushAsync(new BilanCommentairePage(bilanNum, nbQuestion, voyage, mail, new BilanCommentaireViewModel(BilanFirstQuestion)));
                return;
            }

            if (BilanFirstQuestion.BILAN_Reponse_Type == 4)
            {
                await Navigation.PushAsync(new BilanTextePage(bilanNum, nbQuestion, voyage, mail, new BilanTexteViewModel(BilanFirstQuestion)));
                return;
            }

        }
    }
}

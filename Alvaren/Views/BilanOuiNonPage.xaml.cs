/*
 * Shows one yes/no question of a bilan, bound to a BilanOuiNonViewModel, and moves between
 * questions by their local number. The precedent and suivant buttons fetch the neighbouring
 * question of the same voyage from App.Database and open the page that matches its
 * BILAN_Reponse_Type. Each of those pages gets nbQuestion, voyage and mail, so it can repeat the
 * same navigation. Each switch change is written to the database at once. On the last question,
 * envoyer saves the answer, checks the network and, on success, marks question 1 with BILAN_Etat =
 * 1.
 */
using Alvaren.Data;
using Alvaren.Models;
using Alvaren.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BilanOuiNonPage : ContentPage
    {
        public BilanOuiNonViewModel viewModel;
        private int bilanNum;
        private int nbQuestion;
        private int voyage;
        private string mail;
        
        /// <summary>
        /// Evaluated on every read, so the network state is checked when envoyer is pressed, not
        /// when the page is built.
        /// </summary>
        public static bool connexion => DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();

        public BilanOuiNonPage(int argBilanNum, int argNbQuestion, int argVoyage, string argMail, BilanOuiNonViewModel viewModel)
        {
            InitializeComponent();
            Title = "Bilan";
            BindingContext = this.viewModel = viewModel;

            bilanNum = argBilanNum;
            nbQuestion = argNbQuestion;
            voyage = argVoyage;
            mail = argMail;
            // Question 1 has no predecessor, so precedent is hidden there. On the last question
            // (NumLocal equal to nbQuestion, e.g. 5 of 5), suivant is hidden and envoyer is shown
            // instead.
            if (PrecedentExists() == 0) { precedent.IsVisible = false; }
            else { precedent.IsVisible = true; }
            if (SuivantExists() == 0) { suivant.IsVisible = false; envoyer.IsVisible=true; }
            else { suivant.IsVisible = true; envoyer.IsVisible = false; }
        }

        /// <summary>
        /// Builds the page over a new Bilan with fixed texts and answer "0". nbQuestion, voyage and
        /// mail keep their defaults, and button visibility is left as the XAML sets it.
        /// </summary>
        public BilanOuiNonPage()
        {
            InitializeComponent();
            Bilan item = new Bilan
            {
                BILAN_Chapitre = "chapitre",
                BILAN_Presta_Nom = "prestatire",
                BILAN_Question_Lib = "question",
                BILAN_Reponse_OuiNon = "0"
            };
            viewModel = new BilanOuiNonViewModel(item);
            BindingContext = viewModel;
        }

        /// <summary>
        /// Returns 0 or 1 as a flag rather than a bool; only NumLocal 1 gives 0.
        /// </summary>
        public int PrecedentExists()
        {
            if (viewModel.Bilan.BILAN_Question_NumLocal == 1)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Compares against the count passed to the constructor, not against the Bilan's own
        /// BILAN_nbQuestion.
        /// </summary>
        public int SuivantExists()
        {
            if (viewModel.Bilan.BILAN_Question_NumLocal == nbQuestion)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        async void PrecButton(object sender, EventArgs e)
        {
            Bilan bilan = viewModel.Bilan;
            // A BILAN_nbQuestion of 0 sends the user back to a BilanPage for the same voyage and
            // mail with "prof". On this path the page is removed before the push.
            if (bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));
            }
            else
            {
                int numPrec = (bilan.BILAN_Question_NumLocal) - 1;
                int bilanNum = bilan.BILAN_Num;
                int bilanVoy = bilan.BILAN_Voy;
                // Looks up the question one lower within the same BILAN_Voy, e.g. NumLocal 3 gives
                // 2.
                Bilan BilanPrecQuestion = await App.Database.GetBilanQuestionNumLocal(bilanVoy, numPrec);
                // Types 1 to 4 open the TBTM, yes/no, comment and text pages; any other type
                // leaves the user on this page. The new page is pushed before this one is removed,
                // so only one question page remains on the stack afterwards.
                if (BilanPrecQuestion.BILAN_Reponse_Type == 1)
                {
                    await Navigation.PushAsync(new BilanTBTMPage(bilanNum, nbQuestion, voyage, mail, new BilanTBTMViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                }
                if (BilanPrecQuestion.BILAN_Reponse_Type == 2)
                {
                    await Navigation.PushAsync(new BilanOuiNonPage(bilanNum, nbQuestion, voyage, mail, new BilanOuiNonViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                }
                if (BilanPrecQuestion.BILAN_Reponse_Type == 3)
                {
                    await Navigation.PushAsync(new BilanCommentairePage(bilanNum, nbQuestion, voyage, mail, new BilanCommentaireViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                }
                if (BilanPrecQuestion.BILAN_Reponse_Type == 4)
                {
                    await Navigation.PushAsync(new BilanTextePage(bilanNum, nbQuestion, voyage, mail, new BilanTexteViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                }
            }
        }

        async void SuivButton(object sender, EventArgs e)
        {
            Bilan bilan = viewModel.Bilan;
            if (bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));
            }
            else
            {
                // Same lookup as PrecButton but one higher, e.g. NumLocal 3 gives 4.
                int numSuiv = (bilan.BILAN_Question_NumLocal) + 1;
                int bilanNum = bilan.BILAN_Num;
                int bilanVoy = bilan.BILAN_Voy;
                Bilan BilanSuivQuestion = await App.Database.GetBilanQuestionNumLocal(bilanVoy, numSuiv);
                if (BilanSuivQuestion.BILAN_Reponse_Type == 1)
                {
                    await Navigation.PushAsync(new BilanTBTMPage(bilanNum, nbQuestion, voyage, mail, new BilanTBTMViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                }
                if (BilanSuivQuestion.BILAN_Reponse_Type == 2)
                {
                    await Navigation.PushAsync(new BilanOuiNonPage(bilanNum, nbQuestion, voyage, mail, new BilanOuiNonViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                }
                if (BilanSuivQuestion.BILAN_Reponse_Type == 3)
                {
                    await Navigation.PushAsync(new BilanCommentairePage(bilanNum, nbQuestion, voyage, mail, new BilanCommentaireViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                }
                if (BilanSuivQuestion.BILAN_Reponse_Type == 4)
                {
                    await Navigation.PushAsync(new BilanTextePage(bilanNum, nbQuestion, voyage, mail, new BilanTexteViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                }
            }
        }

        async void EnvoyerButton(object sender, EventArgs e)
        {
            Bilan bilan = viewModel.Bilan;
            // The current answer is saved first, so it is kept even when there is no connection or
            // the send fails.
            await App.Database.UpdateBilanAsync(bilan);
            if (connexion)
            {
                // The outcome is read from the static EnvoiJsonBilan.envoy flag after
                // construction, not from the instance.
                EnvoiJsonBilan envoiBilan = new EnvoiJsonBilan(voyage);
                if (EnvoiJsonBilan.envoy == true)
                {
                    // Question 1 of the voyage carries the bilan's state, set to 1 here. The page
                    // closes only on this path.
                    Bilan Bilan0 = await App.Database.GetBilanQuestionNumLocal(voyage, 1);
                    Bilan0.BILAN_Etat = 1;
                    await App.Database.UpdateBilanAsync(Bilan0);
                    // The alert is queued on the main thread and not awaited, so the handler goes
                    // on to remove the page without waiting for it.
                    Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Raltarex", "Votre bilan a été envoyé. Votre aide et vos suggestions seront toujours les bienvenues", "OK"); });
                    Navigation.RemovePage(this);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Raltarex", "Erreur lors de l'envoi du bilan. Merci de réessayer ultérieurement", "OK"); });
                }
            }
            else
            {
                Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Raltarex", "Une connexion internet est requise pour l'envoi du bilan. Merci", "OK"); });
            }
        }

        async void SwitchToggled(object sender, ToggledEventArgs e)
        {
            // Stores the answer as the string "1" or "0" and saves the whole Bilan on every
            // toggle. The answer is therefore kept even if the user leaves without pressing any
            // button.
            if (e.Value == true) { viewModel.Bilan.BILAN_Reponse_OuiNon = "1"; await App.Database.UpdateBilanAsync(viewModel.Bilan); }
            else { viewModel.Bilan.BILAN_Reponse_OuiNon = "0"; await App.Database.UpdateBilanAsync(viewModel.Bilan); }
        }
    }

}

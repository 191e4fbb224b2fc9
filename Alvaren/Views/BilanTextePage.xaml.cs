/*
 * Shows one free-text question of a bilan (a questionnaire of numbered questions for a voyage) and
 * moves between questions. The constructor shows or hides the previous, next and send buttons by
 * comparing the question's local number with the question count. The previous and next handlers
 * save the typed answer, load the neighbouring question of the same voyage by local number, and
 * push the page for that question's response type. They then remove this page, so only one
 * question page stays on the stack. The send handler saves the answer, checks the network and
 * sends the whole bilan, then marks question 1 of the voyage as sent.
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
    public partial class BilanTextePage : ContentPage
    {

        /// <summary>
        /// Holds the Bilan record shown on the page. Its BILAN_Question_NumLocal drives button
        /// visibility, and this same object is the one written to the database before each
        /// navigation.
        /// </summary>
        public BilanTexteViewModel viewModel;

        private int bilanNum;
        /// <summary>
        /// Total number of questions, passed on to every next page so that the last question can
        /// still be detected there.
        /// </summary>
        private int nbQuestion;
        private int voyage;
        private string mail;


        public BilanTextePage(int argBilanNum, int argNbQuestion, int argVoyage, string argMail, BilanTexteViewModel viewModel)
        {
            InitializeComponent();

            Title = "Bilan";
            BindingContext = this.viewModel = viewModel;

            bilanNum = argBilanNum;
            nbQuestion = argNbQuestion;
            voyage = argVoyage;
            mail = argMail;
            // Must run after viewModel is assigned, since PrecedentExists reads viewModel.Bilan.
            // Question 1 has no previous question, so its button is hidden.
            if (PrecedentExists() == 0)
            {
                precedent.IsVisible = false;
            }
            else
            {
                precedent.IsVisible = true;

            }

            // Example: with nbQuestion 5 and a current local number of 5, SuivantExists returns 0,
            // so the next button is hidden and the send button shown instead.
            if (SuivantExists() == 0)
            {
                suivant.IsVisible = false;
                envoyer.IsVisible = true;
            }
            else
            {
                suivant.IsVisible = true;
                envoyer.IsVisible = false;
            }
        }

        /// <summary>
        /// Fills the page with a placeholder Bilan. nbQuestion and voyage stay 0 and mail stays
        /// null, and no button visibility is set here.
        /// </summary>
        public BilanTextePage()
        {
            InitializeComponent();
            Bilan newBilan = new Bilan
            {
                BILAN_Chapitre = "Titre chapitre",
                BILAN_Presta_Nom = "nom Prestatire",
                BILAN_Question_Lib = "question",
                BILAN_Reponse_Texte = "reponse"
            };

            viewModel = new BilanTexteViewModel(newBilan);
            BindingContext = viewModel;
        }

        /// <summary>
        /// Returns 0 when the current question is local number 1, otherwise 1.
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
        /// Returns 0 only when the local number equals nbQuestion. If the two never match, for
        /// example when nbQuestion is 0, it returns 1 and the send button stays hidden.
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




        /// <summary>
        /// When BILAN_nbQuestion is 0, the page returns to BilanPage with "prof" without saving the
        /// typed text.
        /// </summary>
        async void PrecButton(object sender, EventArgs e)
        {

            //REMPLISSAGE DES PARAMETRES DE LA PAGE
            Bilan bilan = viewModel.Bilan;

            //CAS OU PAGE DEBUT
            if (bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));


            }
            else //CAS ou ce n'est pas la page de début
            {

                //MAJ Table BILAN pour la question actuelle
                bilan.BILAN_Reponse_Texte = texte.Text;
                // The answer is saved before leaving, because this page is removed from the stack
                // afterwards.
                await App.Database.UpdateBilanAsync(bilan);

                //On récupère la question précédente pour renvoyer sur sa page
                int numPrec = (bilan.BILAN_Question_NumLocal - 1);
                // This local bilanNum hides the field of the same name. The current record's
                // BILAN_Num is what gets passed forward.
                int bilanNum = bilan.BILAN_Num;
                int bilanVoy = bilan.BILAN_Voy;
                // .Result blocks the calling thread until the lookup completes.
                Bilan BilanPrecQuestion = App.Database.GetBilanQuestionNumLocal(bilanVoy, numPrec).Result;

                // Response type 1 opens BilanTBTMPage, 2 opens BilanOuiNonPage, 3 opens
                // BilanCommentairePage and 4 opens BilanTextePage. Any other value leaves this
                // page in place. Pushing before removing keeps a page on the stack at every
                // moment.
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

        /// <summary>
        /// Mirrors PrecButton, but loads the question whose local number is one higher.
        /// </summary>
        async void SuivButton(object sender, EventArgs e)
        {



            //REMPLISSAGE DES PARAMETRES DE LA PAGE
            Bilan bilan = viewModel.Bilan;

            //CAS OU PAGE DEBUT
            if (bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));


            }
            else //CAS ou ce n'est pas la page de début
            {

                //MAJ Table BILAN pour la question actuelle
                bilan.BILAN_Reponse_Texte = texte.Text;
                await App.Database.UpdateBilanAsync(bilan);

                //On récupère la question suivante pour renvoyer sur sa page
                int numSuiv = (bilan.BILAN_Question_NumLocal + 1);
                int bilanNum = bilan.BILAN_Num;
                int bilanVoy = bilan.BILAN_Voy;
                // Example: on local question 3, this loads question 4. The next button is hidden
                // on the last question, so this handler is only reachable below nbQuestion.
                Bilan BilanSuivQuestion = App.Database.GetBilanQuestionNumLocal(bilanVoy, numSuiv).Result;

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
            //MAJ Table BILAN pour la question actuelle
            Bilan bilan = viewModel.Bilan;
            bilan.BILAN_Reponse_Texte = texte.Text;
            // The answer is saved locally before any network check, so it is kept even when
            // sending fails.
            await App.Database.UpdateBilanAsync(bilan);

            bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
            if (connexion)
            {
                // The send outcome is read from the static EnvoiJsonBilan.envoy flag right after
                // construction.
                EnvoiJsonBilan envoiBilan = new EnvoiJsonBilan(voyage);
                if (EnvoiJsonBilan.envoy)
                {

                    // The sent state is stored on question 1 of the voyage, not on the current
                    // record.
                    Bilan Bilan0 = App.Database.GetBilanQuestionNumLocal(voyage, 1).Result;
                    Bilan0.BILAN_Etat = 1;
                    await App.Database.UpdateBilanAsync(Bilan0);

                    // The alert is queued on the main thread and not awaited, so the page removal
                    // below runs without waiting for the user to press OK.
                    Device.BeginInvokeOnMainThread(async () =>
                    {

                        await DisplayAlert("Raltarex", "Votre bilan a été envoyé. Votre aide et vos suggestions seront toujours les bienvenues", "OK");

                    });

                    Navigation.RemovePage(this);
                }
                else
                {

                    // On failure the page stays open, so the user can press send again.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Raltarex", "Erreur lors de l'envoi du bilan. Merci de réessayer ultérieurement", "OK");

                    });

                }
            }
            else
            {

                // Without a network connection nothing is sent, and the answer saved above stays
                // in the local database.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    await DisplayAlert("Raltarex", "Une connexion internet est requise pour l'envoi du bilan. Merci", "OK");

                });

            }






        }

    }

    
}

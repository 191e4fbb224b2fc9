using Alvaren.Data;
using Alvaren.Models;
using Alvaren.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BilanCommentairePage : ContentPage
    {
        public BilanCommentaireViewModel viewModel;
        int bilanNum;
        int nbQuestion;
        int voyage;
        string mail;
        /// <summary>
        /// Re-evaluated on every read through the platform's INetworkAvailable implementation, so
        /// it reflects the state at the moment of sending.
        /// </summary>
        public static bool connexion => DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
        //Initializes a new instance of the BilanCommentairePage class
        public BilanCommentairePage(int argBilanNum, int argNbQuestion, int argVoyage, string argMail, BilanCommentaireViewModel viewModel)
        {
            InitializeComponent();
            
            this.Title = "Bilan";
            BindingContext = this.viewModel = viewModel;
            this.bilanNum = argBilanNum;
            this.nbQuestion = argNbQuestion;
            this.voyage = argVoyage;
            this.mail = argMail;
           
            // Question numbers start at 1, so question 1 has no "précédent" button.
            if (PrecedentExists() == 0)
            {
                precedent.IsVisible = false;
            }
            else
            {
                precedent.IsVisible = true;
            };

            // On the last question "suivant" is replaced by "envoyer". For example, with
            // nbQuestion 5, question 5 shows only Envoyer.
            if (SuivantExists() == 0)
            {
                suivant.IsVisible = false;
                envoyer.IsVisible = true;
            }
            else
            {
                suivant.IsVisible = true;
                envoyer.IsVisible = false;
            };
        }

        /// <summary>
        /// Placeholder data only. nbQuestion stays 0 and the button visibility is never set.
        /// </summary>
        public BilanCommentairePage()
        {
            InitializeComponent();
            Models.Bilan bilan = new Models.Bilan
            {
                BILAN_Chapitre = "chapitre",
                BILAN_Presta_Nom = "prestataire",
                BILAN_Question_Lib = "question",
                BILAN_Reponse_Texte = "reponse"
            };
            viewModel = new BilanCommentaireViewModel(bilan);
            BindingContext = viewModel;

        }



        /// <summary>
        /// Public function returns 1 if 
        /// a previous "question" page exists, 0 otherwise
        /// </summary>
        public int PrecedentExists()
        {
            // Check number of question
            if (viewModel.Bilan.BILAN_Question_NumLocal == 1)
            {
                return 0;
            }
            else
            {
                return 1;
            };
        }


        /// <summary>
        /// Public function returns 1 if 
        /// a next "question" page exists, 0 otherwise
        /// </summary>
        public int SuivantExists()
        {
            // Check number of question
            if (viewModel.Bilan.BILAN_Question_NumLocal == nbQuestion)
            {
                return 0;
            }
            else
            {
                return 1;
            };

        }


        /// <summary>
        /// Go back to the previous question
        /// </summary>
        private async void PrecButton(object sender, EventArgs e)
        {
            //Récupération de l'objet Bilan (question actuelle que nous souhaitons précédenter)
            Alvaren.Models.Bilan bilan = viewModel.Bilan;

            // if the number of question is 0, then we are directed to the summary page
            if (bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));
            }
            else
            {
                // Update the bilan with the user answers
                bilan.BILAN_Reponse_Texte = comment.Text;
                await App.Database.UpdateBilanAsync(bilan);

                // Get the previous Item in bilan list
                int numPrec = bilan.BILAN_Question_NumLocal - 1;
                // bilanNum is taken from the record and hides the field of the same name.
                // nbQuestion and voyage are passed on unchanged.
                int bilanNum = bilan.BILAN_Num;
                int bilanVoy = bilan.BILAN_Voy;

                // numPrec is at least 1 here because "précédent" is hidden on question 1.
                Alvaren.Models.Bilan BilanPrecQuestion = App.Database.GetBilanQuestionNumLocal(bilanVoy, numPrec).Result;

                //Redirect to Bilan - type TBTM
                if (BilanPrecQuestion.BILAN_Reponse_Type == 1)
                {
                    // The next page is pushed before this one is removed, so the stack keeps a
                    // single question page under its parent.
                    await Navigation.PushAsync(new BilanTBTMPage(bilanNum, nbQuestion, voyage, mail, new BilanTBTMViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                };

                //Redirect to Bilan - type OUI / NON
                if (BilanPrecQuestion.BILAN_Reponse_Type == 2)
                {
                    await Navigation.PushAsync(new BilanOuiNonPage(bilanNum, nbQuestion, voyage, mail, new BilanOuiNonViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                };

                //Redirect to Bilan - type Commentaire
                if (BilanPrecQuestion.BILAN_Reponse_Type == 3)
                {
                    // Going back can recreate this same page type with the previous question's
                    // view model.
                    await Navigation.PushAsync(new BilanCommentairePage(bilanNum, nbQuestion, voyage, mail, new BilanCommentaireViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                };

                //Redirect to Bilan - type texte
                if (BilanPrecQuestion.BILAN_Reponse_Type == 4)
                {
                    await Navigation.PushAsync(new BilanTextePage(bilanNum, nbQuestion, voyage, mail, new BilanTexteViewModel(BilanPrecQuestion)));
                    Navigation.RemovePage(this);
                };
            };
        }


        /// <summary>
        /// Go forward to the next question
        /// </summary>
        private async void SuivButton(object sender, EventArgs e)
        {
            //Récupération de l'objet Bilan (question actuelle que nous souhaitons suivrenter)
            Alvaren.Models.Bilan bilan = viewModel.Bilan;

            // if the number of question is 0, then we are directed to the summary page
            if (bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));
            }
            else
            {
                // Update the bilan with the user answers
                bilan.BILAN_Reponse_Texte = comment.Text;
                await App.Database.UpdateBilanAsync(bilan);

                // Get the next Item in bilan list
                int numSuiv = bilan.BILAN_Question_NumLocal + 1;
                int bilanNum = bilan.BILAN_Num;
                int bilanVoy = bilan.BILAN_Voy;
                Alvaren.Models.Bilan BilanSuivQuestion = App.Database.GetBilanQuestionNumLocal(bilanVoy, numSuiv).Result;

                //Redirect to Bilan - type TBTM
                if (BilanSuivQuestion.BILAN_Reponse_Type == 1)
                {
                    await Navigation.PushAsync(new BilanTBTMPage(bilanNum, nbQuestion, voyage, mail, new BilanTBTMViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                };

                //Redirect to Bilan - type OUI / NON
                if (BilanSuivQuestion.BILAN_Reponse_Type == 2)
                {
                    await Navigation.PushAsync(new BilanOuiNonPage(bilanNum, nbQuestion, voyage, mail, new BilanOuiNonViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                };

                //Redirect to Bilan - type Commentaire
                if (BilanSuivQuestion.BILAN_Reponse_Type == 3)
                {
                    await Navigation.PushAsync(new BilanCommentairePage(bilanNum, nbQuestion, voyage, mail, new BilanCommentaireViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                };

                //Redirect to Bilan - type texte
                if (BilanSuivQuestion.BILAN_Reponse_Type == 4)
                {
                    await Navigation.PushAsync(new BilanTextePage(bilanNum, nbQuestion, voyage, mail, new BilanTexteViewModel(BilanSuivQuestion)));
                    Navigation.RemovePage(this);
                };
            };
        }

        /// <summary>
        /// Send the bilan and close the page
        /// </summary>
        private async void EnvoyerButton(object sender, EventArgs e)
        {
            // Update the bilan with the user answers
            Alvaren.Models.Bilan bilan = viewModel.Bilan;

            // The answer is stored locally before the network check, so it is kept even if sending
            // fails.
            bilan.BILAN_Reponse_Texte = comment.Text;
            await App.Database.UpdateBilanAsync(bilan);

            //envoi du bilan
            if (connexion == true)
            {
                // EnvoiJsonBilan reports its result through the static envoy flag, which is read
                // right after the constructor.
                var envoiBilan = new EnvoiJsonBilan(voyage);

                if (EnvoiJsonBilan.envoy == true)
                {

                    // The sent state is written on question 1, the record that AccueilPage checks
                    // before opening the bilan.
                    Alvaren.Models.Bilan Bilan0 = App.Database.GetBilanQuestionNumLocal(voyage, 1).Result;
                    Bilan0.BILAN_Etat = 1;
                    await App.Database.UpdateBilanAsync(Bilan0);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Raltarex", "Votre bilan a été envoyé. Votre aide et vos suggestions seront toujours les bienvenues", "OK");
                    });

                    // The page is removed only after a successful send. On failure the user stays
                    // here and can try again.
                    Navigation.RemovePage(this);

                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Raltarex", "Erreur lors de l'envoi du bilan. Merci de réessayer ultérieurement", "OK");
                    });
                }

            }
            else

            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Raltarex", "Une connexion internet est requise pour l'envoi du bilan. Merci", "OK");
                });
            }
        }
    }

}

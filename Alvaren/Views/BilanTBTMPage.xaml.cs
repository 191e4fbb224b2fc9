/*
 * Shows one rating question of a bilan (a five-level scale from "1" to "5") and moves between the
 * bilan's questions. Each question is a Bilan record identified by its voyage and local number.
 * The constructor highlights the stored answer and sets which navigation buttons show. A rating
 * tap saves the answer and advances automatically. Previous and next look up the neighbouring
 * record and open the page that matches its BILAN_Reponse_Type, then remove this page. On the last
 * question, the send button saves, checks the network, sends the bilan and flags the first
 * question's record as sent.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.ViewModels;
using Alvaren.Views;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BilanTBTMPage : ContentPage
    {
        /// <summary>
        /// Holds the Bilan record being answered. Every handler reads and writes the answer through
        /// viewModel.Bilan, so the database update always receives this same object.
        /// </summary>
        public BilanTBTMViewModel viewModel;
        /// <summary>
        /// These are passed on unchanged to whichever page is opened next. nbQuestion is the total
        /// that the last-question checks compare against.
        /// </summary>
        int bilanNum, nbQuestion, voyage;
        string mail;

        /// <summary>
        /// The fields are assigned before PrecedentExists and SuivantExists run because
        /// SuivantExists compares against nbQuestion. The highlight step only needs the view model.
        /// </summary>
        public BilanTBTMPage(int argBilanNum, int argNbQuestion, int argVoyage, string argMail, BilanTBTMViewModel viewModel)
        {
            InitializeComponent();
            Title = "Bilan";
            BindingContext = this.viewModel = viewModel;

            // Only one button can match the stored answer. A value outside "1" to "5", such as the
            // "0" the parameterless constructor uses, highlights none of them.
            if (viewModel.Bilan.BILAN_Reponse_TBTM == "5")
            {
                tresbien.BackgroundColor = Color.FromRgb(223, 175, 44);
            }
            if (viewModel.Bilan.BILAN_Reponse_TBTM == "4")
            {
                bien.BackgroundColor = Color.FromRgb(223, 175, 44);
            }
            if (viewModel.Bilan.BILAN_Reponse_TBTM == "3")
            {
                moyen.BackgroundColor = Color.FromRgb(223, 175, 44);
            }
            if (viewModel.Bilan.BILAN_Reponse_TBTM == "2")
            {
                mauvais.BackgroundColor = Color.FromRgb(223, 175, 44);
            }
            if (viewModel.Bilan.BILAN_Reponse_TBTM == "1")
            {
                tresmauvais.BackgroundColor = Color.FromRgb(223, 175, 44);
            }

            bilanNum = argBilanNum;
            nbQuestion = argNbQuestion;
            voyage = argVoyage;
            mail = argMail;



            // For example, with NumLocal 1 there is no earlier question, so precedent is hidden.
            if (PrecedentExists() == 0)
                precedent.IsVisible = false;
            else
                precedent.IsVisible = true;

            // On the last question (NumLocal equal to nbQuestion, e.g. 5 of 5), the next button
            // gives way to the send button. Otherwise, the send button stays hidden.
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
        /// Builds a placeholder record with answer "0". Only the view model and binding are set:
        /// nbQuestion stays 0 and the button visibility is left as the XAML declares it.
        /// </summary>
        public BilanTBTMPage()
        {
            InitializeComponent();


            var item = new Bilan()
            {
                BILAN_Chapitre = "Titre de la prestation",
                BILAN_Presta_Nom = "Heure de la prestation",
                BILAN_Question_Lib = "Texte IFD",
                BILAN_Reponse_TBTM = "0"
            };

            viewModel = new BilanTBTMViewModel(item);
            BindingContext = viewModel;

        }

        /// <summary>
        /// Returns 0 when the current record is local question 1 and 1 otherwise. The result is
        /// used as a flag, not a count.
        /// </summary>
        public int PrecedentExists()
        {



            if (viewModel.Bilan.BILAN_Question_NumLocal == 1)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Returns 0 when the current question number equals nbQuestion, which marks the last
        /// question.
        /// </summary>
        public int SuivantExists()
        {


            if (viewModel.Bilan.BILAN_Question_NumLocal == nbQuestion)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// Opens the question numbered one below the current one, choosing the page type from the
        /// fetched record.
        /// </summary>
        async void PrecButton(object sender, System.EventArgs e)
        {
            Bilan Bilan = viewModel.Bilan;


            // A record with BILAN_nbQuestion of 0 sends the user back to the bilan overview with
            // role "prof". In this branch the page is removed before the push, not after.
            if (Bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));
            }
            else
            {
                int numPrec = Bilan.BILAN_Question_NumLocal - 1;

                int bilanNum = Bilan.BILAN_Num;
                int bilanVoy = Bilan.BILAN_Voy;

                // The query blocks on .Result and uses the record's own voyage rather than the
                // voyage field.
                Bilan BilanPrecQuestion = App.Database.GetBilanQuestionNumLocal(bilanVoy, numPrec).Result;


                // Each value from 1 to 4 maps to one page type; any other value leaves the user on
                // this page. The new page is pushed first and this one removed afterwards, so
                // going back skips it.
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
        /// Same lookup and dispatch as SuivButton but without a null check. It is called, not
        /// awaited, by the rating handlers after they save.
        /// </summary>
        async void Suivant()
        {
            Bilan Bilan = viewModel.Bilan;


            if (Bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));
            }
            else
            {
                int numSuiv = Bilan.BILAN_Question_NumLocal + 1;

                int bilanNum = Bilan.BILAN_Num;
                int bilanVoy = Bilan.BILAN_Voy;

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


        /// <summary>
        /// The current answer is saved locally first, so it is kept even when sending fails or no
        /// network is available.
        /// </summary>
        async void EnvoyerButton(object sender, EventArgs e)
        {
            Bilan bilan = viewModel.Bilan;
                
            await App.Database.UpdateBilanAsync(bilan);

            // Gets the platform's INetworkAvailable implementation. Without a connection, only an
            // alert is shown and the page stays.
            bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();

            if (connexion)
            {
                // The instance itself is unused. Success is read afterwards from the static flag
                // envoy.
                Data.EnvoiJsonBilan envoiBilan = new Data.EnvoiJsonBilan(voyage);

                if (Data.EnvoiJsonBilan.envoy == true)
                {

                    // Local question 1 carries the sent state for the whole voyage: BILAN_Etat is
                    // set to 1 there and saved.
                    Bilan Bilan0 = App.Database.GetBilanQuestionNumLocal(voyage, 1).Result;
                    Bilan0.BILAN_Etat = 1;

                    await App.Database.UpdateBilanAsync(Bilan0);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Raltarex", "Votre bilan a été envoyé. Votre aide et vos suggestions seront toujours les bienvenues", "OK");
                    });
                    // The page is removed only on success. On a send error it remains, so the user
                    // can try again.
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

        /// <summary>
        /// Each rating handler stores its level as a string ("5" here down to "1" in Tresmauvais)
        /// and saves it before deciding whether to advance.
        /// </summary>
        async void Tresbien(object sender, EventArgs e)
        {
            viewModel.Bilan.BILAN_Reponse_TBTM = "5";
            await App.Database.UpdateBilanAsync(viewModel.Bilan);

            // On the last question there is no next record, so the page stays and the user taps
            // the send button. For example, with 5 of 5 no navigation happens.
            if (viewModel.Bilan.BILAN_Question_NumLocal != nbQuestion)
                Suivant();
        }

        async void Bien(object sender, EventArgs e)
        {
            viewModel.Bilan.BILAN_Reponse_TBTM = "4";
            await App.Database.UpdateBilanAsync(viewModel.Bilan);

            if (viewModel.Bilan.BILAN_Question_NumLocal != nbQuestion)
                Suivant();
        }

        async void Moyen(object sender, EventArgs e)
        {
            viewModel.Bilan.BILAN_Reponse_TBTM = "3";
            await App.Database.UpdateBilanAsync(viewModel.Bilan);

            if (viewModel.Bilan.BILAN_Question_NumLocal != nbQuestion)
                Suivant();
        }

        async void Mauvais(object sender, EventArgs e)
        {
            viewModel.Bilan.BILAN_Reponse_TBTM = "2";
            await App.Database.UpdateBilanAsync(viewModel.Bilan);

            if (viewModel.Bilan.BILAN_Question_NumLocal != nbQuestion)
                Suivant();
        }

        async void Tresmauvais(object sender, EventArgs e)
        {

            viewModel.Bilan.BILAN_Reponse_TBTM = "1";
            await App.Database.UpdateBilanAsync(viewModel.Bilan);

            if (viewModel.Bilan.BILAN_Question_NumLocal != nbQuestion)
                Suivant();
        }

        /// <summary>
        /// Handler for the next button. Unlike Suivant, it awaits the query and handles a missing
        /// record.
        /// </summary>
        async void SuivButton(object sender, EventArgs e)
        {
            Bilan Bilan = viewModel.Bilan;


            if (Bilan.BILAN_nbQuestion == 0)
            {
                Navigation.RemovePage(this);
                await Navigation.PushAsync(new BilanPage(voyage, mail, "prof"));
            }

            else
            {
                int numSuiv = Bilan.BILAN_Question_NumLocal + 1;

                int bilanNum = Bilan.BILAN_Num;
                int bilanVoy = Bilan.BILAN_Voy;

                Bilan BilanSuivQuestion = await App.Database.GetBilanQuestionNumLocal(bilanVoy, numSuiv);

                // A missing next record, e.g. when numSuiv exceeds the stored questions, shows an
                // error and keeps this page.
                if (BilanSuivQuestion == null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Erreur", "erreur lors du chargement du bilan. merci de réessayer plus tard", "OK");
                    });
                }

                else
                {

                    // The same type-to-page mapping as in PrecButton. The local bilanNum from the
                    // record is passed on, not the field.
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
        }
    }
}

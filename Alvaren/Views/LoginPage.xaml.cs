/*
 * Implements the login screen: it reads an identifier and a password, picks one of three login
 * routines from the shape of the identifier, and on success opens VoyagePage with that identifier
 * and a role string, then removes itself from the navigation stack. Each routine has a
 * first-connection branch, taken while App.firstCnx is 1, that needs network access and downloads
 * the user and their trips through the LoadJson* classes. Otherwise it checks the local SQLite
 * user record first and uses the network only when no record exists. The loaders report their
 * outcome through the shared App.etat, which is read right after each loader is built, and
 * PopUpPage is shown modally around each trip download. OnSubmit fills the email and password
 * fields before any routine runs.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;
using Alvaren.Views;
using Alvaren.Models;
using Alvaren.Data;
using SQLite;

namespace Alvaren.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Identifier typed by the user, copied from the Email entry by OnSubmit.
        /// ConnexionParentChauffeur rewrites it in place before use, so later code in that routine
        /// sees the normalized value.
        /// </summary>
        string email;
        /// <summary>
        /// Typed password. Which stored field it is compared with depends on the routine: password
        /// for the "@" accounts, USER_PwdP or USER_PwdT for parent or chauffeur, and the Constants
        /// values for the two reserved accounts.
        /// </summary>
        string password;
        static public int chargement;
        /// <summary>
        /// Role of the current login ("prof", "parent", "chauffeur" or "admin"), passed to
        /// VoyagePage. Because it is static, the value is shared by every LoginPage instance and
        /// stays set after this page leaves the stack.
        /// </summary>
        static public string profil;

        
        /// <summary>
        /// Initialized with an empty delegate, so invoking the event never meets a null handler
        /// list.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };


        /// <summary>
        /// Builds the page from its XAML. InitializeComponent must run first because Email and
        /// Password are the XAML-generated controls used just below.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();

            // Pressing return in the identifier entry moves the cursor to the password entry
            // instead of submitting.
            Email.Completed += (sender, e) => {
                Password.Focus();
            };
        }
        /// <summary>
        /// Offers once per user to remember the password. It reads the local user by identifier,
        /// and if USER_Cnx is 0 it asks on the UI thread. Answering "Oui" sets USER_Cnx to 1 and
        /// saves the record, so the prompt is not shown again for that user. Callers do not await
        /// this async void method, so their navigation to VoyagePage goes ahead while the prompt is
        /// pending.
        /// </summary>
        public async void EnregistrerMotDePasse(string email)
        {
            User user = await App.Database.GetUserAsync(email);
            if (user.USER_Cnx == 0)
            {
                // The dialog is queued on the UI thread and not awaited, so the method returns
                // before the user answers.
                Device.BeginInvokeOnMainThread(async () =>
                {

                    const string title = "Mot de Passe";
                    const string message = "Enregistrer mot de passe?";
                    var result = await DisplayAlert(title, message, "Oui", "Non");
                    if (result == true)
                    {
                        // Fetches a fresh copy of the record inside the callback, blocking on
                        // Result until the query completes, and then updates only the flag.
                        User utilisateur = App.Database.GetUserAsync(email).Result;
                        utilisateur.USER_Cnx = 1;
                        await App.Database.UpdateUserAsync(utilisateur);
                    }
                });
            }
        }

        /// <summary>
        /// Re-downloads the user and the trips for an "@" account whose local record has no trips.
        /// It shows an alert for either of the two server error states. On success it shows nothing
        /// and does not navigate, because the caller does that itself without awaiting this method.
        /// </summary>
        public async void ListeVoyVide(string email)
        {
            LoadJsonUser loaduser = new LoadJsonUser(email);
            // If the user download did not leave App.etat at erreur.sans, the method ends without
            // any message or trip download.
            if (App.etat == erreur.sans)
            {
                // The loading popup is pushed with animation, the trip loader is constructed while
                // it is visible, and the popup is popped once construction returns.
                await Navigation.PushModalAsync(new PopUpPage(), true);
                LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
                await Navigation.PopModalAsync();

                // App.etat holds one state at a time, so at most one of the two following alerts
                // is queued.
                if (App.etat == erreur.erreur_serveur_SincroJson)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Erreur", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                    });
                }
                if (App.etat == erreur.erreur_serveur_SincroPrestations)
                {
                    Device.BeginInvokeOnMainThread(async () =>                    {

                        await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                    });
                }

            }

        }


        /// <summary>
        /// Returns a Task, unlike the other helpers, so ConnexionParentChauffeur can await it
        /// before navigating. It downloads the user with LoadJsonUserParent and re-checks the typed
        /// password against both stored passwords to fix the role. It then loads trips with the
        /// loader that matches the role. After it finishes, the caller navigates whatever the
        /// outcome.
        /// </summary>
        public async Task ListeVoyVideParent(string email)
        {
            LoadJsonUserParent loaduser = new LoadJsonUserParent(email);
            if (App.etat == erreur.sans)
            {

                User utilisateur = await App.Database.GetUserAsync(email);
                // The parent password is tested first. If USER_PwdP and USER_PwdT hold the same
                // value, for example both "x", typing "x" always gives profil "parent".
                if ((email == utilisateur.email) && (password == utilisateur.USER_PwdP)) //Si le mot de passe du Voyage correpond au mot de passe du Parent
                {
                    profil = "parent";
                    await Navigation.PushModalAsync(new PopUpPage(), true);
                    // Parent accounts load their trips through LoadJsonVoyageParent, while the
                    // chauffeur branch below uses the same LoadJsonVoyage as the "@" accounts.
                    LoadJsonVoyageParent loadvoyage = new LoadJsonVoyageParent(email);
                    await Navigation.PopModalAsync();
                    if (App.etat == erreur.erreur_serveur_SincroJson)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");
                        });
                    }
                    if (App.etat == erreur.erreur_serveur_SincroPrestations)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                        });
                    }

                }
                else if ((email == utilisateur.email) && (password == utilisateur.USER_PwdT)) //Si le mot de passe du Voyage correpond au mot de passe du Chauffeur
                {
                    profil = "chauffeur";
                    await Navigation.PushModalAsync(new PopUpPage(), true);
                    LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
                    await Navigation.PopModalAsync();
                    if (App.etat == erreur.erreur_serveur_SincroJson)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                         await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");
                        });
                    }
                    if (App.etat == erreur.erreur_serveur_SincroPrestations)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                         await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");

                        });
                    }
                }
                else
                {
                    // Reached when the record loaded but the typed password equals neither stored
                    // password.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun voyage", "OK");
                    });
                }
            }
            else
            {


                // Reached when LoadJsonUserParent left App.etat at anything other than
                // erreur.sans.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Erreur", "Identifiants incorrects", "OK");

                });
            }

        }
        //Fonction dédiée à la connexion du professeur
        public async void ConnexionProf()
        {
            // Set before any check, so a failed attempt still leaves "prof" in the static field.
            profil = "prof";
            // The first connection must go through the server; the else branch further down tries
            // the local database first.
            if (App.firstCnx == 1) //Si 1ere connexion
            {
                // The platform-specific INetworkAvailable implementation comes from
                // DependencyService; without network only an alert is shown.
                bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();//On Vérifie la connexion internet
                if (connexion)
                {
                    // The loader object is not used afterwards. Its result is read from App.etat
                    // and from the local database, which the code reads next.
                    LoadJsonUser loaduser = new LoadJsonUser(email);//On lance la fonction LoadJsonUser du mail en question
                    User compte = await App.Database.GetUserAsync(email);
                    // A missing record is not treated as a mismatch. Example: compte is null and
                    // App.etat is erreur.sans, so the else branch continues to the trip download.
                    if (compte != null && password != compte.password)//Si le mot de passe est différent de celui du compte on affiche une erreur
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DisplayAlert("Erreur", "Identifiants incorrects", "OK");

                        });
                    }
                    else//Sinon on poursuit avec le compte chargé
                    {

                        if (App.etat == erreur.sans) //Si l'etat est bien OK on change la valeur du first connexion  à 0 afin de lancer les requêtes rapide interne du téléphone pour la suite
                        {
                            // Cleared before the trip download, so later attempts take the local
                            // branch even if this download fails.
                            App.firstCnx = 0;
                            await Navigation.PushModalAsync(new PopUpPage(), true); //Lance PopUp de chargement
                            LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email); //Lance la fonction pour charger les voyages
                            await Navigation.PopModalAsync();//Ferme le PopUp de chargement
                            // Each server error state gets its own message; any other state counts
                            // as success.
                            if (App.etat == erreur.erreur_serveur_SincroJson) //Si etat return=2 on affiche un message d'erreur
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {

                                    await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                                });

                            }
                            else if (App.etat == erreur.erreur_serveur_SincroPrestations) //Sinon si etat return =3 on affiche un message d'erreur Erreur chargement
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {

                                    await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");

                                });
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {

                                    await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");

                                });

                                // Not awaited: the save-password prompt is queued while navigation
                                // continues on the next line.
                                EnregistrerMotDePasse(email);
                                await Navigation.PushAsync(new VoyagePage(email, profil));
                                // Done after PushAsync so VoyagePage is already on the stack when
                                // the login page is removed, and going back cannot return here.
                                Navigation.RemovePage(this); //Supprime la page de connexion de la pile de navigation

                            }
                        }
                        else
                        {


                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun compte", "OK");

                            });
                        }
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {

                        await DisplayAlert("Raltarex", "Vous devez avoir accés à internet pour votre première connexion", "OK");

                    });
                }
            }
            else //Sinon
            {
                //On récupére les confirmations de connexion en interne sinon on fait la connexion par internet
                User utilisateur = await App.Database.GetUserAsync(email);
                // A stored record allows an offline login; the server is contacted only when this
                // user has no stored trips.
                if (utilisateur != null)
                {
                    // Debug output only; it has no effect on the login.
                    Debug.WriteLine($"l'id est: " + utilisateur.id);
                    Debug.WriteLine("le voyage est: " + utilisateur.USER_Voy);

                    // Both the identifier and the stored password must match exactly, using
                    // case-sensitive string equality.
                    if (email != utilisateur.email || password != utilisateur.password)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            await DisplayAlert("Erreur", "Identifiants incorrects", "OK");

                        });
                    }
                    else
                    {
                        // In this routine, this local success path is the only place that sets
                        // App.IsUserLoggedIn.
                        App.IsUserLoggedIn = true;
                        List<Voyage> voyages = await App.Database.GetVoyageAsync(utilisateur.id);
                        // Count < 1 means no stored trips. ListeVoyVide is not awaited, so the
                        // push to VoyagePage starts while that download may still be running.
                        if (voyages.Count < 1)
                        {
                            ListeVoyVide(email);
                        }
                        await Navigation.PushAsync(new VoyagePage(email, profil));
                        Navigation.RemovePage(this);

                    }

                }
                else
                {
                    // No local record even though the first connection is over: the user is
                    // fetched from the server as on a first connection, but App.firstCnx is left
                    // unchanged.
                    bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
                    if (connexion)
                    {
                        LoadJsonUser loadUser = new LoadJsonUser(email);
                        // && short-circuits, so the database is queried only after a successful
                        // user download. The ?. turns a missing record into null, which never
                        // equals a non-null password, and the else alert is shown.
                        if (App.etat == erreur.sans && password == (await App.Database.GetUserAsync(email))?.password)
                        {

                            await Navigation.PushModalAsync(new PopUpPage(), true);
                            
                                LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
                                await Navigation.PopModalAsync();

                                if (App.etat == erreur.erreur_serveur_SincroJson)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Erreur", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                                    });
                                }
                                else
                                {
                                    // The record is read again after the trip download to get the
                                    // id that GetVoyageAsync needs.
                                    User newUtilisateur = await App.Database.GetUserAsync(email);

                                    List<Voyage> voyages = await App.Database.GetVoyageAsync(newUtilisateur.id);
                                    // Zero trips only changes the message; the save prompt and
                                    // navigation below still run.
                                    if (voyages.Count < 1)
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {

                                            await DisplayAlert("Erreur", "Vous n'avez pas de voyages disponibles.", "OK");

                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {

                                            await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");

                                        });
                                    }
                                    // Runs for both message outcomes above, including an empty
                                    // trip list.
                                    EnregistrerMotDePasse(email);
                                    await Navigation.PushAsync(new VoyagePage(email, profil));
                                    Navigation.RemovePage(this);
                                }                          
                        }
                        else
                        {


                            Device.BeginInvokeOnMainThread(async () =>
                            {

                              await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun compte", "OK");

                            });
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                          await DisplayAlert("Erreur", "Vous devez avoir accés à internet pour votre première connexion", "OK");

                        });
                    }


                }

            }
        }


        //Fonction qui gère la connexion des parents et des chauffeurs à leurs voyages respectifs
        public async void ConnexionParentChauffeur()
        {
            // Normalizes the identifier before any lookup: "ab/12" becomes "AB12". OnSubmit
            // rejects a null identifier before calling, so Replace always has a string.
            email = email.Replace("/", "");
            email = email.ToUpper();
            // This routine never changes App.firstCnx itself.
            if (App.firstCnx == 1) //Si 1ere connexion
            {
                bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();//On Vérifie la connexion internet
                if (connexion)
                {
                    // Parent and chauffeur accounts are downloaded through LoadJsonUserParent, not
                    // the LoadJsonUser used by the other two routines.
                    LoadJsonUserParent loaduser = new LoadJsonUserParent(email);
                    if (App.etat == erreur.sans)
                    {
                        User utilisateur = await App.Database.GetUserAsync(email);

                        if (utilisateur != null)
                        {
                            // The role comes from which stored password the typed one matches,
                            // tried in the order parent, then chauffeur.
                            if ((email == utilisateur.email) && (password == utilisateur.USER_PwdP)) //Si le mot de passe du Voyage correpond au mot de passe du Parent
                            {
                                profil = "parent";
                                await Navigation.PushModalAsync(new PopUpPage(), true);
                                // Parent trips come from LoadJsonVoyageParent, while the chauffeur
                                // branch below uses LoadJsonVoyage.
                                LoadJsonVoyageParent loadvoyage = new LoadJsonVoyageParent(email); //Lance la fonction pour charger les voyages
                                await Navigation.PopModalAsync();
                                if (App.etat == erreur.erreur_serveur_SincroJson)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                                    });
                                }
                                else if (App.etat == erreur.erreur_serveur_SincroPrestations)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");
                                    });

                                    // Reached only when neither server error state was set after
                                    // the trip download.
                                    EnregistrerMotDePasse(email);
                                    await Navigation.PushAsync(new VoyagePage(email, profil));
                                    Navigation.RemovePage(this); //Supprime la page de connexion de la pile de navigation
                                }
                            }
                            else if ((email == utilisateur.email) && (password == utilisateur.USER_PwdT)) //Si le mot de passe du Voyage correpond au mot de passe du Chauffeur
                            {
                                profil = "chauffeur";
                                await Navigation.PushModalAsync(new PopUpPage(), true); //Lance PopUp de chargement

                                LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email); //Lance la fonction pour charger les voyages
                                await Navigation.PopModalAsync();
                                if (App.etat == erreur.erreur_serveur_SincroJson)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                                    });
                                }
                                else if (App.etat == erreur.erreur_serveur_SincroPrestations)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");
                                    });

                                    EnregistrerMotDePasse(email);
                                    await Navigation.PushAsync(new VoyagePage(email, profil));
                                    Navigation.RemovePage(this); //Supprime la page de connexion de la pile de navigation
                                }
                            }
                            else
                            {
                                // The record exists, but the password matches neither the parent
                                // nor the chauffeur password.
                                Device.BeginInvokeOnMainThread(async () =>
                                {

                                    await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun voyage", "OK");
                                });
                            }
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            await DisplayAlert("Erreur", "Identifiants incorrects", "OK");

                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {

                        await DisplayAlert("Erreur", "Vous devez avoir accés à internet pour votre première connexion", "OK");

                    });
                }
            }
            else
            {
                // Local login: the role is chosen from the stored record without contacting the
                // server, unless no trips are stored.
                User utilisateur = await App.Database.GetUserAsync(email);
                if (utilisateur != null)
                {
                    if ((email == utilisateur.email) && (password == utilisateur.USER_PwdP)) //Si le mot de passe du Voyage correpond au mot de passe du Parent
                    {
                        profil = "parent";
                        // With no stored trips, ListeVoyVideParent is awaited. It downloads the
                        // user again and can overwrite profil, and navigation then happens
                        // whatever its outcome.
                        List<Voyage> voyages = await App.Database.GetVoyageAsync(utilisateur.id);
                        if (voyages.Count < 1)
                        {
                            await ListeVoyVideParent(email);
                        }

                        await Navigation.PushAsync(new VoyagePage(email, profil));
                        Navigation.RemovePage(this);
                    }

                    else if ((email == utilisateur.email) && (password == utilisateur.USER_PwdT)) //Si le mot de passe du Voyage correpond au mot de passe du Chauffeur
                    {
                        profil = "chauffeur";
                        List<Voyage> voyages = await App.Database.GetVoyageAsync(utilisateur.id);
                        if (voyages.Count < 1)
                        {
                            await ListeVoyVideParent(email);
                        }
                        await Navigation.PushAsync(new VoyagePage(email, profil));
                        Navigation.RemovePage(this);
                    }
                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun voyage", "OK");
                            });
                        }
                }
                else
                {
                    // No stored record: the user and trips are fetched from the server with the
                    // same role logic as the first-connection branch.
                    bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
                    if (connexion)
                    {
                        LoadJsonUserParent loaduser = new LoadJsonUserParent(email);
                        if (App.etat == erreur.sans)
                        {
                            User user = await App.Database.GetUserAsync(email);
                            // The same parent-first password test as above, now against the
                            // freshly downloaded record.
                            if ((email == user.email) && (password == user.USER_PwdP)) //Si le mot de passe du Voyage correpond au mot de passe du Parent
                            {
                                profil = "parent";
                                await Navigation.PushModalAsync(new PopUpPage(), true);
                                LoadJsonVoyageParent loadvoyage = new LoadJsonVoyageParent(email);
                                await Navigation.PopModalAsync();

                                if (App.etat == erreur.erreur_serveur_SincroJson)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                                    });
                                }
                                else if (App.etat == erreur.erreur_serveur_SincroPrestations)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");
                                    });

                                    EnregistrerMotDePasse(email);
                                    await Navigation.PushAsync(new VoyagePage(email, profil));
                                    Navigation.RemovePage(this); //Supprime la page de connexion de la pile de navigation
                                }
                            }
                            else if ((email == user.email) && (password == user.USER_PwdT)) //Si le mot de passe du Voyage correpond au mot de passe du Chauffeur
                            {
                                profil = "chauffeur";
                                await Navigation.PushModalAsync(new PopUpPage(), true);
                                LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
                                await Navigation.PopModalAsync();

                                if (App.etat == erreur.erreur_serveur_SincroJson)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                                    });
                                }
                                else if (App.etat == erreur.erreur_serveur_SincroPrestations)
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                                    });
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {

                                        await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");
                                    });

                                    EnregistrerMotDePasse(email);
                                    await Navigation.PushAsync(new VoyagePage(email, profil));
                                    Navigation.RemovePage(this); //Supprime la page de connexion de la pile de navigation
                                }
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun voyage", "OK");
                                });
                            }

                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            await DisplayAlert("Erreur", "Vous devez avoir accés à internet pour votre première connexion", "OK");

                        });
                    }


                }
            }
        }


        //Fonction dédiée au chargement et à la connexion des administrateurs
        public async void ConnexionAdmin()
        {
            // Set before the credential checks, so a rejected attempt also leaves "admin" in the
            // static field.
            profil = "admin";
            // OnSubmit calls this routine only for the two reserved identifiers, so exactly one of
            // the two checks below applies. A password that differs from the matching Constants
            // value stops the login with an alert.
            if (email == Alvaren.Data.Constants.AdminUser)
            {
                if (email != Alvaren.Data.Constants.AdminUser || password != Alvaren.Data.Constants.AdminPwd)//Vérification que l'identifiant et le mot de passe admin sont corrects
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Erreur", "Identifiants incorrects", "OK");
                    });

                    return;

                }
            }

            // Same check for the second reserved identifier and its password constant.
            if (email == Alvaren.Data.Constants.RaltarexUser)
            {
                if (email != Alvaren.Data.Constants.RaltarexUser || password != Alvaren.Data.Constants.RaltarexPwd)//Vérification que l'identifiant et le mot de passe raltarex sont corrects
                {
                    Device.BeginInvokeOnMainThread(async () =>
                     {
                         await DisplayAlert("Erreur", "Identifiants incorrects", "OK");
                     });

                    return;

                }
            }
            // Once the reserved password has been checked, the rest of this routine follows the
            // same first-connection and local flow as ConnexionProf.
            if (App.firstCnx == 1)  //Si 1ere connexion
            {
                bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
                if (connexion)
                {
                    // The user is downloaded first; the trips are loaded only if App.etat is still
                    // erreur.sans.
                    LoadJsonUser loaduser = new LoadJsonUser(email);
                    if (App.etat == erreur.sans)
                    {
                        await Navigation.PushModalAsync(new PopUpPage(), true);
                        LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
                        await Navigation.PopModalAsync();

                        if (App.etat == erreur.erreur_serveur_SincroJson)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {

                                await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                            });
                        }
                        else if (App.etat == erreur.erreur_serveur_SincroPrestations)
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {

                                await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                            });
                        }


                        else
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {

                                await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");

                            });

                            EnregistrerMotDePasse(email);
                            await Navigation.PushAsync(new VoyagePage(email, profil));
                            // Removes the login page after VoyagePage is pushed, so going back
                            // cannot return here.
                            Navigation.RemovePage(this); //Supprime la page de connexion de la pile de navigation
                        }
                    }
                    else
                    {


                        Device.BeginInvokeOnMainThread(async () =>
                        {

                          await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun compte", "OK");
                        });
                    }
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Erreur", "Vous devez avoir accés à internet pour votre première connexion", "OK");
                    });
                }
            }
            else //Sinon
            {
                //On récupére les confirmations de connexion en interne sinon on fait la connexion par internet
                User utilisateur = await App.Database.GetUserAsync(email);
                // A local record exists, so this path needs no network for the user itself; the
                // trips are still reloaded below.
                if (utilisateur != null)
                {
                    Debug.WriteLine($"l'id est: " + utilisateur.id);
                    Debug.WriteLine("le voyage est: " + utilisateur.USER_Voy);
                    // The password field is replaced by the identifier, so the test below passes
                    // whenever the stored email equals the typed identifier. The typed password
                    // was already compared with the reserved constants above.
                    password = email;
                    if (email != utilisateur.email || password != utilisateur.email)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                          await DisplayAlert("Erreur", "Identifiants incorrects", "OK");

                        });
                        
                    }
                    else
                    {
                        // In this routine, only this local path sets App.IsUserLoggedIn.
                        App.IsUserLoggedIn = true;
                        await Navigation.PushModalAsync(new PopUpPage(), true);
                        // App.etat is reset before the download so that a state left by an earlier
                        // call cannot show up as this download's result.
                        App.etat = erreur.sans;
                        LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
                        await Navigation.PopModalAsync();
                        // Only erreur_serveur_SincroJson is treated as failure here. Every other
                        // state, including erreur_serveur_SincroPrestations, shows the success
                        // message.
                        if (App.etat == erreur.erreur_serveur_SincroJson)
                            Device.BeginInvokeOnMainThread(async () => { await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK"); });
                        else
                            Device.BeginInvokeOnMainThread(async () =>
                            {

                              await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");

                            });
                        // Navigates whatever the download outcome, and does not ask to save the
                        // password on this path.
                        await Navigation.PushAsync(new VoyagePage(email, profil));
                        Navigation.RemovePage(this);
                    }

                }
                else
                {
                    // No local record: the same network flow as the first-connection branch,
                    // except that App.firstCnx is not changed.
                    bool connexion = DependencyService.Get<INetworkAvailable>().IsNetworkAvailable();
                    if (connexion)
                    {
                        LoadJsonUser loaduser = new LoadJsonUser(email);
                        if (App.etat == erreur.sans)
                        {
                            await Navigation.PushModalAsync(new PopUpPage(), true);
                            // Trips are loaded behind the modal popup, which is popped as soon as
                            // the loader has been constructed.
                            LoadJsonVoyage loadvoyage = new LoadJsonVoyage(email);
                            await Navigation.PopModalAsync();

                            if (App.etat == erreur.erreur_serveur_SincroJson)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {

                                    await DisplayAlert("Raltarex", "Vous n'avez pas de voyages disponibles, Veuillez contacter RALTAREX", "OK");

                                });
                            }
                            else if (App.etat == erreur.erreur_serveur_SincroPrestations)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    await DisplayAlert("Erreur", "Erreur chargement, Veuillez réessayer ultérieurement", "OK");
                                });
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {

                                    await DisplayAlert("Raltarex", "Chargement effectué avec succès", "OK");

                                });

                                // The save-password prompt runs only after a trip download without
                                // either server error state.
                                EnregistrerMotDePasse(email);
                                await Navigation.PushAsync(new VoyagePage(email, profil));
                                Navigation.RemovePage(this); //Supprime la page de connexion de la pile de navigation
                            }
                        }
                        else
                        {


                            // The user download left App.etat at something other than erreur.sans.
                            Device.BeginInvokeOnMainThread(async () =>
                            {

                                await DisplayAlert("Erreur", "Les identifiants ne correspondent à aucun compte", "OK");

                            });
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {

                            await DisplayAlert("Erreur", "Vous devez avoir accés à internet pour votre première connexion", "OK");

                        });
                    }


                }

            }
        }

        void OnSubmit(object sender, EventArgs e)
        {
            email = Email.Text;
            password = Password.Text;



            // When App.erreur is 0, no login routine runs and only the internet-required message
            // is shown.
            if(App.erreur==0)//Si le téléphone n'a jamais eu de connexion
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Erreur", "Vous devez avoir accés à internet pour votre première connexion", "OK"); 
                });
            }
            else
            {
                // Only a null identifier is rejected here; an empty string goes on to the checks
                // below and ends in ConnexionParentChauffeur.
                if (email is null)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert("Erreur", "Vous devez saisir le nom d'utilisateur", "OK");
                    });
                }
                else if((email == Constants.AdminUser)||(email == Constants.RaltarexUser))
                {
                     // Reserved identifiers are compared exactly, before any normalization.
                     ConnexionAdmin();
                }
                else if (email.IndexOf("@") >= 0)
                {
                     // Any identifier containing "@" is handled as a "prof" account.
                     ConnexionProf();
                   
                }

                else
                {
                     // Identifiers that are neither reserved nor contain "@" are treated as parent
                     // or chauffeur trip logins.
                     ConnexionParentChauffeur();
                   
                }
            }
           
        }


        /// <summary>
        /// Only forwards to the base class; no data is reloaded when the page reappears.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

    }
}

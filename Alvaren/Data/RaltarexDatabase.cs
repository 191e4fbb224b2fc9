using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Alvaren.Models;
using System.Diagnostics;

namespace Alvaren.Data
{
    /// <summary>
    /// Holds the single SQLite connection for every table the app uses. Most methods return the
    /// task and leave waiting to the caller.
    /// </summary>
    public class RaltarexDatabase
    {
        readonly SQLite.SQLiteAsyncConnection database;

        /// <summary>
        /// Blocks until all six tables exist. With sqlite-net, CreateTableAsync creates missing
        /// tables and adds new model columns to existing ones.
        /// </summary>
        public RaltarexDatabase(string dbPath)
        {
            database = new SQLite.SQLiteAsyncConnection(dbPath);
            database.CreateTableAsync<Voyage>().Wait();
            database.CreateTableAsync<Prestation>().Wait();
            database.CreateTableAsync<User>().Wait();
            database.CreateTableAsync<Blog>().Wait();
            database.CreateTableAsync<PDF>().Wait();
            database.CreateTableAsync<Bilan>().Wait();
        }

        //User
        public Task<User> GetUserAsync() // async >> Géré en thread
        {
            // Returns null when no user is stored. With no ORDER BY, which row comes first is
            // SQLite's choice.
            return database.Table<User>().FirstOrDefaultAsync();//je récupère les infos personnel de l'utilisateur
        }

        /// <summary>
        /// Both branches insert, so an empty email is stored like any other and an existing user is
        /// never updated here.
        /// </summary>
        public Task<int> SaveUserAsync(User user) // async >> Géré en thread
        {
            if (user.email != "")
            {
                return database.InsertAsync(user);//sauvegarder les infos personnels de l'utilisateur
            }
            else
            {
                return database.InsertAsync(user);//sauvegarder les infos personnels de l'utilisateur
            }
        }

        /// <summary>
        /// Waits, so the table is already empty when this method returns.
        /// </summary>
        public void DeleteItemAsyncUser()
        {
            database.DeleteAllAsync<User>().Wait();//je supprime l'utilisateur agent ou règlementaire sans le wait ça ne se fait pas
        }

        public Task<int> DeleteUserAsync(User user)
        {
            return database.DeleteAsync(user);//je supprime l'utilisateur agent ou règlementaire
        }

        /// <summary>
        /// Returns null when no user has this email.
        /// </summary>
        public Task<User> GetUserAsync(string email)
        {
            return database.Table<User>().Where(i => i.email == email).FirstOrDefaultAsync();//je récupère les infos personnel de l'utilisateur avec son email
        }

        public Task<User> GetUserIDAsync(int id)
        {
            return database.Table<User>().Where(i => i.id == id).FirstOrDefaultAsync();//je récupère les infos personnel de l'utilisateur avec son id
        }

        public Task<int> UpdateUserAsync(User user)
        {
            return database.UpdateAsync(user);//met à jour les infos personnels de l'utilisateur
        }

        //Voyage
        public Task<List<Voyage>> GetVoyageAdminAsync()
        {
            return database.Table<Voyage>().ToListAsync();//je somhaite récupérer tous les voyages pour l'administrateur
        }

        /// <summary>
        /// An id of 0 returns every voyage. Otherwise the id is appended to the query, e.g. 5 gives
        /// "WHERE Voy_User ==5". SQLite column names ignore case, so this matches VOY_User.
        /// </summary>
        public Task<List<Voyage>> GetVoyageAsync(int id)
        {
            if (id == 0)
            {
                return database.QueryAsync<Voyage>("SELECT * FROM [Voyage]");//je somhaite récupérer tousles voyages pour l'agent et le réglementaire
            }
            else
            {
                return database.QueryAsync<Voyage>("SELECT * FROM [Voyage] WHERE Voy_User ==" + id);//je somhaite récupérer de voyage de cet utilisateur pour l'agent et le réglementaire
            }
        }
        public Task<Voyage> GetItemAsyncVoyage(int id)
        {
            return database.Table<Voyage>().Where(i => i.VOY_Id == id).FirstOrDefaultAsync();// je souhaite récupérer le voyage selon son ID
        }

        /// <summary>
        /// Always inserts, whatever VOY_Id is. The sync code deletes an existing voyage before
        /// calling this.
        /// </summary>
        public Task<int> SaveVoyageAsync(Voyage voy) // Géré en thread
        {
            if (voy.VOY_Id != 0)
            {
                Debug.WriteLine("voyage: " + voy.VOY_Id + " inséré");
                return database.InsertAsync(voy); //sauvegarder le voyage
            }
            else
            {
                Debug.WriteLine("voyage: " + voy.VOY_Id + " inséré");
                return database.InsertAsync(voy);//sauvegarder le voyage
            }
        }

        /// <summary>
        /// UpdateAsync matches on the primary key and returns the number of rows changed, or 0 when
        /// none match.
        /// </summary>
        public Task<int> UpdateVoyageAsync(Voyage voy)
        {
            Debug.WriteLine("voyage: " + voy.VOY_Id + " modifié");
            return database.UpdateAsync(voy);//mettre à jour le voyage
        }

        public Task<int> DeleteItemAsyncVoyage(Voyage voy)
        {
            return database.DeleteAsync(voy);//je supprime le voyage
        }

        //Prestation
        // Query using LINQ syntax.
        public Task<List<Prestation>> GetItemsAsync() // async >> Géré en thread
        {
            return database.Table<Prestation>().ToListAsync();// je souhaite récupérer toutes les prestations
        }

        public Task<List<Prestation>> GetPrestsVoyageAsync(int idVoyage)
        {
            return database.QueryAsync<Prestation>("SELECT * FROM [Prestation] WHERE IFD_Voy_Num=" + idVoyage + " ORDER BY IFD_Date");//je souhaite récupérer les prestations du voyage
        }

        public Task<List<Prestation>> GetPrestsDate(int idVoyage)
        {
            // DISTINCT on two columns fills only IFD_Date and IFD_Voy_Num in each returned
            // Prestation; every other property keeps its default.
            return database.QueryAsync<Prestation>("SELECT DISTINCT IFD_Date, IFD_Voy_Num FROM [Prestation] WHERE IFD_Voy_Num=" + idVoyage + " ORDER BY IFD_Date");//je souhaitemafficher les dates des prestations du voyage
        }


        public Task<Prestation> GetItemAsync(int id)
        {
            return database.Table<Prestation>().Where(i => i.IFD_Num == id).FirstOrDefaultAsync();// je souhaite récupérer une prestation selon son ID
        }
        // Insert.
        public Task<int> SaveItemAsync(Prestation prest) // async >> Géré en thread
        {
            // Both branches insert; IFD_Num does not change the behaviour.
            if (prest.IFD_Num != 0)
            {
                return database.InsertAsync(prest);//sauvegarder une prestation
            }
            else
            {
                return database.InsertAsync(prest);//sauvegarder une prestation
            }

        }

        public Task<int> DeleteItemAsync(Prestation prest)
        {
            return database.DeleteAsync(prest);//je supprime une prestation
        }

        /// <summary>
        /// Deletes every prestation of the voyage and returns the number of rows removed.
        /// </summary>
        public Task<int> DeleteItemAsyncPrestation(int idVoyage) // async >> Géré en thread
        {
            return database.ExecuteAsync("DELETE FROM [Prestation] WHERE IFD_Voy_Num=" + idVoyage);
        }

        //PDF
        public Task<List<PDF>> GetPdfVoyListAsync(string voyNum)
        {
            // voyNum is bound as a string parameter. DeleteItemAsyncPdf takes the same voyage as
            // an int.
            return database.QueryAsync<PDF>("SELECT * FROM [PDF] WHERE PDF_VoyNum=?", voyNum);//je récupère les pdf du voyage
        }

        public Task<List<PDF>> GetPdfAsyncProf(string contexte, string voyPrestaNum, string masqueP)
        {
            return database.QueryAsync<PDF>("SELECT * FROM [PDF] WHERE PDF_PrestaContexte=? AND PDF_VoyPrestaNum=? AND PDF_MasquerP=?", contexte, voyPrestaNum, masqueP);//je récupère le pdf côté prestataire
        }

        public Task<List<PDF>> GetPdfAsyncChauffeur(string contexte, string voyPrestaNum, string masqueC)
        {
            return database.QueryAsync<PDF>("SELECT * FROM [PDF] WHERE PDF_PrestaContexte=? AND PDF_VoyPrestaNum=? AND PDF_MasquerC=?", contexte, voyPrestaNum, masqueC);//je récupère le pdf côté chauffeur
        }

        public Task<List<PDF>> GetPdfAsync(string contexte, string voyPrestaNum)
        {
            return database.QueryAsync<PDF>("SELECT * FROM [PDF] WHERE PDF_PrestaContexte=? AND PDF_VoyPrestaNum=?", contexte, voyPrestaNum);//je récupère le pdf selon son id et son contexte
        }

        public Task<List<PDF>> GetPdfListAsync(string voyNum)
        {
            // Only PDF rows whose type is 'VOY' are returned.
            return database.QueryAsync<PDF>("SELECT * FROM [PDF] WHERE PDF_PrestaType='VOY' AND PDF_VoyNum=?", voyNum);//je souhaite récupérer les PDF
        }

        public Task<int> SavePdfAsync(PDF pdf) // Géré en thread
        {
            // Both branches insert; PDF_Num only affects nothing beyond the log line.
            if (pdf.PDF_Num != 0)
            {
                Debug.WriteLine("pdf: " + pdf.PDF_Num + " inséré");
                return database.InsertAsync(pdf); //sauvegarder le pdf
            }
            else
            {
                Debug.WriteLine("pdf: " + pdf.PDF_Num + " inséré");
                return database.InsertAsync(pdf);//sauvegarder le pdf
            }
        }

        public Task<int> DeleteItemAsyncPdf(int idVoyage) // async >> Géré en thread
        {
            // Deletes every PDF row of the voyage; files on disk are not touched here.
            return database.ExecuteAsync("DELETE FROM [PDF] WHERE PDF_VoyNum=" + idVoyage);
        }

        //Blog
        public Task<Blog> GetBlogServeurAsync(string libelle, string nomFichier)
        {
            return database.Table<Blog>().Where(i => i.Libelle == libelle && i.NomFichier == nomFichier).FirstOrDefaultAsync();// je souhaite récupérer l'article du blog selon son libellé et son fichier
        }

        public Task<Blog> GetBlogAsync(int idBlog)
        {
            return database.Table<Blog>().Where(i => i.ID == idBlog).FirstOrDefaultAsync();// je souhaite récupérer l'article du blog selon son ID
        }

        public Task<List<Blog>> GetArtBlogAsync(int idVoyage)
        {
            // Articles come back ordered by DateArticle.
            return database.QueryAsync<Blog>("SELECT * FROM [Blog] WHERE IdVoyage=" + idVoyage + " ORDER BY DateArticle");
        }

        public Task<int> SaveArtBlogAsync(Blog blog)
        {
            if (blog.ID != 0)
            {
                Debug.WriteLine("blog: " + blog.ID + " inséré");
                return database.InsertAsync(blog); //sauvegarder l'article du blog
            }
            else
            {
                Debug.WriteLine("blog1: " + blog.ID + " inséré");
                Debug.WriteLine("blogLibelle: " + blog.Libelle + " inséré");
                return database.InsertAsync(blog);//sauvegarder l'article du blog
            }
        }

        public Task<int> UpdateBlogAsync(Blog blog)
        {
            Debug.WriteLine("Blog: " + blog.Libelle + " modifié");
            return database.UpdateAsync(blog);//mettre à jour l'article du blog
        }

        public Task<int> DeleteItemAsyncBlog(int idVoyage) // async >> Géré en thread
        {
            return database.ExecuteAsync("DELETE FROM [Blog] WHERE Envoye = 1 AND IdVoyage =" + idVoyage); // ne pas supprimer les commentaires que je viens tout juste de faire
        }

        public Task<int> DeleteItemAsyncBlogArt(int idBlog) // async >> Géré en thread
        {
            return database.ExecuteAsync("DELETE FROM [Blog] WHERE ID =" + idBlog);
        }

        //Bilan
        public Task<List<Bilan>> GetBilanAsync()
        {
            return database.Table<Bilan>().ToListAsync();//je somhaite récupérer tous les bilans
        }

        /// <summary>
        /// An id of 0 returns every bilan; otherwise the result is filtered on Bilan_UserId.
        /// </summary>
        public Task<List<Bilan>> GetBilanAsync(int id)
        {
            if (id == 0)
            {
                return database.QueryAsync<Bilan>("SELECT * FROM [Bilan]");//je somhaite récupérer tous les bilans
            }
            else
            {
                return database.QueryAsync<Bilan>("SELECT * FROM [Bilan] WHERE Bilan_UserId ==" + id);//je somhaite récupérer les bilans de cet utilisateur
            }
        }

        public Task<Bilan> GetItemAsyncBilan(int id)
        {
            return database.Table<Bilan>().Where(i => i.BILAN_Num == id).FirstOrDefaultAsync();// je souhaite récupérer le bilan selon son ID
        }

        /// <summary>
        /// Both branches insert, so an existing bilan is never updated here.
        /// </summary>
        public Task<int> SaveBilanAsync(Bilan bilan) // Géré en thread
        {
            if (bilan.BILAN_Num != 0)
            {
                Debug.WriteLine("Bilan: " + bilan.BILAN_Num + " inséré");
                return database.InsertAsync(bilan); //sauvegarder le bilan
            }
            else
            {
                Debug.WriteLine("bilan: " + bilan.BILAN_Num + " inséré");
                return database.InsertAsync(bilan);//sauvegarder le bilan
            }

                    
        }

        public Task<int> UpdateBilanAsync(Bilan bilan)
        {
            Debug.WriteLine("Bilan: " + bilan.BILAN_Num + " modifié");
            return database.UpdateAsync(bilan);//mettre à jour le bilan
        }

        public Task<List<Bilan>> GetBilanChapitre(int idVoyage)
        {
            // Each returned Bilan carries only BILAN_Chapitre and BILAN_Voy, with one row per
            // distinct pair.
            return database.QueryAsync<Bilan>("SELECT DISTINCT BILAN_Chapitre, BILAN_Voy FROM [Bilan] WHERE BILAN_Voy=" + idVoyage + " ORDER BY BILAN_Presta_Type_Ordre");

        }

        public Task<Bilan> GetBilanQuestionNumLocal(int idVoyage, int numLocal)
        {
            // Returns the first match, or null when the voyage has no question with this local
            // number.
            return database.Table<Bilan>().Where(i => i.BILAN_Voy == idVoyage && i.BILAN_Question_NumLocal == numLocal).FirstOrDefaultAsync();
        }

        public Task<List<Bilan>> GetBilanQuestion(int idVoyage)
        {
            // GROUP BY folds rows that share the six listed values into one row. SQLite takes the
            // other columns of each group from one of its rows.
            return database.QueryAsync<Bilan>("SELECT *, BILAN_Chapitre, BILAN_Presta_Nom, BILAN_Question_Lib, BILAN_Presta_Type_Ordre, BILAN_Presta_Type_Detail, BILAN_Question_Ordre FROM [Bilan] WHERE BILAN_Voy=" + idVoyage +" GROUP BY BILAN_Chapitre, BILAN_Presta_Nom, BILAN_Question_Lib, BILAN_Presta_Type_Detail, BILAN_Presta_Type_Ordre, BILAN_Question_Ordre ORDER BY BILAN_Presta_Type_Ordre, BILAN_Presta_Type_Detail, BILAN_Question_Ordre");

        }

        public Task<List<Bilan>> GetBilanQuestionParChap(int idVoyage, string chapitre)
        {
            // The chapter is bound as a parameter; idVoyage is appended as an integer.
            return database.QueryAsync<Bilan>("SELECT * FROM [Bilan] WHERE BILAN_Voy=" + idVoyage + " AND BILAN_Chapitre=? ORDER BY BILAN_Presta_Type_Ordre, BILAN_Presta_Type_Detail, BILAN_Question_Ordre", chapitre);
        }

        public Task<List<Bilan>> GetBilanQuestionOrdre(int idVoyage)
        {
            return database.QueryAsync<Bilan>("SELECT * FROM [Bilan] WHERE BILAN_Voy=" + idVoyage + " ORDER BY BILAN_Presta_Type_Ordre, BILAN_Presta_Type_Detail, BILAN_Question_Ordre");
        }

        public Task<int> DeleteItemAsyncBilan(int idVoyage) // async >> Géré en thread
        {
            return database.ExecuteAsync("DELETE FROM [Bilan] WHERE BILAN_Voy=" + idVoyage);
        }
    }
}

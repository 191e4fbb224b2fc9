using Alvaren.Models;

namespace Alvaren.ViewModels
{
    public class BilanCommentaireViewModel : BaseViewModel
    {
        public Bilan Bilan { get; set; }

        /// <summary>
        /// Title is fixed. The bilan is stored as given, null included.
        /// </summary>
        public BilanCommentaireViewModel(Bilan bilan)
        {
            Title = "Bilan";
            Bilan = bilan;
        }
    }
}

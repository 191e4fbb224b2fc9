using Alvaren.Models;

namespace Alvaren.ViewModels
{
    public class BilanTBTMViewModel : BaseViewModel
    {
        public Bilan Bilan { get; set; }

        /// <summary>
        /// Title is fixed. The bilan is stored as given, null included.
        /// </summary>
        public BilanTBTMViewModel(Bilan bilan)
        {
            Title = "Bilan";
            Bilan = bilan;
        }
    }
}

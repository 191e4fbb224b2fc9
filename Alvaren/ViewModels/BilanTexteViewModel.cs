using Alvaren.Models;

namespace Alvaren.ViewModels
{
    public class BilanTexteViewModel : BaseViewModel
    {
        public Bilan Bilan { get; set; }

        /// <summary>
        /// Title is fixed. The bilan is stored as given, null included.
        /// </summary>
        public BilanTexteViewModel(Bilan bilan)
        {
            Title = "Bilan";
            Bilan = bilan;
        }
    }
}

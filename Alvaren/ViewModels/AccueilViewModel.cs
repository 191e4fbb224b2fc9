namespace Alvaren.ViewModels
{
    /// <summary>
    /// Adds no state beyond the IsBusy and Title of BaseViewModel.
    /// </summary>
    public class AccueilViewModel : BaseViewModel
    {
        public AccueilViewModel(string mail)
        {
        }
    }
}

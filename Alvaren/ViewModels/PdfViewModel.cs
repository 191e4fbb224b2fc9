namespace Alvaren.ViewModels
{
    public class PdfViewModel : BaseViewModel
    {
        public string Uri { get; set; }

        /// <summary>
        /// Stores the uri string as given, with no parsing or checking here.
        /// </summary>
        public PdfViewModel(string uri)
        {
            Uri = uri;
        }
    }
}

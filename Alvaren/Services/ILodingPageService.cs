/*
 * Contract to set up, show and hide a loading page, optionally with a given ContentPage.
 */
using Xamarin.Forms;

namespace Alvaren.Services
{
    public interface ILodingPageService
    {
        void InitLoadingPage(ContentPage loadingIndicatorPage = null);

        void ShowLoadingPage();

        void HideLoadingPage();
    }
}

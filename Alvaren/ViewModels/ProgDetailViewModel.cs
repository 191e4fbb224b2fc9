/*
 * Builds the HTML shown for a single prestation from its comment, text, display block and
 * reference, appended in that order. The result is stored both in the prestation's HtmlText and,
 * through Prestation, in this model.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Alvaren.Models;
using Alvaren.Views;
using Newtonsoft.Json;

namespace Alvaren.ViewModels
{
    public class ProgDetailViewModel : BaseViewModel
    {

        public string htmlText = "";
        public Prestation Prestation { get; set; }

        public ProgDetailViewModel(Prestation prestation = null)
        {
            Title = prestation?.IFD_PrestaTitre;
            // With no prestation, Title is null, htmlText stays empty and Prestation remains null.
            if (prestation == null) return;

            if (prestation.IFD_PrestaComm != null && prestation.IFD_PrestaComm != "") { htmlText += prestation.IFD_PrestaComm + "\n"; }
            // Every backslash is removed from the text, so a text a\b becomes ab.
            if (prestation.IFD_Texte != null && prestation.IFD_Texte != "") { htmlText += prestation.IFD_Texte.Replace("\\", string.Empty) + "\n"; } else { htmlText += ""; }
            // Address, city and phone are only added when IFD_PrestaAffiche is non-empty; any null
            // part concatenates as empty text.
            if (prestation.IFD_PrestaAffiche != null && prestation.IFD_PrestaAffiche != "") { htmlText += "<div>" + prestation?.IFD_PrestaAffiche + "\n" + prestation?.IFD_Adresse + "\n" + prestation?.IFD_Ville + "\n" + prestation?.IFD_Tel + "</div>\n"; }
            if (prestation.IFD_PrestaRef != null && prestation.IFD_PrestaRef != "") { htmlText += "<div><strong><u>" + prestation?.IFD_PrestaRef + "</u></strong></div>"; }

            prestation.HtmlText = htmlText;
            Prestation = prestation;
        }
    }

    
}

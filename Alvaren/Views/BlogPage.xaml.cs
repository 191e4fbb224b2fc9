/*
 * Shows a page whose `Construction` element plays an animation each time the page appears.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvaren.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BlogPage : ContentPage
	{
        public BlogPage(string profil)
        {
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Each await waits for the step before it: fade in, grow to twice the size, then
            // shrink back.
            await Construction.FadeTo(1, 750, Easing.Linear);
            await Construction.ScaleTo(2, 1500, Easing.CubicInOut);
            await Construction.ScaleTo(1, 500, Easing.Linear);
        }
    }
}

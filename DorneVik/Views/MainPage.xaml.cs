/*
 * Landing page that receives its view model from its caller, binds to it, and sends taps to the
 * terms page or the login route.
 */
using DorneVik.ViewModels;
using System;

namespace DorneVik.Views
{
    public partial class MainPage
    {
        MainPageViewModel ViewModel { get; set; }

        System.Timers.Timer CarouselTimer { get; set; }

        public MainPage(MainPageViewModel viewModel)
        {
            ViewModel = viewModel;

            InitializeComponent();
            // Set after InitializeComponent so that bindings declared in XAML resolve against the
            // injected view model.
            BindingContext = viewModel;
        }

        private void RegistrationBtn_Clicked(object sender, EventArgs e)
        {
            // Registration begins at the terms page, pushed onto the current stack so that Back
            // returns here.
            Navigation.PushAsync(new TermsAndConditions());
        }

        private void LoginClicked(object sender, EventArgs e)
        {
            // The "//" prefix makes this an absolute Shell route, which replaces the navigation
            // stack.
            Shell.Current.GoToAsync("//LoginPage");
        }

        private void ClickedTermsAndConditions(object sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            Navigation.PushAsync(new TermsAndConditions());
        }
    }
}

using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class HomePage : ContentPage
{
    HomeViewModel viewModel;
    int num1;

    public HomePage(HomeViewModel homeViewModel)
    {
        BindingContext = viewModel = homeViewModel;
        InitializeComponent();
    }

    async void Button_Tapped(object sender, TappedEventArgs e)
    {
        // Opens search results with advanced mode switched on through the navigation parameter.
        await Shell.Current.GoToAsync(nameof(ProfileSearchResult), new Dictionary<string, object>
        {
            ["ShowAdvancedMode"] = true
        });
    }

    async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        viewModel.HandleProfileDetail(e);
    }

    void SelectFavorite_Tapped(object sender, TappedEventArgs e)
    {
        viewModel.HandleSelectFavorite(e.Parameter as Member);
    }

    async void RestrictedResetPasswordButton_Clicked(object sender, EventArgs e)
    {
        // Each click adds 20, so the fourth click reaches 80 and enters the lockout branch below.
        num1 += 20;
        Notes.Text = await viewModel.GetCaptchaNumber();
        if (num1 >= 80)
        {
            // On lockout the popup receives the reached count and the validate button is disabled.
            viewModel.Popup(num1);
            viewModel.captchaCount = 3;
            retryButton.IsEnabled = false;
            // The counter restarts from zero, so another four clicks are needed before lockout
            // runs again.
            num1 = 0;
        }
    }
}

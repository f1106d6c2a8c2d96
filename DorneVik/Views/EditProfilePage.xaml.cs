/*
 * Binds the profile edit page to EditProfileViewModel, reloads it each time the page appears, and
 * reports the result of a save in an alert.
 */
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class EditProfilePage : ContentPage
{
    public EditProfileViewModel ViewModel { get; }

    public EditProfilePage(EditProfileViewModel viewModel)
    {
        ViewModel = viewModel;
        // BindingContext is set before InitializeComponent, so the XAML bindings resolve against
        // the view model from the start.
        BindingContext = ViewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so coming back to the page loads the data again.
        ViewModel.Initialize();
    }

    private async void Save_Clicked(object sender, EventArgs e)
    {
        if (await ViewModel.SaveChanges())
        {
            // The alert is not awaited, so the handler ends as soon as it is shown.
            _ = DisplayAlert("Saved", "Your profile was saved.", "Ok");
        }
        else
        {
            _ = DisplayAlert("Failed", "Your profile could not be saved. Please check the details and try again.", "Ok");
        }
    }
}

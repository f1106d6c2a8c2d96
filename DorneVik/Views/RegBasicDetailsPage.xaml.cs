/*
 * The first registration step. It shares the singleton RegistrationViewModel with RegSendOtpPage,
 * prepares that view model's five step view models each time it appears, and moves on to the OTP
 * page.
 */
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class RegBasicDetailsPage : ContentPage
{
    public RegistrationViewModel ViewModel { get; }

    public RegBasicDetailsPage(RegistrationViewModel viewModel)
    {
        ViewModel = viewModel;
        BindingContext = ViewModel;
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Each Initialize starts only after the one before it finishes, in this fixed order.
        await ViewModel.RegBasicDetailsVM.Initialize();
        await ViewModel.RegFamilyDetailsVM.Initialize();
        await ViewModel.RegReligionDetailsVM.Initialize();
        await ViewModel.RegEducationOccInfo.Initialize();
        await ViewModel.RegHobbiesViewModel.Initialize();
    }

    private void Next_Clicked(object sender, EventArgs e)
    {
        // The // route is absolute, so Shell replaces the navigation stack instead of pushing the
        // OTP page onto it.
        Shell.Current.GoToAsync("//SendOtpPage");
    }
}

/*
 * The OTP and about-me step of registration, on the same RegistrationViewModel as
 * RegBasicDetailsPage. The member sends a code only when no profile already uses the number.
 * Completing registration saves the data and moves on to the photo step.
 */
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class RegSendOtpPage : ContentPage
{
    public RegistrationViewModel ViewModel { get; }

    public RegSendOtpPage(RegistrationViewModel viewModel)
    {
        ViewModel = viewModel;
        BindingContext = ViewModel;
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            // The OTP step view model is prepared before the about-me one.
            await ViewModel.RegOtpVerificationViewModel.Initialize();
            await ViewModel.RegAboutMeViewModel.Initialize();
        }
        catch (Exception)
        {
            // The about-me text is built from the earlier steps; with one left empty the member
            // writes it here.
        }
    }

    private async void SendOtp_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Checked first, so no code is sent to a number that already has a profile.
            if (await ViewModel.RegOtpVerificationViewModel.CheckIfProfileExists())
            {
                _ = DisplayAlert("Profile Exists", "A profile with this phone number already exists. Please login.", "Ok");
                return;
            }
            // false means sending failed, and the member stays on the page to try again.
            if (!await ViewModel.RegOtpVerificationViewModel.SendVerificationCodes())
            {
                _ = DisplayAlert("Error", "There was an error while sending OTP. Please try again.", "Ok");
            }
        }
        catch (Exception)
        {
            // Any exception from the check or the send is shown as missing phone code or number.
            _ = DisplayAlert("Missing Data", "Select phone code and enter mobile number.", "Ok");
        }
    }

    private async void CompleteRegistration_Clicked(object sender, EventArgs e)
    {
        // SaveBasicData decides whether registration moves on; on false the member stays here and
        // can correct the details.
        if (await ViewModel.SaveBasicData())
        {
            _ = Shell.Current.GoToAsync("//RegPhotosPage");
        }
        else
        {
            _ = DisplayAlert("Registration Failed", "Registration could not be completed. Please check all details and try again.", "Ok");
        }
    }
}

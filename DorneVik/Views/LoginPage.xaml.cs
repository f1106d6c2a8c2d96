/*
 * Code-behind for a phone login page: the send button validates input, checks that a profile
 * exists and then requests verification codes; the verify button checks remaining tries, verifies
 * the OTP and, on a verified status, lets RegistrationHelper choose the first screen. Errors
 * become alerts instead of propagating.
 */
using System.Net.Mail;
using System.Text;
using System.Timers;
using DorneVik.Helpers;
using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class LoginPage : ContentPage
{
    public LoginViewModel ViewModel { get; }
    public LoginPage(LoginViewModel viewModel)
	{
        ViewModel = viewModel;
        // The binding context is set before InitializeComponent, so bindings created from XAML see
        // the view model at once.
        this.BindingContext = ViewModel;
        InitializeComponent();
	}

    private async void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            // ValidateData has already shown its own alert, so the handler just stops.
            if (!ValidateData())
            {
                return;
            }
            if(await ViewModel.CheckIfProfileExists() == false)
            {
                // The alert and the navigation are started without awaiting either.
                _ = DisplayAlert("Profile Does Not Exists", "Profile with phone number does not exists.", "Ok");
                _ = Shell.Current.GoToAsync("//MainPage");
                return;
            }   
            else
            {
                // False covers both a failed send and a request still in progress, as the alert
                // text says.
                bool result = await ViewModel.SendVerificationCodes();
                if (result == false)
                {
                    _ = DisplayAlert("Error", "There was an error or previous request is still being processed. Please try again after few seconds","Ok");
                }
            }
        }
        catch (Exception)
        {
            _ = DisplayAlert("Error", "There was an error while sending OTP. Please try again.", "Ok");
        }
       
    }

    private bool ValidateData()
    {
        StringBuilder sb = new StringBuilder();

        if (ViewModel.PhoneCode == null)
        {
            // A newline is added only when a message is already present. If both checks fail, the
            // text is "Select Phone Code", a newline, then "Enter Valid Mobile No.".
            if (sb.Length != 0)
            {
                sb.AppendLine();
            }
            sb.Append("Select Phone Code");
        }

        if (phoneValidator.IsNotValid)
        {
            if (sb.Length != 0)
            {
                sb.AppendLine();
            }
            sb.Append("Enter Valid Mobile No.");
        }

        if (sb.Length > 0)
        {
            _ = DisplayAlert("Missing Data", sb.ToString(), "Ok");
            return false;
        }
        else
        {
            return true;
        }
    }

    private async void VerifyOtpEvent(object sender, EventArgs e)
    {
        // A count of zero or below blocks verification before any call is made.
        if (ViewModel.NoOfOtpVerification <= 0)
        {
            _ = DisplayAlert("Max tries reached", "You have reached maximum tries. Close app and try after some time.", "Ok");
            return;
        }
        try
        {
            var verifyResult = await ViewModel.VerifyOTPSentToPhone();
            // Any other status falls through with no message.
            if (verifyResult == OTPVerifyStatus.Verified || verifyResult == OTPVerifyStatus.EmailVerified) 
            {
                bool result = RegistrationHelper.SetInitialScreen();
                if (result == false)
                {
                    _ = DisplayAlert("Account not valid", "Sorry to inform that your account has been unregistered or suspended. Please send email to helpdesk@mail.example if you need any other information.", "Ok");
                }
            }
        }
        catch (Exception)
        {
            _ = DisplayAlert("Error while verifying", "There was an error while verifying OTP. Close app and try after some time.", "Ok");
        }
       

    }
    
    private async void ContentPage_Loaded(object sender, EventArgs e)
    {
    }
    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
        
        // Initialization runs on the thread pool and is not awaited, so the page can show before
        // it finishes, and its exceptions are not observed here.
        _ = Task.Run(async () =>
        {
            await ViewModel.Initialize();
        });
        
    }
}

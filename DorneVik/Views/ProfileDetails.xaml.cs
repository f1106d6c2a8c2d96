using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using MauiPopup;
using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class ProfileDetails : ContentPage
{
    ProfileDetailsDto profileDetailsDto;
    private ProfileDetailsViewModel ProfileDetailsViewModel { get; set; }
    private IServiceProvider ServiceProvider { get; set; }
    /// <summary>
    /// Keeps the service provider so the FullPhoto page can be resolved later, and sets the binding
    /// context before InitializeComponent so the XAML bindings are built against the view model.
    /// </summary>
    public ProfileDetails(ProfileDetailsViewModel profileDetailsViewModel, IServiceProvider serviceProvider)
	{
        this.ServiceProvider = serviceProvider;
		ProfileDetailsViewModel = profileDetailsViewModel;
		BindingContext = ProfileDetailsViewModel;
		InitializeComponent();
	}

    private void CloseButton_Clicked(object sender, EventArgs e)
    {
        // Removes this page from the navigation stack, wherever it sits in the stack.
        this.Navigation.RemovePage(this);
    }

    private async void SeeFullDetails_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Non-paid members get a confirmation prompt; choosing Ok drops this page and routes
            // to the Payment page under LoggedInPage, while Cancel does nothing.
            if (!this.ProfileDetailsViewModel.IsPaidMember)
            {
                if (await this.DisplayAlert("You are close to getting married", "Congratulations! You found your perfect match. Do you want to see contact details by becoming paid member ?", "Ok", "Cancel"))
				{
					Navigation.RemovePage(this);
                    Shell.Current.GoToAsync($"//LoggedInPage/Payment");
				}
            }
            else
            {
                // Paid members load the full details through the view model; any exception thrown
                // here ends in the generic error alert below.
                await ProfileDetailsViewModel.GetFullDetails();
            }
        }
        catch (Exception ex)
        {
            await this.DisplayAlert("Error",
                "Sorry! We could not fetch the details. Please try after sometime or contact customer support.",
                "Ok"
                );
        }
    }

    private async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // Full-size photos stay locked until this match has been paid for, so the alert is shown
        // and nothing opens.
        if (this.ProfileDetailsViewModel.NotPaidForThisMatch)
        {
            await this.DisplayAlert("Congratulations! You found your perfect match.", "You have to view full details before you can see full size pictures of member", "Ok");
            return;
        }
        FullPhoto fullPhoto = ServiceProvider.GetService<FullPhoto>();
        FullPhotoViewModel fullPhotoViewModel = new FullPhotoViewModel();
        // The photo list comes from the carousel's own binding context, not from the page's view
        // model.
        fullPhotoViewModel.ImgSrcs = (imagesCarousel.BindingContext as ProfileDetailsModel).Photos;
        fullPhoto.BindingContext = fullPhotoViewModel;
        this.Navigation.PushAsync(fullPhoto);
    }
}

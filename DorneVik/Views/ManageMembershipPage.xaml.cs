/*
 * Lets a user ask to unregister: the button handler checks that a reason was typed, sets the
 * shared view model's subject, asks it to create a ticket, then alerts on the outcome.
 */
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class ManageMembershipPage : ContentPage
{
	public CustomerSupportViewModel ViewModel { get; }

    public ManageMembershipPage(CustomerSupportViewModel viewModel)
	{
        ViewModel = viewModel;
        // The binding context is set before InitializeComponent, so XAML bindings resolve against
        // the injected view model.
        BindingContext = ViewModel;
		InitializeComponent();
	}

    private async void Button_Clicked(object? sender, EventArgs e)
    {
        // A null or empty reason stops here, before any ticket is requested.
        if (string.IsNullOrEmpty(reason.Text))
        {
            DisplayAlert("Reason Missing", "Please enter reason for un registering.","Ok");
            return;
        }
        ViewModel.Subject = "UnRegister";
        if(await ViewModel.CreateTicket())
        {
            DisplayAlert("Successfull", "Ticket was created successfully. Customer support will look into the request.", "Ok");
        }
        else
        {
            DisplayAlert("Failed", "Ticket could not be created successfully. Please call customer support.", "Ok");
        }
    }
}

/*
 * Code-behind for a support page that lets the user raise a ticket: the injected view model is the
 * binding source, and the button handler checks the bound subject and message before asking it to
 * create the ticket and reports the outcome.
 */
using System;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class CustomerSupport
{
    CustomerSupportViewModel ViewModel { get; set; }

    public CustomerSupport(CustomerSupportViewModel viewModel)
    {
        // Both references point to one instance, so values entered in bound fields are what the
        // click handler reads.
        BindingContext = ViewModel = viewModel;
        InitializeComponent();
    }

    async void Button_Clicked(System.Object sender, System.EventArgs e)
    {
        // A null or empty subject or message stops here, before any ticket request.
        if (string.IsNullOrEmpty(ViewModel.Subject) || string.IsNullOrEmpty(ViewModel.Message))
        {
            DisplayAlert("Subject/Message Missing", "Please enter subject and message for raising a ticket.", "Ok");
            return;
        }

        // A false result leads to the failure alert.
        if (await ViewModel.CreateTicket())
        {
            DisplayAlert("Successfull", "Ticket was created successfully. Customer support will look into the request.", "Ok");
        }
        else
        {
            DisplayAlert("Failed", "Ticket could not be created successfully. Please call customer support.", "Ok");
        }
    }
}

using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class PaymentsPage : ContentPage
{
    public PaymentsViewModel Viewmodel { get; }

    public PaymentsPage(PaymentsViewModel paymentsViewModel)
    {
        Viewmodel = paymentsViewModel;
        // Binding context is set before InitializeComponent so the XAML bindings resolve against
        // the view model when they are created; Initialize runs afterwards.
        BindingContext = Viewmodel;
        InitializeComponent();
        Viewmodel.Initialize();
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The tapped frame's binding context identifies the option; taps on anything not bound to
        // a PaidMemberOptionsDto are ignored.
        PaidMemberOptionsDto tappedItem = (sender as Frame).BindingContext as PaidMemberOptionsDto;
        if (tappedItem is not null)
        {
            if (Viewmodel.CurrentPaymentOption != tappedItem)
            {
                Viewmodel.CurrentPaymentOption = tappedItem;
            }
        }
    }

    private void OnCurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
    {
        // Keeps the view model's selection in step with the swiped item; a current item that is
        // not a PaidMemberOptionsDto sets the selection to null.
        if (Viewmodel.CurrentPaymentOption != e.CurrentItem as PaidMemberOptionsDto)
        {
            Viewmodel.CurrentPaymentOption = e.CurrentItem as PaidMemberOptionsDto;
        }
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        var paymetGateway = new PaymentGatewayPage();
        // Order creation waits until the gateway page has loaded, so the handler is attached
        // before the push.
        paymetGateway.Loaded += PaymentGatwayView_Loaded;

        // The push is not awaited; the order is created from the Loaded handler instead.
        _ = this.Navigation.PushAsync(paymetGateway);
    }

    private async void PaymentGatwayView_Loaded(object sender, EventArgs e)
    {
        var gatewayView = sender as PaymentGatewayPage;
        if (gatewayView is not null)
        {
            // One order per gateway page: a later load of the same page creates none.
            gatewayView.Loaded -= PaymentGatwayView_Loaded;
            // A null or empty order id means creation failed.
            var orderId = await Viewmodel.CreateNewOrder();
            if (!string.IsNullOrEmpty(orderId))
            {
                // Uses the amount of whichever option is selected when the order returns.
                gatewayView.SetSource(orderId, Viewmodel.CurrentPaymentOption.Amount);
            }
            else
            {
                _ = DisplayAlert("Could not create order", "There was an error creating order id. Please try after sometime.", "Ok");
            }
        }
    }

    protected override async void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        // Membership details are fetched again on every navigation to this page.
        await Viewmodel.GetMembershipDetails();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);
    }

    private void PaymentView_Loaded(object sender, EventArgs e)
    {
    }
}

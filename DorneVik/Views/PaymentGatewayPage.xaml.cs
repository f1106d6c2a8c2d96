/*
 * Shows a payment web page for an order: SetSource stores the order id and amount and loads a
 * gateway URL built from them; each finished navigation scrolls to the top and, once the URL
 * signals success, removes this page from the navigation stack.
 */
using DorneVik.Constants;

namespace DorneVik.Views;

public partial class PaymentGatewayPage : ContentPage
{
    public string OrderId { get; set; }
    public decimal Amount { get; set; }
    public PaymentGatewayPage()
    {
        InitializeComponent();
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }

    public void SetSource(string orderId, decimal amount)
    {
        OrderId = orderId;
        Amount = amount;
        // The amount is written with a point as decimal separator, whatever the device's region.
        string url = Constants.Constants.PGUrl + $"?orderid={OrderId}&amount={Amount.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
        WebViewControl.Source = url;
    }

    private async void Browser_NavigationCompleted(object sender, WebNavigatedEventArgs e)
    {
        await scrollView.ScrollToAsync(0, 0, false);
       
        // The match is by substring, so the marker anywhere in the URL, path or query, counts as
        // success.
        if (e != null && !string.IsNullOrEmpty(e.Url) && e.Url.Contains("PaymentSuccessful"))
        {
            Thread.Sleep(2000);
            Navigation.RemovePage(this);
        }
    }
}

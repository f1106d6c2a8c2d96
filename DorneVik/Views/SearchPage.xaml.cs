/*
 * Code-behind for a MAUI search page. It binds the injected search view model, initializes it, and
 * forwards scroll-threshold and search-button events to it. Tapping a result opens a profile
 * details page resolved from the service provider, unless a page for that member is already on the
 * navigation stack.
 */
using Microsoft.Extensions.DependencyInjection;
using DorneVik.Converters;
using DorneVik.CustomControls;
using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class SearchPage : ContentPage
{
    private SearchViewmodel Viewmodel { get; set; }

    private readonly IServiceProvider ServiceProivider;
    public SearchPage(SearchViewmodel viewModel, IServiceProvider serviceProvider)
    {
        Viewmodel = viewModel;
        ServiceProivider= serviceProvider;
        // BindingContext is set before InitializeComponent, so XAML bindings find the view model
        // when they are created.
        BindingContext = Viewmodel;
        InitializeComponent();

        viewModel.Initialize();
    }

    private async void ThresholdReachedEvent(object sender, EventArgs e)
    {
        await Viewmodel.ThresholdReachedCommandHandler();
    }

    private void recommendedCarousel_Scrolled(object sender, ItemsViewScrolledEventArgs e)
    {
       
    }
    private void recommendedCarousel_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The sender must be a Grid bound to a ProfileMinDetailsModel; any other sender leaves
        // item null.
        var item = (sender as Grid).BindingContext as ProfileMinDetailsModel;
     
        var IsPageInStack = false;

        // Ids are compared as strings, so ProfileId "123" matches MemberId 123 and the tap is
        // ignored.
        foreach (var page in Navigation.NavigationStack)
        {
            if (page != null && page.BindingContext != null && page.BindingContext is ProfileDetailsViewModel)
            {
                var model = page.BindingContext as ProfileDetailsViewModel;
                if (model != null && !string.IsNullOrEmpty(model.ProfileId) && model.ProfileId.ToString() == item.MemberId.ToString())
                {
                    IsPageInStack = true;
                    break;
                }
            }
        }

        if(IsPageInStack) return;

        var queryattribute = new Dictionary<string, object>();
        queryattribute.Add("profileId", item.MemberId);
        // Query attributes go straight to the resolved page's view model, then the page is pushed
        // without awaiting.
        var profileDetailsPage = ServiceProivider.GetService<ProfileDetails>();
        (profileDetailsPage.BindingContext as ProfileDetailsViewModel).ApplyQueryAttributes(queryattribute);
        Navigation.PushAsync(profileDetailsPage);
    }

    private bool ValidateData()
    {
        var message = new System.Text.StringBuilder();


        // Either a MemberId or a caste is required, and a MemberId must also pass nameValidator.
        // Because of else-if, at most one message is collected.
        if (string.IsNullOrEmpty(Viewmodel.MemberId) && Viewmodel.SelectedCaste == null)
        {
            message.Append("Enter MemberId or Select Caste");
        }
        else if (!string.IsNullOrEmpty(Viewmodel.MemberId) && nameValidator.IsNotValid)
        {
            message.Append("Entered MemberId is not valid");
        }

        if (message.Length > 0)
        {
            // The alert is not awaited; false is returned at once.
            DisplayAlert("Invalid Search Criteria", message.ToString(), "Ok");
            return false;
        }
        return true;
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        if (!ValidateData())
            return;
        await Viewmodel.SearchForMatches();
    }
}

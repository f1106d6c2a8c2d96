/*
 * Holds the home page's tap handlers and the code that builds the recommended match card as a view
 * tree. The cards are built from bindings and data triggers. Every tap that opens a profile reads
 * the member id from the tapped view's binding context and passes it to OpenProfileDetails. That
 * method takes the details page from the service provider, gives it the id and pushes it. The
 * nested card builders keep a reference to the page and are wrapped by the two Load methods.
 */
using Microsoft.Maui.Controls.Shapes;
using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views;

public partial class HomePage : ContentPage
{
    HomePageViewModel viewModel;
    readonly IServiceProvider serviceProvider;

    public HomePage(HomePageViewModel homeViewModel, IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider;
        // The same view model is kept in the viewModel field, which SelectFavorite_Tapped uses to
        // shortlist a member.
        BindingContext = viewModel = homeViewModel;
        InitializeComponent();
    }

    async void Button_Tapped(object sender, TappedEventArgs e)
    {
        // Navigates to the search page by route name, passing ShowAdvancedMode = true as a query
        // parameter.
        await Shell.Current.GoToAsync(nameof(SearchPage), new Dictionary<string, object>
        {
            ["ShowAdvancedMode"] = true
        });
    }

    async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The sender's BindingContext is the card's item. A null sender, an item of another type
        // or a missing id all yield null, which OpenProfileDetails ignores.
        OpenProfileDetails(((sender as BindableObject)?.BindingContext as ProfileMinDetailsModel)?.MemberId);
    }

    void SelectFavorite_Tapped(object sender, TappedEventArgs e)
    {
        if ((sender as BindableObject)?.BindingContext is ProfileMinDetailsModel member)
        {
            // Shortlisting is left to the view model. The card's Like or Liked toggle follows the
            // item's IsShortListed value through triggers.
            viewModel.ShortListProfile(member);
        }
    }

    void Shortlisted_Tapped(object sender, TappedEventArgs e)
    {
        OpenProfileDetails(((sender as BindableObject)?.BindingContext as ShortListedMatchModel)?.MemberId);
    }

    void Viewed_Tapped(object sender, TappedEventArgs e)
    {
        OpenProfileDetails(((sender as BindableObject)?.BindingContext as ViewedMatchesModel)?.MemberId);
    }

    /// <summary>
    /// Opens the member's details as the search page's card does: the page comes from DI and gets
    /// the profile id by hand, since it is pushed rather than routed.
    /// </summary>
    void OpenProfileDetails(string memberId)
    {
        // A null or empty id ends here, so a tap on an item without an id does nothing.
        if (string.IsNullOrEmpty(memberId))
        {
            return;
        }
        var page = serviceProvider.GetService<ProfileDetails>();
        (page.BindingContext as ProfileDetailsViewModel).ApplyQueryAttributes(new Dictionary<string, object> { ["profileId"] = memberId });
        Navigation.PushAsync(page);
    }

    /// <summary>
    /// Each call creates a new card builder bound to this page.
    /// </summary>
    object LoadShortListedByMatchTemplate() => new ShortListedByMatchCard(this).LoadDataTemplate();

    object LoadViewedMatchTemplate() => new ViewedMatchCard(this).LoadDataTemplate();

    private sealed partial class ShortListedByMatchCard
    {
        /// <summary>
        /// Gives the card builder access to its page.
        /// </summary>
        readonly HomePage root;

        internal ShortListedByMatchCard(HomePage root) => this.root = root;
    }

    private sealed partial class ViewedMatchCard
    {
        readonly HomePage root;

        internal ViewedMatchCard(HomePage root) => this.root = root;
    }

    /// <summary>
    /// The recommended match card: photo (blurred until it may be shown) and watermark on the left,
    /// the member's details and the Like / Liked toggle on the right, a gold border for a paying
    /// member. A tap on the card opens the profile; a tap on Like toggles the shortlist.
    /// </summary>
    object LoadRecommendedMatchTemplate()
    {
        Style profileLabel = (Style)Application.Current.Resources["ProfileLabel"];

        Label DetailLabel(string path, string format, IValueConverter converter = null)
        {
            var label = new Label { Style = profileLabel };
            // The format wraps the bound value. For example, Age 28 with ", {0} Yrs" shows ", 28
            // Yrs".
            label.SetBinding(Label.TextProperty, new Binding(path, converter: converter, stringFormat: format));
            return label;
        }

        HorizontalStackLayout Row(params View[] views)
        {
            var row = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.Center };
            foreach (var view in views)
                row.Children.Add(view);
            return row;
        }

        // Sets the property to the value while the bound flag is true.
        T When<T>(T element, string path, BindableProperty property, object value) where T : VisualElement
        {
            // A DataTrigger applies its setter only while the bound value equals true, and it
            // restores the element's own value when the bound value turns false.
            var trigger = new DataTrigger(typeof(T)) { Binding = new Binding(path), Value = true };
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            element.Triggers.Add(trigger);
            return element;
        }

        HorizontalStackLayout LikeToggle(string image, string text, bool shortListed)
        {
            // Each toggle starts visible when shortListed is false and switches when IsShortListed
            // is true. Like is shown while IsShortListed is false and Liked while it is true, so
            // only one of the two shows at a time.
            var toggle = Row(
                When(new Image { Source = image, Aspect = Aspect.AspectFit, HeightRequest = 16, WidthRequest = 18, IsVisible = !shortListed }, "IsShortListed", IsVisibleProperty, shortListed),
                When(new Label { Text = text, Style = profileLabel, Margin = new Thickness(5), VerticalTextAlignment = TextAlignment.Center, IsVisible = !shortListed }, "IsShortListed", IsVisibleProperty, shortListed));
            var tap = new TapGestureRecognizer();
            // Both toggles share this handler, so a tap on Liked also goes to ShortListProfile.
            tap.Tapped += SelectFavorite_Tapped;
            toggle.GestureRecognizers.Add(tap);
            return toggle;
        }

        var photo = new Image { Aspect = Aspect.AspectFill, HeightRequest = 160, VerticalOptions = LayoutOptions.Start };
        // Only the first photo's bytes are shown, converted by the page's
        // ByteArrayToImageSourceConverter resource.
        photo.SetBinding(Image.SourceProperty, new Binding("Photos[0].ImageBytes", BindingMode.OneWay, (IValueConverter)Resources["ByteArrayToImageSourceConverter"]));
        // The blur overlay is visible by default and hides once ShowProfilePic is true. The
        // watermark is added last, so it draws over the photo and the blur.
        var photoGrid = new Grid
        {
            photo,
            When(new Image { Source = "blur.png", Aspect = Aspect.AspectFill, HeightRequest = 180, VerticalOptions = LayoutOptions.Start, Opacity = 0.6 }, "ShowProfilePic", IsVisibleProperty, false),
            new Image { Source = "watermark.png", HeightRequest = 160, VerticalOptions = LayoutOptions.Start, Aspect = Aspect.AspectFit }
        };

        var details = new VerticalStackLayout { Margin = new Thickness(3, 0, 0, 0) };
        // MemberId is shown through the encoderConv converter.
        var memberId = DetailLabel("MemberId", null, (IValueConverter)Resources["encoderConv"]);
        memberId.FontFamily = "MontserratSemibold";
        details.Children.Add(Row(memberId, DetailLabel("Age", ", {0} Yrs"), DetailLabel("MaritalStatus", ", {0}")));
        details.Children.Add(Row(DetailLabel("Caste", " {0}")));
        details.Children.Add(Row(DetailLabel("Height", "{0}"), DetailLabel("AnnualIncome", ", {0}")));
        details.Children.Add(Row(DetailLabel("Education", "{0}")));
        details.Children.Add(Row(DetailLabel("Occupation", "{0}")));
        var likes = Row(LikeToggle("like.png", "Like", false), LikeToggle("liked.png", "Liked", true));
        likes.Margin = new Thickness(5, 20, 5, 5);
        details.Children.Add(likes);
        var detailsGrid = new Grid { VerticalOptions = LayoutOptions.Start, HeightRequest = 160 };
        detailsGrid.Children.Add(details);
        // The details go in column 1, and photoGrid stays in the default column 0.
        Grid.SetColumn(detailsGrid, 1);

        // Star widths of 0.5 and 0.6 give the photo 5/11 of the card's width and the details 6/11.
        var card = new Grid
        {
            ColumnDefinitions = { new ColumnDefinition(new GridLength(0.5, GridUnitType.Star)), new ColumnDefinition(new GridLength(0.6, GridUnitType.Star)) },
        };
        // A tap anywhere on the card opens the profile. The Like toggle has its own recognizer for
        // shortlisting.
        var open = new TapGestureRecognizer();
        open.Tapped += TapGestureRecognizer_Tapped;
        card.GestureRecognizers.Add(open);
        card.Children.Add(photoGrid);
        card.Children.Add(detailsGrid);

        var border = new Border { Stroke = Colors.Gray, WidthRequest = 320, HeightRequest = 160, Padding = new Thickness(3), Content = card };
        // A paying member gets a Goldenrod stroke of thickness 5 in place of the gray border.
        var paid = new DataTrigger(typeof(Border)) { Binding = new Binding("IsPaidMember"), Value = true };
        paid.Setters.Add(new Setter { Property = Border.StrokeProperty, Value = Colors.Goldenrod });
        paid.Setters.Add(new Setter { Property = Border.StrokeThicknessProperty, Value = 5d });
        border.Triggers.Add(paid);
        return border;
    }
}

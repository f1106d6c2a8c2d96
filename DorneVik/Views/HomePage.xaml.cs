/*
 * Builds the home screen in code as a scrolling grid of three horizontal card lists: recommended
 * matches, likes received and viewed matches. Each list has a title showing a count and a busy
 * indicator. Both are bound by property name to the view model, so the page's binding context must
 * expose those properties. Each time the page appears, it asks the view model to initialize. When
 * the recommended list nears its end, the page asks the view model for more items.
 */
using CommunityToolkit.Maui.Converters;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using DorneVik.Converters;
using DorneVik.Interfaces;
using DorneVik.Models;
using DorneVik.ViewModels;

namespace DorneVik.Views
{
    public partial class HomePage : ContentPage, INotifyPropertyChanged
    {

        private HomePage homePage;
        /// <summary>
        /// Only this list has a handler for its remaining-items threshold, so it is the only one
        /// that asks for more data while scrolling.
        /// </summary>
        private CollectionView recommendedMatches;
        private CollectionView shortListedByMatches;
        private CollectionView viewedMatches;


        /// <summary>
        /// The outer grid puts the sections in rows 1, 3 and 5. Row 0 has zero height, and rows 2
        /// and 4 are 20-unit gaps, so the three cards are separated by 40 units of spacing in
        /// total.
        /// </summary>
        private void InitializeComponent()
        {
            homePage = this;

            Resources = new ResourceDictionary
            {
                { "ByteArrayToImageSourceConverter", new ByteArrayToImageSourceConverter() },
                { "encoderConv", new MemberIdEncoderConv() }
            };

            Appearing += ContentPage_Appearing;
            Disappearing += ContentPage_Disappearing;
            Loaded += Page_Loaded;
            SetValue(FlyoutItem.IsVisibleProperty, true);

            var titleView = new ShellTitleViewCtrl();
            titleView.SetValue(ShellTitleViewCtrl.TextToShowProperty, "Home");
            Shell.SetTitleView(this, titleView);

            var mainGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(0)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(20)),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(20)),
                    new RowDefinition(GridLength.Auto)
                },
                BackgroundColor = (Color)Application.Current.Resources["Background"]
            };

            // Recommended matches
            var recommendedSection = new Grid();
            Grid.SetRow(recommendedSection, 1);

            var recommendedLoadingIndicator = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["Tertiary"],
                ZIndex = 1,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                WidthRequest = 50
            };
            recommendedLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(HomePageViewModel.LoadingDataFromServer));
            Grid.SetRowSpan(recommendedLoadingIndicator, 3);
            recommendedSection.Children.Add(recommendedLoadingIndicator);

            var recommendedCard = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(180))
                },
                BackgroundColor = Colors.White,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(recommendedCard, 1);

            var recommendedTitle = new Label
            {
                Style = (Style)Application.Current.Resources["ProfileLabel"],
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratBold",
                FontSize = 16
            };
            recommendedTitle.SetBinding(Label.TextProperty, new Binding(nameof(HomePageViewModel.ProfilesCount), stringFormat: "Recommended Matches ({0})"));
            recommendedCard.Children.Add(recommendedTitle);

            var recommendedListHolder = new Grid
            {
                Margin = new Thickness(5)
            };
            Grid.SetRow(recommendedListHolder, 1);

            recommendedMatches = new CollectionView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                RemainingItemsThreshold = 1,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                EmptyView = "Please wait while we are loading matches for you",
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 10,
                    SnapPointsType = SnapPointsType.MandatorySingle,
                    SnapPointsAlignment = SnapPointsAlignment.Center
                },
                ItemTemplate = new DataTemplate(LoadRecommendedMatchTemplate)
            };
            recommendedMatches.SetBinding(ItemsView.ItemsSourceProperty, nameof(HomePageViewModel.RecommendedProfiles));
            recommendedMatches.RemainingItemsThresholdReached += ThresholdReachedEvent;
            recommendedMatches.Scrolled += recommendedCarousel_Scrolled;
            recommendedMatches.Loaded += recommendedCarousel_Loaded;

            recommendedListHolder.Children.Add(recommendedMatches);
            recommendedCard.Children.Add(recommendedListHolder);
            recommendedSection.Children.Add(recommendedCard);
            mainGrid.Children.Add(recommendedSection);

            // Members who liked the profile
            var shortListedBySection = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(180))
                },
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Colors.White
            };
            Grid.SetRow(shortListedBySection, 3);

            var shortListedByLoadingIndicator = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["Tertiary"],
                ZIndex = 1,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                WidthRequest = 50
            };
            shortListedByLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(HomePageViewModel.LoadingShortListByDataFromServer));
            shortListedBySection.Children.Add(shortListedByLoadingIndicator);

            var shortListedByTitle = new Label
            {
                FontSize = 16,
                Style = (Style)Application.Current.Resources["ProfileLabel"],
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratBold"
            };
            shortListedByTitle.SetBinding(Label.TextProperty, new Binding(nameof(HomePageViewModel.ShortListedByMatchesCount), stringFormat: " Likes Received ({0})"));
            shortListedBySection.Children.Add(shortListedByTitle);

            shortListedByMatches = new CollectionView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                EmptyView = "Loading members who liked your profile",
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 10,
                    SnapPointsType = SnapPointsType.MandatorySingle,
                    SnapPointsAlignment = SnapPointsAlignment.Center
                },
                ItemTemplate = new DataTemplate(LoadShortListedByMatchTemplate)
            };
            Grid.SetRow(shortListedByMatches, 1);
            shortListedByMatches.SetBinding(ItemsView.ItemsSourceProperty, nameof(HomePageViewModel.ShortListedByProfiles));

            shortListedBySection.Children.Add(shortListedByMatches);
            mainGrid.Children.Add(shortListedBySection);

            // Viewed matches
            var viewedSection = new Grid
            {
                BackgroundColor = Colors.White,
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(180))
                },
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(viewedSection, 5);

            var viewedLoadingIndicator = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["Tertiary"],
                ZIndex = 1,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 50,
                WidthRequest = 50
            };
            viewedLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(HomePageViewModel.LoadingProfilesViewedFromServer));
            viewedSection.Children.Add(viewedLoadingIndicator);

            var viewedTitle = new Label
            {
                FontSize = 16,
                Style = (Style)Application.Current.Resources["ProfileLabel"],
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratBold"
            };
            viewedTitle.SetBinding(Label.TextProperty, new Binding(nameof(HomePageViewModel.ViewedMatchesCount), stringFormat: "Viewed Matches ({0})"));
            viewedSection.Children.Add(viewedTitle);

            var viewedListHolder = new Grid
            {
                Margin = new Thickness(5)
            };
            Grid.SetRow(viewedListHolder, 1);

            viewedMatches = new CollectionView
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Always,
                RemainingItemsThreshold = 1,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                EmptyView = "Loading Viewed Matches",
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 10,
                    SnapPointsType = SnapPointsType.MandatorySingle,
                    SnapPointsAlignment = SnapPointsAlignment.Center
                },
                ItemTemplate = new DataTemplate(LoadViewedMatchTemplate)
            };
            viewedMatches.SetBinding(ItemsView.ItemsSourceProperty, nameof(HomePageViewModel.ViewedMatchesProfiles));

            viewedListHolder.Children.Add(viewedMatches);
            viewedSection.Children.Add(viewedListHolder);
            mainGrid.Children.Add(viewedSection);

            Content = new ScrollView
            {
                Content = mainGrid
            };
        }


        private void tabControl_SelectedIndexChanged(object? sender, EventArgs e)
        {
        }




        private void recommendedCarousel_Scrolled(object? sender, ItemsViewScrolledEventArgs e)
        {
        }

        /// <summary>
        /// With RemainingItemsThreshold set to 1, this fires once the last item comes into view.
        /// </summary>
        private async void ThresholdReachedEvent(object? sender, EventArgs e)
        {
            // The view model fetches the next page until the list holds the total the server
            // reported.
            await viewModel.ThresholdReachedCommandHandler();
        }
        private void MessageButton_Clicked(object? sender, EventArgs e)
        {

        }

        private async void ContentPage_Appearing(object? sender, EventArgs e)
        {
            // No flag prevents this from running again, so it repeats on every appearance,
            // including on return from another page.
            await viewModel.Initialize();
        }

        private void ContentPage_Disappearing(object? sender, EventArgs e)
        {

        }

        private void recommendedCarousel_Loaded(object? sender, EventArgs e)
        {
        }

        private void Page_Loaded(object? sender, EventArgs e)
        {
        }



        private void matchEdgeTapGestureRecognizer_Tapped(object? sender, EventArgs e)
        {
        }

        private void today_matches_Click(object? sender, EventArgs e)
        {
        }

        private void mostRecentMatches_Click(object? sender, EventArgs e)
        {
        }

        private void favourite_matches_Click(object? sender, EventArgs e)
        {
        }

        private void profilesViewed_Click(object? sender, EventArgs e)
        {
        }

        private void LookingForYourPartnerHand_Clicked(object? sender, EventArgs e)
        {
        }

        private void someoneElseWhoWillBringInNewPerspective_Clicked(object? sender, EventArgs e)
        {
        }

        private void turnMatchMakingOnOfSwitch_StateChanged(object? sender, EventArgs e)
        {
        }

        private void shortListedByMatchesCarousel_Scrolled(object? sender, ItemsViewScrolledEventArgs e)
        {

        }

        private void closeLoadingProfileNamePopup_Clicked(object? sender, EventArgs e)
        {
        }

        private void Page_Disappearing(object? sender, EventArgs e)
        {
        }


    }

}

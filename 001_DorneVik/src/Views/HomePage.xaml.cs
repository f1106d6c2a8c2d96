using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Core.Primitives;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using DorneVik.Converters;
using DorneVik.Interfaces;
using DorneVik.Models.Common_Content;
using DorneVik.Models.Member_Result_DataContent;
using DorneVik.Models.Member_Result_DataContent.MatchProfileDisplay;
using DorneVik.Models.Member_Result_DataContent.MemberVisitor;
using DorneVik.Models.Results;
using DorneVik.Resources;
using DorneVik.Resources.TestValues;
using DorneVik.Services;
using DorneVik.Services.MemberActionsOnService;
using DorneVik.Services.Utilities;
using DorneVik.Views.Utilities;
using DorneVik.Views.Virtuals;

namespace DorneVik.Views
{
    public partial class HomePage : ContentPage, INotifyPropertyChanged
    {

        DorneVikClient dorneVikClient;
        int suggestedProfilesPageNumber = 1;
        private ObservableCollection<MemberSnapshot> recommendedProfiles = new ObservableCollection<MemberSnapshot>();
        private ObservableCollection<MemberSnapshot> shortListedByProfiles = new ObservableCollection<MemberSnapshot>();
        private ObservableCollection<MemberSnapshot> viewedMatchesProfiles = new ObservableCollection<MemberSnapshot>();

        private HomePage homePage;
        private CollectionView recommendedMatches;
        private CollectionView shortListedByMatches;
        private CollectionView viewedMatches;


        /// <summary>
        /// The value is kept in Preferences rather than in a field, so it survives app restarts and
        /// defaults to true when nothing has been stored.
        /// </summary>
        public bool IsNewUser
        {
            get
            {
                return Preferences.Get(AppConstants.IsFirstTimeUser, true);
            }
            set
            {
                if (Preferences.Get(AppConstants.IsFirstTimeUser, true) != value)
                {
                    Preferences.Set(AppConstants.IsFirstTimeUser, value);
                    OnPropertyChanged();
                }
            }
        }

        private bool _loadingDataFromServer = false;
        /// <summary>
        /// The three loading flags raise no change notification, so the bound activity indicators
        /// do not see changes made after binding.
        /// </summary>
        public bool LoadingDataFromServer
        {
            get
            {
                return _loadingDataFromServer;
            }
            set
            {
                if (_loadingDataFromServer != value)
                {
                    _loadingDataFromServer = value;
                }
            }
        }


        private bool _loadingShortListByDataFromServer = false;
        public bool LoadingShortListByDataFromServer
        {
            get
            {
                return _loadingShortListByDataFromServer;
            }
            set
            {
                if (_loadingShortListByDataFromServer != value)
                {
                    _loadingShortListByDataFromServer = value;
                }
            }
        }



        private bool _loadingProfilesViewedFromServer = false;
        public bool LoadingProfilesViewedFromServer
        {
            get
            {
                return _loadingProfilesViewedFromServer;
            }
            set
            {
                if (_loadingProfilesViewedFromServer != value)
                {
                    _loadingProfilesViewedFromServer = value;
                }
            }
        }


        /// <summary>
        /// Replacing any of these collections raises no notification, so the bound CollectionView
        /// keeps showing the old instance. Add to the existing collection instead.
        /// </summary>
        public ObservableCollection<MemberSnapshot> ViewedMatchesProfiles
        {
            get { return viewedMatchesProfiles; }
            set
            {
                viewedMatchesProfiles = value;
            }
        }


        public ObservableCollection<MemberSnapshot> ShortListedByProfiles
        {
            get { return shortListedByProfiles; }
            set
            {
                shortListedByProfiles = value;
            }
        }


        public ObservableCollection<MemberSnapshot> RecommendedProfiles
        {
            get { return recommendedProfiles; }
            set
            {
                recommendedProfiles = value;
            }
        }


        private string _viewedMatchesCount = AppConstants.DefaultViewsMatchCountText;
        public string ViewedMatchesCount
        {
            get
            {
                return _viewedMatchesCount;
            }

            set
            {
                if (_viewedMatchesCount != value)
                {
                    _viewedMatchesCount = value;
                    OnPropertyChanged();
                }
            }
        }





        private string _shortListedByMatchesCount = AppConstants.DefaultShortListByMatchCountText;
        public string ShortListedByMatchesCount
        {
            get
            {
                return _shortListedByMatchesCount;
            }

            set
            {
                if (_shortListedByMatchesCount != value)
                {
                    _shortListedByMatchesCount = value;
                    OnPropertyChanged();
                }
            }
        }

        private string _matchCountText = AppConstants.DefaultRecommendedMatchCountText;
        public string ProfilesCount
        {
            get
            {
                return _matchCountText;
            }

            set
            {
                if (_matchCountText != value)
                {
                    _matchCountText = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The page is its own binding context, and every binding set up in InitializeComponent
        /// resolves against the properties of this class.
        /// </summary>
        public HomePage(DorneVikClient dorneVikClient)
        {
            InitializeComponent();
            this.dorneVikClient = dorneVikClient;
            this.BindingContext = this;
        }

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
            recommendedLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(LoadingDataFromServer));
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
            recommendedTitle.SetBinding(Label.TextProperty, new Binding(nameof(ProfilesCount), stringFormat: "Recommended Matches ({0})"));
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
            recommendedMatches.SetBinding(ItemsView.ItemsSourceProperty, nameof(RecommendedProfiles));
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
            shortListedByLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(LoadingShortListByDataFromServer));
            shortListedBySection.Children.Add(shortListedByLoadingIndicator);

            var shortListedByTitle = new Label
            {
                FontSize = 16,
                Style = (Style)Application.Current.Resources["ProfileLabel"],
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratBold"
            };
            shortListedByTitle.SetBinding(Label.TextProperty, new Binding(nameof(ShortListedByMatchesCount), stringFormat: " Likes Received ({0})"));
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
            shortListedByMatches.SetBinding(ItemsView.ItemsSourceProperty, nameof(ShortListedByProfiles));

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
            viewedLoadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(LoadingProfilesViewedFromServer));
            viewedSection.Children.Add(viewedLoadingIndicator);

            var viewedTitle = new Label
            {
                FontSize = 16,
                Style = (Style)Application.Current.Resources["ProfileLabel"],
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratBold"
            };
            viewedTitle.SetBinding(Label.TextProperty, new Binding(nameof(ViewedMatchesCount), stringFormat: "Viewed Matches ({0})"));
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
            viewedMatches.SetBinding(ItemsView.ItemsSourceProperty, nameof(ViewedMatchesProfiles));

            viewedListHolder.Children.Add(viewedMatches);
            viewedSection.Children.Add(viewedListHolder);
            mainGrid.Children.Add(viewedSection);

            Content = new ScrollView
            {
                Content = mainGrid
            };
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // OnSizeAllocated runs on every layout pass, so the connectivity handler is removed
            // before it is added again to keep exactly one subscription. Each pass also triggers a
            // connectivity check and with it a recommended-profiles load.
            if (width != -1 && height != -1)
            {
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                // Together with Page_Loaded and the connectivity event, this is one of several
                // paths that can start LoadRecommendedProfiles; nothing here stops two loads from
                // overlapping.
                CheckConnectivity();
                // The returned task is not awaited, so an exception thrown inside it is not
                // observed here.
                SetHomePageMessageText();
            }
        }

        private void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
        {
            CheckConnectivity();
        }

        private void CheckConnectivity()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                LoadRecommendedProfiles();
            }
        }

        /// <summary>
        /// A user with no saved visited users is treated as new. IsNewUser writes to Preferences
        /// only when the value changes, so repeated calls cause no extra change notifications.
        /// </summary>
        private async Task SetHomePageMessageText()
        {
            // The service provider comes from a newly built app rather than from this page's
            // constructor.
            var depencencyService = MauiProgram.CreateMauiApp().Services;
            var storageService = depencencyService.GetService(typeof(IStorageService)) as IStorageService;
            var vistiedUsers = storageService.GetSavedVisitedUsers(CurrentAccount.Id);
            if (vistiedUsers.Count == 0)
            {
                IsNewUser = true;
            }
            else
            {
                IsNewUser = false;
            }
        }

        private void tabControl_SelectedIndexChanged(object? sender, EventArgs e)
        {
        }



        #region Lazy Loading

        /// <summary>
        /// This is the page size sent to SuggestMatches; LoadRecommendedProfiles compares the
        /// server's page size with it to detect the last page.
        /// </summary>
        int suggestedProfileCount = 15;

        async void LoadRecommendedProfiles()
        {
            try
            {

                CoreMatchSearchResultSet matchResultSet = await dorneVikClient.SuggestMatches(suggestedProfilesPageNumber, suggestedProfileCount);
                // The next page number comes from the server's reported page, not a local counter,
                // so a server that repeats a page number makes the next request fetch that page
                // again.
                suggestedProfilesPageNumber = matchResultSet.PageNumber + 1;

                if (matchResultSet != null)
                {
                    if (matchResultSet.MinimalSearchInfo != null)
                    {
                        foreach (var match in matchResultSet.MinimalSearchInfo)
                        {
                            recommendedProfiles.Add(match);
                        }
                    }

                    // RemainingItemsThreshold doubles as the paging state: 1 means another page
                    // may be requested, 0 means a load has finished and no new request is armed,
                    // and -1 means the list is exhausted or failed. ThresholdReachedEvent only
                    // requests more when it reads 1.
                    recommendedMatches.RemainingItemsThreshold = 0;
                    recommendedMatches.EmptyView = null;
                    ProfilesCount = matchResultSet.ClientDisplayMatchCount;
                    // The membership-tier card is looked up by its reserved profile id so that
                    // repeated page loads do not add it more than once.
                    Predicate<MemberSnapshot> predicate = match => match.Id == AppConstants.DownGradeMessageCardProfileId;
                    if (!recommendedProfiles.Contains(predicate))
                    {
                        AddMemberShipTierInfoProfile(recommendedProfiles);
                    }
                    // A page shorter than the requested 15 profiles is taken as the last one;
                    // setting the threshold to -1 stops further paging for the rest of this page's
                    // life.
                    if (matchResultSet.CalculatedPageSize < suggestedProfileCount)
                    {
                        recommendedMatches.RemainingItemsThreshold = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                recommendedMatches.EmptyView = AppConstants.NoProfilesMessage;
                recommendedMatches.RemainingItemsThreshold = -1;
                ProfilesCount = AppConstants.DefaultRecommendedMatchCountText;
            }
            LoadingDataFromServer = false;
        }

        private void AddMemberShipTierInfoProfile(ObservableCollection<MemberSnapshot> profiles)
        {
            try
            {
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }
        }



        int suggestedShortListByPageIndex = 1;
        async void LoadShortListedByProfiles()
        {
            try
            {

                CoreMatchSearchResultSet suggestedMatchesSetResult = await dorneVikClient.GetShortlistedMatches(suggestedShortListByPageIndex);

                // Like the recommended list, the next page index follows the page number the
                // server returns.
                suggestedShortListByPageIndex = suggestedMatchesSetResult.PageNumber + 1;

                if (suggestedMatchesSetResult != null)
                {

                    int matchedProfileCount = suggestedMatchesSetResult.MinimalSearchInfo.Count;
                    if (matchedProfileCount > 0)
                    {
                        foreach (var match in suggestedMatchesSetResult.MinimalSearchInfo)
                        {
                            shortListedByProfiles.Add(match);
                        }
                        // The displayed count is the size of the latest page, not the running
                        // total in the list.
                        ShortListedByMatchesCount = $"{AppConstants.ConstShortListBy}({matchedProfileCount})";
                    }


                }

            }
            catch (Exception ex)
            {
                ShortListedByMatchesCount = AppConstants.DefaultShortListByMatchCountText;
            }
            LoadingShortListByDataFromServer = false;
        }



        async void LoadedProfilesViewed()
        {
            try
            {
            }
            catch (Exception ex)
            {

                ViewedMatchesCount = AppConstants.DefaultViewsMatchCountText;
            }
            LoadingProfilesViewedFromServer = false;
        }
        #endregion

        private void recommendedCarousel_Scrolled(object? sender, ItemsViewScrolledEventArgs e)
        {
        }

        private async void ThresholdReachedEvent(object? sender, EventArgs e)
        {

            // With paging exhausted and at least one card shown, the end-of-list message is
            // swapped in after a 2 second delay; with no cards the failure message set in the
            // catch block stays in place.
            if (recommendedMatches.RemainingItemsThreshold == -1 && recommendedProfiles.Count > 0)
            {
                await Task.Delay(2000);
                var emptyViewControl = new VirtualEmptyViewControl();
                emptyViewControl.InfoText = "No more matches to show at the moment";
                recommendedMatches.EmptyView = emptyViewControl;
            }
            // The 500 ms delay runs before the next page is requested, so it cannot start while
            // the threshold is still 1 from the previous trigger.
            if (recommendedMatches.RemainingItemsThreshold == 1)
            {
                await Task.Delay(500);
                LoadRecommendedProfiles();
            }

        }
        private void MessageButton_Clicked(object? sender, EventArgs e)
        {

        }

        private void ContentPage_Appearing(object? sender, EventArgs e)
        {
        }

        private void ContentPage_Disappearing(object? sender, EventArgs e)
        {

        }

        private void recommendedCarousel_Loaded(object? sender, EventArgs e)
        {
        }

        private void Page_Loaded(object? sender, EventArgs e)
        {
            CheckConnectivity();
        }



        private void matchEdgeTapGestureRecognizer_Tappedqwq(object? sender, EventArgs e)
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

/*
 * Builds the MAUI app and fills its dependency injection container. The backend services are
 * singletons, and CustomerService keeps no per-call state, since it makes a client for each
 * request. Most view models and all pages are transient, so each resolve gives a new instance with
 * fresh state. Being a singleton, RegistrationViewModel also keeps what was entered for the whole
 * life of the app, including when the member leaves registration and comes back.
 */
using CommunityToolkit.Maui;
using DorneVik.Interfaces;
using DorneVik.Service;
using DorneVik.ViewModels;
using DorneVik.Views;

namespace DorneVik;

public static class MauiProgram
{
    /// <summary>
    /// Joins the app: the backend services, the view models and the pages Shell and the
    /// code-behinds ask DI for. The two registration pages share one RegistrationViewModel.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit();

        // One instance of each service serves every view model that asks for its interface.
        builder.Services.AddSingleton<IBusinessDataService, BusinessDataService>();
        builder.Services.AddSingleton<IVerificationService, VerificationService>();
        builder.Services.AddSingleton<ICustomerService, CustomerService>();
        builder.Services.AddSingleton<ISearchProfilesService, SearchProfilesService>();
        builder.Services.AddSingleton<IMembershipService, MembershipService>();
        builder.Services.AddSingleton<INotificationService, NotificationsService>();

        // The only singleton view model: its data outlives every page that shows it.
        builder.Services.AddSingleton<RegistrationViewModel>();
        builder.Services.AddTransient<MainPageViewModel>();
        builder.Services.AddTransient<LoginViewModel>();
        builder.Services.AddTransient<RegPhotosViewModel>();
        builder.Services.AddTransient<RegDocVerificationViewModel>();
        builder.Services.AddTransient<HomePageViewModel>();
        builder.Services.AddTransient<SearchViewmodel>();
        builder.Services.AddTransient<PaymentsViewModel>();
        builder.Services.AddTransient<CustomerSupportViewModel>();
        builder.Services.AddTransient<ProfileDetailsViewModel>();
        builder.Services.AddTransient<EditProfileViewModel>();

        // Pages are transient, so constructor work such as RegPhotosPage calling Initialize runs
        // again each time a page is resolved.
        builder.Services.AddTransient<MainPage>();
        builder.Services.AddTransient<LoginPage>();
        builder.Services.AddTransient<RegBasicDetailsPage>();
        builder.Services.AddTransient<RegSendOtpPage>();
        builder.Services.AddTransient<RegPhotosPage>();
        builder.Services.AddTransient<RegVerificationDocPage>();
        builder.Services.AddTransient<ManageMembershipPage>();
        builder.Services.AddTransient<HomePage>();
        builder.Services.AddTransient<SearchPage>();
        builder.Services.AddTransient<PaymentsPage>();
        builder.Services.AddTransient<CustomerSupport>();
        builder.Services.AddTransient<EditProfilePage>();
        builder.Services.AddTransient<ProfileDetails>();
        builder.Services.AddTransient<FullPhoto>();

        // Build locks the container; any registration has to come before this line.
        return builder.Build();
    }
}

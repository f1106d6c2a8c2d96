using DorneVik.Helpers;
using DorneVik.Models;
using DorneVik.Service;
using DorneVik.ViewModels;
using Xunit;

namespace DorneVik.Tests;

/// <summary>The rules, branches and error paths the jobs rest on.</summary>
public class RuleTests
{
    [Theory]
    [InlineData(ProfileStatusEnum.Registered, false, "//RegPhotosPage")]
    [InlineData(ProfileStatusEnum.PhotosUploaded, false, "//RegVerificationDocPage")]
    [InlineData(ProfileStatusEnum.Approved, false, "//LoggedInPage")]
    [InlineData(ProfileStatusEnum.Unregistered, false, "//MainPage")]
    [InlineData(ProfileStatusEnum.IdUploaded, true, "//LoginPage")]
    public void StartRoutesByStatusAndTokenExpiry(ProfileStatusEnum status, bool expired, string route)
    {
        // Each case starts with a session of the given status; an expired case stores yesterday as
        // the token expiry, which sends even an IdUploaded member to the login page.
        var member = Server.Member(1, status: status);
        // App stores only the date of the expiry, so yesterday is past whatever the hour.
        using var app = new App(member, expired ? DateTime.Today.AddDays(-1) : null);
        app.WaitFor(() => app.Route == route);
    }

    [Fact]
    public void MemberIdLetterCodingGoesBothWays()
    {
        // Digits become letters one for one, 0 as A through 3 as D here, and the TA prefix comes
        // out upper case from lower-case input.
        Assert.Equal("TAAAAABCD", MemberIdEncoderDecoder.MemberIdToString("ta0000123"));
        Assert.Equal("TA0000123", MemberIdEncoderDecoder.StringToMemberid("TAAAAABCD"));
        // A round trip must give back the same id for the digits used.
        Assert.Equal("TA9876543", MemberIdEncoderDecoder.StringToMemberid(MemberIdEncoderDecoder.MemberIdToString("TA9876543")));
    }

    /// <summary>
    /// Leaves the app on the login page with the member's number typed and Send OTP tapped; the
    /// caller disposes it.
    /// </summary>
    static App OnLoginWithCodeSent(ProfileResponseDto member)
    {
        var app = new App();
        app.Tap("button \"Login\"");
        app.WaitFor(() => app.Route == "//LoginPage");
        app.Type("Enter your mobile number", Server.PhoneOf(member));
        app.Tap("Send OTP");
        return app;
    }

    [Fact]
    public void WrongCodesUseUpTheThreeTries()
    {
        var member = Server.Member(2);
        using var app = OnLoginWithCodeSent(member);
        var login = app.ViewModel<LoginViewModel>();
        // The wrong code is one certain to differ from the code sent, whatever that is.
        var wrong = Server.CodeFor("+1" + Server.PhoneOf(member)) == "000000" ? "111111" : "000000";
        for (var tries = 2; tries >= 0; tries--)
        {
            app.Type("Enter 6 digit OTP", wrong);
            app.Tap("Verify");
            // Each wrong try keeps the status InvalidOTP and lowers the tries left: 2, then 1,
            // then 0.
            Assert.Equal((OTPVerifyStatus.InvalidOTP, tries), (login.PhoneVerificationStatus, login.NoOfOtpVerification));
        }
        // With no tries left the timer message turns to Invalid OTP!.
        app.WaitFor(() => login.PhoneTimerMessage == "Invalid OTP!");
        app.Type("Enter 6 digit OTP", Server.CodeFor("+1" + Server.PhoneOf(member)));
        app.Tap("Verify");
        // After that even the right code is refused with Max tries reached, and the app stays on
        // the login page.
        Assert.Contains("Max tries reached", app.Alerts);
        Assert.Equal("//LoginPage", app.Route);
    }

    [Fact]
    public void CountdownRunsOutThenTheLapsedCodeIsRefusedAndResendWorks()
    {
        var member = Server.Member(1);
        var phone = "+1" + Server.PhoneOf(member);
        // The two-second life applies only to this send; finally restores 300 even if the start
        // fails, so later tests that share the store get normal codes.
        Server.Store.OtpLifeSeconds = 2;
        App app;
        try
        {
            app = OnLoginWithCodeSent(member);
        }
        finally
        {
            Server.Store.OtpLifeSeconds = 300;
        }
        using (app)
        {
            var login = app.ViewModel<LoginViewModel>();
            // The countdown reads 00:02 or 00:01 depending on when it is sampled, and resend stays
            // off until it runs out.
            app.WaitFor(() => login.PhoneTimerMessage == "00:02" || login.PhoneTimerMessage == "00:01");
            Assert.False(login.AllowResendOfOTP);
            app.WaitFor(() => login.PhoneTimerMessage == "Time Out! Resend OTP");
            Assert.True(login.AllowResendOfOTP);

            // The lapsed code, entered after the timeout, is refused as OTPExpired.
            app.Type("Enter 6 digit OTP", Server.CodeFor(phone));
            app.Tap("Verify");
            Assert.Equal(OTPVerifyStatus.OTPExpired, login.PhoneVerificationStatus);

            var lapsed = Server.CodeFor(phone);
            app.Tap("Send OTP");
            // A resend must issue a new code and restart the countdown near 300 seconds, above
            // 290.
            app.WaitFor(() => Server.CodeFor(phone) != lapsed && login.PhoneOTPTimerIncrement > 290);
            // Sending again while the countdown runs leaves one countdown, a step a second.
            app.Tap("Send OTP");
            var left = app.Main(() => login.PhoneOTPTimerIncrement);
            Thread.Sleep(3000);
            // In three seconds one countdown falls by about 3 and two running together would fall
            // by about 6, so 2 to 4 leaves room for timing.
            Assert.InRange(left - app.Main(() => login.PhoneOTPTimerIncrement), 2, 4);
            app.Type("Enter 6 digit OTP", Server.CodeFor(phone));
            app.Tap("Verify");
            // The fresh code still logs the member in.
            app.WaitFor(() => app.Route == "//LoggedInPage");
        }
    }

    [Fact]
    public void ProfileExistsCheckGuardsLoginAndRegistration()
    {
        var unknown = Server.NewPhone();
        using (var app = new App())
        {
            app.Tap("button \"Login\"");
            app.WaitFor(() => app.Route == "//LoginPage");
            app.Type("Enter your mobile number", unknown);
            app.Tap("Send OTP");
            // Login with a number no member has is stopped before a code is sent, and the app
            // returns to the main page.
            Assert.Contains("Profile Does Not Exists", app.Alerts);
            app.WaitFor(() => app.Route == "//MainPage");
        }
        // No code was ever stored for that number.
        Assert.Null(Server.CodeFor("+1" + unknown));

        var existing = Server.PhoneOf(Server.Member(2));
        using (var app = new App())
        {
            app.Tap("Register For Free");
            app.Tap("Accept");
            app.WaitFor(() => app.Route == "//RegistrationPage");
            app.Tap("Next");
            app.WaitFor(() => app.Route == "//SendOtpPage");
            app.Type("Enter your mobile number", existing);
            app.Tap("Send OTP");
            // Registration refuses a number that already has a profile, again sending no code.
            Assert.Contains("Profile Exists", app.Alerts);
        }
        Assert.Null(Server.CodeFor("+1" + existing));
    }

    [Fact]
    public void AMissingPackagedDataFileDoesNotStopTheStart()
    {
        var package = Directory.CreateTempSubdirectory("dornevik-package").FullName;
        // The package copy leaves out HabbitsHobbies.json; the start must still reach the main
        // page with no crash line in the output.
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Raw")).Where(f => Path.GetFileName(f) != "HabbitsHobbies.json"))
            File.Copy(file, Path.Combine(package, Path.GetFileName(file)));
        using var app = new App(package: package);
        Assert.Equal("//MainPage", app.Route);
        Assert.Empty(app.Crashes);
    }

    [Fact]
    public void RefusedUploadsKeepTheRegistrationStep()
    {
        var member = Server.Member(1, status: ProfileStatusEnum.Registered);
        // A token the server does not accept makes both uploads below fail.
        member.Token = "no longer accepted";
        using (var app = new App(member))
        {
            app.WaitFor(() => app.Route == "//RegPhotosPage");
            app.Run($"photo {Server.Picture(2000)}");
            app.Tap("image button (");
            app.Tap("Upload Photos");
            Assert.Contains("Error while uploading photos", app.Alerts);
            // After the failed upload the stored status stays 1.
            Assert.Equal("1", app.Stored("status"));
        }
        // Only the session copy changes: App writes this status to the device, which starts on the
        // document step, while the server record stays as it was.
        member.ProfileStatus = ProfileStatusEnum.PhotosUploaded;
        using (var app = new App(member))
        {
            app.WaitFor(() => app.Route == "//RegVerificationDocPage");
            app.Run($"photo {Server.Picture(2000)}");
            app.Tap("addidcard.png");
            app.Tap("Complete Registration");
            Assert.Contains("Error while uploading photos", app.Alerts);
            // The document step keeps status 2 after its failed upload.
            Assert.Equal("2", app.Stored("status"));
        }
    }

    [Fact]
    public void PhotosOverThreeMegabytesAreRefused()
    {
        using (var app = new App(Server.Member(1, status: ProfileStatusEnum.Registered)))
        {
            app.WaitFor(() => app.Route == "//RegPhotosPage");
            // The limit is 3*1024*1000 bytes: one byte over is refused with File too big, the
            // limit itself is accepted, and one filled slot results.
            app.Run($"photo {Server.Picture(3 * 1024 * 1000 + 1)}");
            app.Tap("image button (");
            Assert.Contains("File too big", app.Alerts);
            app.Run($"photo {Server.Picture(3 * 1024 * 1000)}");
            app.Tap("image button (");
            Assert.Equal(1, app.Main(() => app.ViewModel<RegPhotosViewModel>().Photos.Count(p => p.ImageBytes != null)));
        }
        var member = Server.Member(2, status: ProfileStatusEnum.PhotosUploaded);
        using (var app = new App(member))
        {
            app.WaitFor(() => app.Route == "//RegVerificationDocPage");
            app.Run($"photo {Server.Picture(3 * 1024 * 1000 + 1)}");
            app.Tap("addidcard.png");
            Assert.Contains("File too big", app.Alerts);
            // With the document refused, Complete Registration stays on the step and the store
            // holds no verification id.
            app.Tap("Complete Registration");
            Assert.Equal("//RegVerificationDocPage", app.Route);
            Assert.Null(Server.Store.Find(member.ProfileId).VerificationId);
        }
    }

    [Fact]
    public void PagingStopsAtTheReportedTotal()
    {
        var viewer = Server.Member(1, religionId: 2, casteId: 5);
        // The eleven women share the viewer's religion, 2.
        Enumerable.Range(0, 11).ToList().ForEach(_ => Server.Member(2, religionId: 2, casteId: 4));
        using var app = new App(viewer);
        app.WaitFor(() => app.Page.BindingContext is HomePageViewModel { ProfilesCount: > 0 });
        var home = app.ViewModel<HomePageViewModel>();
        // Scrolls until the loaded count reaches the total the page reports.
        while (app.Main(() => home.RecommendedProfiles.Count) < home.ProfilesCount)
            app.Run($"scroll {app.Number("list (")}");
        // The server's LastSeen serves as the mark of a request: an unchanged value after one more
        // scroll shows that nothing was fetched past the total.
        var lastSeen = Server.Store.Find(viewer.ProfileId).LastSeen;
        app.Run($"scroll {app.Number("list (")}");
        Assert.Equal(lastSeen, Server.Store.Find(viewer.ProfileId).LastSeen);
        // The pages must not repeat a member.
        Assert.Equal(home.ProfilesCount, home.RecommendedProfiles.Select(p => p.MemberId).Distinct().Count());

        app.Tap("tab \"Search\"");
        app.Pick("Caste", "Catholic");
        app.Tap("button \"Search\"");
        var search = app.ViewModel<SearchViewmodel>();
        // Search loads ten first and the eleventh on scroll, then stops in the same way.
        app.WaitFor(() => search.SearchedProfiles.Count == 10);
        app.Run($"scroll {app.Number("list (")}");
        app.WaitFor(() => search.SearchedProfiles.Count == 11);
        lastSeen = Server.Store.Find(viewer.ProfileId).LastSeen;
        app.Run($"scroll {app.Number("list (")}");
        Assert.Equal(lastSeen, Server.Store.Find(viewer.ProfileId).LastSeen);
    }

    [Fact]
    public async Task BuyButtonIsOffOnlyWhileAPaidPlanRunsWithMatchesLeft()
    {
        // SignIn puts the session in BootstrapData, where the services read it, so the view model
        // works without the app.
        var member = Server.SignIn(Server.Member(1));
        var payments = new PaymentsViewModel(new MembershipService());
        // Plans and membership load in either order; here the plans come first.
        await payments.Initialize();
        await payments.GetMembershipDetails();
        // A member with no paid plan may buy.
        Assert.True(payments.IsBuyButtonEnabled);

        var order = Server.Store.AddOrder(Server.Store.Find(member.ProfileId), new NewOrderDto { PaymentOptionid = 3, Amount = 1200 });
        Server.Store.MarkOrderPaid(order);
        await payments.GetMembershipDetails();
        // A paid order for plan 3 turns buying off and makes plan 3 the current plan.
        Assert.Equal((false, true, 3), (payments.IsBuyButtonEnabled, payments.IsActivePaidMember, payments.CurrentPaymentOption.Id));
        // The plan is found also when the membership loads before the plans.
        var early = new PaymentsViewModel(new MembershipService());
        await early.GetMembershipDetails();
        await early.Initialize();
        // Loading the membership first and the plans after must still find plan 3.
        Assert.Equal(3, early.CurrentPaymentOption?.Id);

        // The store's membership record is changed in place to test each end of the rule.
        var plan = Server.Store.MembershipOf(member.ProfileId);
        plan.AvailableMatches = 0;
        await payments.GetMembershipDetails();
        // No matches left turns buying back on and makes the plan inactive.
        Assert.Equal((true, false), (payments.IsBuyButtonEnabled, payments.IsActivePaidMember));
        (plan.AvailableMatches, plan.ExpiryDate) = (5, DateTime.UtcNow.AddDays(-1));
        await payments.GetMembershipDetails();
        // An expired plan allows buying even with matches left.
        Assert.True(payments.IsBuyButtonEnabled);
    }

    [Fact]
    public async Task ReligionChoicesNarrowCastesAndDoshamBoxesFollowTheirIds()
    {
        // Touching Server.Store starts the server and sets the host variable the services use.
        _ = Server.Store;
        var data = new RegistrationBusinessData();
        var religion = new RegReligionViewModel(new BusinessDataService(), data);
        await religion.Initialize();
        var religions = data.ReligionBusinessData.Religions.ToList();

        religion.SelectedReligion = religions[0];
        religion.SelectedCaste = religion.CastesList.First(c => c.Name == "Brahmin");
        // Brahmin has sub-castes, so they show; choosing Kapu hides them and clears the sub-caste
        // chosen.
        Assert.True(religion.ShowSubCastes);
        religion.SelectedSubCaste = religion.SubCastesList[0];
        religion.SelectedCaste = religion.CastesList.First(c => c.Name == "Kapu");
        Assert.Equal((false, null), (religion.ShowSubCastes, religion.SelectedSubCaste));
        religion.SelectedReligion = religions[1];
        // A new religion clears the caste and lists only that religion's castes.
        Assert.Null(religion.SelectedCaste);
        Assert.Equal(["Catholic", "Protestant"], religion.CastesList.Select(c => c.Name));

        religion.DoshamYes = true;
        // Yes and Don't Know act as one choice, and the last one set names HasDosham.
        Assert.Equal("Yes", religion.HasDosham.Name);
        religion.DoshamDontKnow = true;
        Assert.Equal("Don't Know", religion.HasDosham.Name);
        religion.KujaDosham = true;
        religion.RahuDosham = true;
        religion.KalathraDosham = true;
        religion.RahuDosham = false;
        // Doshams are listed in the order ticked, and unticking Rahu removes it.
        Assert.Equal(["Kuja Dosham", "Kalathra Dosham"], religion.SelectedDoshams.Select(d => d.Name));
    }

    [Fact]
    public void AboutMeTextIsBuiltFromTheEarlierSteps()
    {
        _ = Server.Store;
        // The view model is built with its services directly, and only the fields GetAboutMe reads
        // are set.
        var registration = new RegistrationViewModel(new BusinessDataService(), new VerificationService(), new CustomerService());
        registration.RegBasicDetailsVM.Height = new Height { Name = "5ft 3in" };
        registration.RegBasicDetailsVM.MaritalStatus = new MaritalStatus { Name = "Never Married" };
        var family = registration.RegFamilyDetailsVM;
        (family.FamilyStatus, family.NoOfBrothers, family.NoOfSisters) = (new FamilyStatus { Name = "Middle Class" }, 0, 2);
        (family.FamilyFrom, family.FamilyCurrentLocation) = ("Vizag", "Pune");
        registration.RegEducationOccInfo.SelectedEducation = new Education { Name = "Masters" };
        registration.RegEducationOccInfo.SelectedOccupation = new Occupation { Name = "Doctor" };
        // Zero brothers is written as No; the other words come from the names set above.
        Assert.Equal("I am  5ft 3in tall and never married. I am from middle class family and have No brothers and 2 sisters. " +
                     "Family originally from Vizag and currently staying in Pune. Studied Masters and working as Doctor.",
                     RegistrationHelper.GetAboutMe(registration));
    }
}

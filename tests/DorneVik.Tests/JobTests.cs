using DorneVik.Helpers;
using DorneVik.Models;
using DorneVik.ViewModels;
using DorneVik.Views;
using Plugin.Firebase.CloudMessaging;
using Xunit;

namespace DorneVik.Tests;

/// <summary>One test a job, started where the user starts it, through the app as MauiProgram joins it.</summary>
public class JobTests
{
    [Fact]
    public async Task StartRoutesTheStoredSessionAndSendsThePushToken()
    {
        // Member defaults to IdUploaded, a status the start routes to //LoggedInPage.
        var member = Server.Member(2);
        using var app = new App(member);
        app.WaitFor(() => app.Route == "//LoggedInPage");
        // The push token may reach the server after the route settles, so the test waits for it
        // instead of reading it at once.
        app.WaitFor(() => Server.Store.DeviceIds.ContainsKey(member.ProfileId));
        Assert.Equal(await CrossFirebaseCloudMessaging.Current.GetTokenAsync(), Server.Store.DeviceIds[member.ProfileId]);
    }

    [Fact]
    public void MainPageLeadsThroughTheTermsToRegistrationAndToLogin()
    {
        using var app = new App();
        // With no stored session the route is checked at once, since the App constructor has
        // already shown the first screen.
        Assert.Equal("//MainPage", app.Route);
        app.Tap("Register For Free");
        // The terms page is opened on top, so App.Page finds it as the last modal page.
        Assert.IsType<TermsAndConditions>(app.Page);
        app.Tap("Accept");
        app.WaitFor(() => app.Route == "//RegistrationPage");
        // The home icon is found by its image name in the printed screen line.
        app.Tap("home.png");
        app.WaitFor(() => app.Route == "//MainPage");
        // Number takes the first element line that contains the text, so the label is quoted with
        // its kind to pick the button and not another line holding the word Login.
        app.Tap("button \"Login\"");
        app.WaitFor(() => app.Route == "//LoginPage");
    }

    [Fact]
    public void LoginWithTheSentCodeStoresTheSessionAndLogoffClearsIt()
    {
        var member = Server.Member(1);
        var phone = Server.PhoneOf(member);
        using var app = new App();
        app.Tap("button \"Login\"");
        app.WaitFor(() => app.Route == "//LoginPage");
        app.Type("Enter your mobile number", phone);
        app.Tap("Send OTP");
        // Codes are kept in the store under the number with +1 ahead, and sending runs in the
        // background, so the test waits until a code exists before reading it.
        app.WaitFor(() => Server.CodeFor("+1" + phone) != null);
        app.Type("Enter 6 digit OTP", Server.CodeFor("+1" + phone));
        app.Tap("Verify");
        app.WaitFor(() => app.Route == "//LoggedInPage");
        // The session kept on the device must name this member, and its token must be one the
        // server accepts for the same member.
        Assert.Equal(member.ProfileId, app.Stored("ID"));
        Assert.Equal(member.ProfileId, Server.Store.Authorize(app.Stored("oauth_token")).MemberId);

        app.Tap("Logout");
        app.WaitFor(() => app.Route == "//MainPage");
        // Logout removes the stored token as well as leaving for the main page.
        Assert.Null(app.Stored("oauth_token"));
    }

    [Fact]
    public void RegistrationStoresEveryStepAndLeadsToThePhotos()
    {
        using var app = new App();
        app.Tap("Register For Free");
        app.Tap("Accept");
        // The fields below are set from the downloaded lists, so the wait lasts until the view
        // model holds them, the habits lists included.
        app.WaitFor(() => app.Route == "//RegistrationPage" && app.Page.BindingContext is RegistrationViewModel { RegBusinessData.RegHabbitsBusinessData: not null });
        var registration = app.ViewModel<RegistrationViewModel>();
        // The properties are set through App.Main, on the host's main loop, the thread that user
        // input would change them from.
        app.Main(() =>
        {
            var data = registration.RegBusinessData;
            var basic = registration.RegBasicDetailsVM;
            basic.ProfileFor = data.BasicBusinessData.ProfileFor.First();
            basic.GenderFemale = true;
            (basic.FirstName, basic.LastName, basic.SelectedDOB) = ("Latha", "Reddy", new DateTime(1998, 1, 2));
            basic.Height = data.BasicBusinessData.Height.First(h => h.HeightId == 2);
            basic.MaritalStatus = data.BasicBusinessData.MaritalStatuses.First();
            var family = registration.RegFamilyDetailsVM;
            family.FamilyStatus = data.BasicBusinessData.FamilyStatuses.First();
            (family.NoOfSisters, family.FamilyFrom, family.FamilyCurrentLocation) = (2, "Vizag", "Pune");
            var religion = registration.RegReligionDetailsVM;
            religion.SelectedReligion = data.ReligionBusinessData.Religions.First();
            // The caste is chosen after the religion, because CastesList holds only the castes of
            // the selected religion.
            religion.SelectedCaste = religion.CastesList.First(c => c.CasteId == 1);
            // The last sub-caste of caste 1 is the one the store reports below as SubcasteId 2.
            religion.SelectedSubCaste = religion.SubCastesList.Last();
            religion.DoshamYes = true;
            // Naga is the one dosham ticked, and the store saves it as id 2.
            religion.NagaDosham = true;
            var education = registration.RegEducationOccInfo;
            education.SelectedEducation = data.RegEducationOccInfo.Educations.Last();
            education.SelectedOccupation = data.RegEducationOccInfo.Occupations.Last();
            education.JobLocation = data.BasicBusinessData.Countries.First();
            education.SelectedAnnualIncome = data.RegEducationOccInfo.AnnualIncomes.First();
            var habits = registration.RegHobbiesViewModel;
            (habits.Smoke, habits.Drink) = (data.RegHabbitsBusinessData.HealthChoices.First(), data.RegHabbitsBusinessData.HealthChoices.First());
            habits.Cooking = data.RegHabbitsBusinessData.CookingOptions.First();
            habits.Eating = data.RegHabbitsBusinessData.EatingChoices.First();
            habits.Spending = data.RegHabbitsBusinessData.MoneyChoices.First();
        });
        app.Tap("Next");
        app.WaitFor(() => app.Route == "//SendOtpPage");
        // The about-me text is built from the earlier steps by the time the send-code page shows;
        // zero brothers reads as No.
        Assert.Contains("have No brothers and 2 sisters", app.Main(() => registration.RegAboutMeViewModel.AboutMe));

        // Verify tapped before a code is sent tells the member, and the app goes on.
        app.Tap("button \"Verify\"");
        // An unhandled error on the main thread would show as an output line beginning with "! ".
        Assert.Empty(app.Crashes);
        var phone = Server.NewPhone();
        app.Type("Enter your mobile number", phone);
        app.Tap("Send OTP");
        app.WaitFor(() => Server.CodeFor("+1" + phone) != null);
        app.Type("Enter 6 digit OTP", Server.CodeFor("+1" + phone));
        app.Tap("button \"Verify\"");
        // Completing registration after the verified code stores the member and leads on to the
        // photos step.
        app.Tap("Complete Registration");
        app.WaitFor(() => app.Route == "//RegPhotosPage");

        // The ID the app stored leads to the server record, which must hold the values entered
        // above.
        var member = Server.Store.Find(app.Stored("ID"));
        Assert.Equal((phone, "Latha", 2, 1, 2), (member.Info.PhoneNumber, member.Info.FirstName, member.Info.GenderId, member.Info.CasteId, member.Info.SubcasteId));
        Assert.Equal([2], member.Info.Doshams);
        // A new member starts as Registered, which the device holds as status 1.
        Assert.Equal(ProfileStatusEnum.Registered, member.Status);
        Assert.Equal("1", app.Stored("status"));
    }

    [Fact]
    public void PhotosArePickedOneDeletedAndTheRestUploaded()
    {
        // A Registered member with a session starts on the photos step.
        var member = Server.Member(2, status: ProfileStatusEnum.Registered);
        using var app = new App(member);
        app.WaitFor(() => app.Route == "//RegPhotosPage");
        // Picture writes a fresh temp file of the given length, so the two files differ and can be
        // compared byte for byte.
        var (first, second) = (Server.Picture(2000), Server.Picture(3000));
        // Each tap on an image slot is preceded by a photo command naming the file to pick.
        app.Run($"photo {first}");
        app.Tap("image button (", 0);
        app.Run($"photo {second}");
        app.Tap("image button (", 1);
        // Deleting the first picture leaves the second; the next pick goes to the fourth line
        // holding "image button (".
        app.Tap("Delete", 0);
        var last = Server.Picture(1000);
        app.Run($"photo {last}");
        app.Tap("image button (", 3);
        app.Tap("Upload Photos");
        app.WaitFor(() => app.Route == "//RegVerificationDocPage");
        var stored = Server.Store.Find(member.ProfileId);
        // The store must hold exactly the two kept pictures, byte for byte and in order.
        Assert.Equal([File.ReadAllBytes(second), File.ReadAllBytes(last)], stored.Photos.Select(p => p.ImageBytes));
        Assert.Equal(ProfileStatusEnum.PhotosUploaded, stored.Status);
    }

    [Fact]
    public void IdentityDocumentUploadLetsTheMemberIn()
    {
        // A PhotosUploaded member starts on the identity document step.
        var member = Server.Member(1, status: ProfileStatusEnum.PhotosUploaded);
        using var app = new App(member);
        app.WaitFor(() => app.Route == "//RegVerificationDocPage");
        var document = Server.Picture(4000);
        app.Run($"photo {document}");
        app.Tap("addidcard.png");
        app.Tap("Complete Registration");
        app.WaitFor(() => app.Route == "//LoggedInPage");
        var stored = Server.Store.Find(member.ProfileId);
        Assert.Equal(File.ReadAllBytes(document), stored.VerificationId.ImageBytes);
        // The status moves on to IdUploaded, the status that reaches the logged-in page.
        Assert.Equal(ProfileStatusEnum.IdUploaded, stored.Status);
    }

    [Fact]
    public void HomeShowsMatchesLikesAndViewsAndTogglesTheShortlist()
    {
        // The admirer shortlists the viewer and the viewer opens seen's details, which fills the
        // liked-by and viewed lists; five more women give the recommendations members to show.
        var viewer = Server.Member(1);
        var admirer = Server.Member(2);
        var seen = Server.Member(2);
        Enumerable.Range(0, 5).ToList().ForEach(_ => Server.Member(2));
        Server.Store.Shortlist(Server.Store.Find(admirer.ProfileId), viewer.ProfileId, true);
        Server.Store.Details(Server.Store.Find(viewer.ProfileId), seen.ProfileId);
        using var app = new App(viewer);
        // The wait lasts until all three lists hold what the test checks.
        app.WaitFor(() => app.Page.BindingContext is HomePageViewModel { RecommendedProfiles.Count: 5, ViewedMatchesProfiles: not null, ShortListedByProfiles.Count: > 0 });
        var home = app.ViewModel<HomePageViewModel>();
        // The count shown is the store's MaxMatches for the viewer.
        Assert.Equal(Server.Store.Recommended(Server.Store.Find(viewer.ProfileId), 1, 1).MaxMatches, home.ProfilesCount);
        Assert.Contains(home.ShortListedByProfiles, p => p.MemberId == admirer.ProfileId);
        Assert.Contains(home.ViewedMatchesProfiles, p => p.MemberId == seen.ProfileId);

        var first = home.RecommendedProfiles[0].MemberId;
        // Like on the first card shortlists that member; the same control then reads Liked, and a
        // second tap removes the member.
        app.Tap("tappable: Like");
        app.WaitFor(() => Server.Store.Shortlisted(Server.Store.Find(viewer.ProfileId), false).Any(m => m.MemberId == first));
        app.Tap("tappable: Liked");
        app.WaitFor(() => Server.Store.Shortlisted(Server.Store.Find(viewer.ProfileId), false).All(m => m.MemberId != first));

        // The first tappable card opens the details of the first recommendation.
        app.Tap("tappable:", 0);
        app.WaitFor(() => app.Page.BindingContext is ProfileDetailsViewModel { ProfileDetailsModel.MemberId: var id } && id == first);
    }

    [Fact]
    public void ProfileDetailsAreMaskedOfferPaymentAndOpenForAPayingMember()
    {
        var viewer = Server.Member(1);
        var woman = Server.Member(2);
        // One photo is stored for the woman, so the full photo page at the end has one picture to
        // show.
        Server.Store.UploadPictures(Server.Store.Find(woman.ProfileId), [new PhotoDto { ImageBytes = [1, 2, 3] }]);
        using var app = new App(viewer);
        app.WaitFor(() => app.Route == "//LoggedInPage");
        app.Tap("tab \"Search\"");
        // The search box takes the letter-coded member id, made here from the woman's id.
        app.Type("TA0000001", MemberIdEncoderDecoder.MemberIdToString(woman.ProfileId));
        app.Tap("button \"Search\"");
        app.Tap("tappable:");
        app.WaitFor(() => app.Page.BindingContext is ProfileDetailsViewModel { ProfileDetailsModel: not null });
        var details = app.ViewModel<ProfileDetailsViewModel>();
        // Before payment the phone number is masked and the match is marked as not paid for.
        Assert.Equal("*****", details.ProfileDetailsModel.PhoneNumber);
        Assert.True(details.NotPaidForThisMatch);

        app.Tap("See Full Details");
        // An unpaid viewer tapping See Full Details is asked to buy; answering yes goes to the
        // payment page.
        Assert.Contains("You are close to getting married", app.Alerts);
        app.Run("answer yes");
        app.WaitFor(() => app.Route == "//LoggedInPage/Payment");

        // A paid order made directly in the store makes the viewer a paying member without the
        // gateway.
        var order = Server.Store.AddOrder(Server.Store.Find(viewer.ProfileId), new NewOrderDto { PaymentOptionid = 1, Amount = 500 });
        Server.Store.MarkOrderPaid(order);
        app.Tap("tab \"Search\"");
        app.Tap("tappable:");
        // The details opened again must find IsPaidMember set; See Full Details then unmasks the
        // phone, with +1 ahead.
        app.WaitFor(() => app.Page.BindingContext is ProfileDetailsViewModel { ProfileDetailsModel: not null, IsPaidMember: true });
        app.Tap("See Full Details");
        details = app.ViewModel<ProfileDetailsViewModel>();
        app.WaitFor(() => !details.NotPaidForThisMatch);
        Assert.Equal("+1" + Server.PhoneOf(woman), details.ProfileDetailsModel.PhoneNumber);
        // Tapping the photo opens the full photo page holding the single stored picture.
        app.Tap("tappable:");
        app.WaitFor(() => app.Page is FullPhoto { BindingContext: FullPhotoViewModel { ImgSrcs.Count: 1 } });
    }

    [Fact]
    public void SearchByLetterCodedMemberIdAndByCasteOfTheMembersReligion()
    {
        // The viewer and the women share religion 2; the women's caste 5 is the one the picker
        // lists as Protestant.
        var viewer = Server.Member(1, religionId: 2, casteId: 4);
        var women = Enumerable.Range(0, 12).Select(_ => Server.Member(2, religionId: 2, casteId: 5)).ToList();
        using var app = new App(viewer);
        app.Tap("tab \"Search\"");
        app.Pick("Caste", "Protestant");
        app.Tap("button \"Search\"");
        // Results arrive ten at a time; scrolling the list loads the remaining two.
        app.WaitFor(() => app.Page.BindingContext is SearchViewmodel { SearchedProfiles.Count: 10 });
        app.Run($"scroll {app.Number("list (")}");
        var search = app.ViewModel<SearchViewmodel>();
        app.WaitFor(() => search.SearchedProfiles.Count == 12);
        // The results keep the order in which the women were made.
        Assert.Equal(women.Select(w => w.ProfileId), search.SearchedProfiles.Select(p => p.MemberId));

        // A letter code in lower case still finds the member.
        app.Type("TA0000001", MemberIdEncoderDecoder.MemberIdToString(women[7].ProfileId).ToLower());
        app.Tap("button \"Search\"");
        app.WaitFor(() => search.SearchedProfiles.Count == 1);
        Assert.Equal(women[7].ProfileId, search.SearchedProfiles[0].MemberId);
        app.Tap("tappable:");
        app.WaitFor(() => app.Page is ProfileDetails);
    }

    [Fact]
    public void BuyingAPlanCreatesAnUnpaidOrderAndOpensTheGateway()
    {
        var member = Server.Member(2);
        using var app = new App(member);
        app.Tap("tab \"Payment\"");
        // The payment tab lists four plans once they load.
        app.WaitFor(() => app.Page.BindingContext is PaymentsViewModel { PaymentOptions.Count: 4 });
        // The second plan is chosen, so the order must name option 2 and the gateway must show
        // 900.
        app.Tap("tappable:", 1);
        app.Tap("button \"Pay\"");
        // The gateway page gets its order id once the order exists on the server.
        app.WaitFor(() => app.Page is PaymentGatewayPage { OrderId: not null });
        var gateway = (PaymentGatewayPage)app.Page;
        Assert.Equal(900m, gateway.Amount);
        var order = Server.Store.OrderOf(gateway.OrderId);
        Assert.Equal((member.ProfileId, 2, false), (order.MemberId, order.PaymentOptionId, order.Paid));
        // The page printed for the gateway carries the order id as orderid=.
        Assert.Contains($"orderid={gateway.OrderId}", app.Screen);
    }

    [Fact]
    public void SupportTicketIsCreated()
    {
        var member = Server.Member(1);
        using var app = new App(member);
        app.Tap("tab \"Support\"");
        app.Type("Example; Member", "Fake profile");
        app.Type("Enter message here", "Member TABCD asks for money.");
        app.Tap("Submit");
        // The ticket is checked right after the tap, with no WaitFor.
        Assert.Contains(Server.Store.Tickets, t => t.MemberId == member.ProfileId && t.Subject == "Fake profile" && t.Request == "Member TABCD asks for money.");
        Assert.Contains("Ticket was created successfully", app.Alerts);
    }

    [Fact]
    public void UnregisterRequestIsATicketFromTheEditProfileTitleBar()
    {
        var member = Server.Member(2);
        using var app = new App(member);
        app.Tap("tab \"Profile\"");
        // The unregister link sits in the edit profile title bar and opens the manage membership
        // page.
        app.Tap("Un Register");
        app.WaitFor(() => app.Route == "//ManageMembership");
        app.Type("reason for unregister", "Found my match.");
        app.Tap("button \"Unregister\"");
        // The reason typed becomes a ticket with the subject UnRegister.
        Assert.Contains(Server.Store.Tickets, t => t.MemberId == member.ProfileId && t.Subject == "UnRegister" && t.Request == "Found my match.");
    }

    [Fact]
    public void EditProfileLoadsTheOwnProfileWithItsChoicesAndSaves()
    {
        var member = Server.Member(1);
        // An income id the app's lists lack is kept as it is when the rest is saved.
        Server.Store.Find(member.ProfileId).Info.AnnualIncomeId = 99;
        using var app = new App(member);
        app.Tap("tab \"Profile\"");
        // The test waits for the member's own profile to load before it reads it.
        app.WaitFor(() => app.Page.BindingContext is EditProfileViewModel { ProfileDetailsModel: not null });
        var edit = app.ViewModel<EditProfileViewModel>();
        // Height id 3 and caste id 1 come back as list items, named 5ft 6in and Brahmin.
        Assert.Equal(("Arjun", 3, "Brahmin"), (edit.ProfileDetailsModel.Firstname, edit.ProfileDetailsModel.Height.HeightId, edit.ProfileDetailsModel.Caste.Name));
        Assert.Contains(edit.ProfileDetailsModel.Height, edit.RegBusinessData.Height);
        Assert.Contains("dropdown \"Height\": 5ft 6in", app.Screen);

        app.Type("entry \"Hobbies\"", "Chess");
        // Choosing 6ft 0in saves height id 5.
        app.Pick("Height", "6ft 0in");
        app.Tap("button \"Save\"");
        var saved = Server.Store.Find(member.ProfileId).Info;
        // Hobbies and height change, while the income id 99 stays as stored.
        Assert.Equal(("Chess", 5, 99), (saved.Hobbies, saved.HeightId, saved.AnnualIncomeId));
        // The member's dosham list is saved unchanged as [1].
        Assert.Equal([1], saved.Doshams);
        Assert.Contains("Your profile was saved", app.Alerts);
    }
}

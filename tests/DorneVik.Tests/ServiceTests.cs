/*
 * Drives the app's service classes against the Server helper, whose Store is used both to seed
 * data and to read back what each call changed. Tests that depend on who is calling first make a
 * member current with Server.SignIn, and switch callers the same way to see both sides of an
 * action. Some tests change shared static state: the store's OTP lifetime, the verification URL
 * field and BootstrapData.Token. The first two are put back in finally blocks so that later calls
 * see their usual values.
 */
using System.Reflection;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using DorneVik.Service;
using Xunit;

namespace DorneVik.Tests;

/// <summary>The services' calls, through the real service classes, against the server stand-in.</summary>
public class ServiceTests
{
    [Fact]
    public async Task BusinessDataServesTheReferenceListsAndLooksUpByTheirIds()
    {
        // Reading Store only runs its getter, so whatever that getter prepares is in place before
        // the first service call.
        _ = Server.Store;
        var service = new BusinessDataService();
        var basic = await service.GetBasicRegistrationData();
        Assert.Contains(basic.Genders, g => g.GenderId == 2);

        var frequent = await service.GetCountries();
        var all = await service.GetAllCountries();
        // The short country list carries an entry with CountryId -1 and leaves out Canada, while
        // the full list has Canada and no -1 entry, so the two calls must reach different data.
        Assert.Contains(frequent, c => c.CountryId == -1);
        Assert.DoesNotContain(frequent, c => c.Name == "Canada");
        Assert.Contains(all, c => c.Name == "Canada");
        Assert.DoesNotContain(all, c => c.CountryId == -1);

        // Religion 2 maps to exactly these two castes, in this order.
        Assert.Equal(["Catholic", "Protestant"], (await service.GetCastesBasedOnReligion(2)).Select(c => c.Name));
        Assert.Equal("Niyogi", (await service.GetSubCaste(1, 1, 1)).Name);
        // The same sub-caste ids under religion 2 find nothing, so the lookup needs all three ids
        // to match rather than the last alone.
        Assert.Null(await service.GetSubCaste(2, 1, 1));
        // Id 5 is turned into a name and back again, proving the two lookups agree; an unknown
        // name gives -1, not an exception.
        Assert.Equal(5, await service.GetDoshamIdByName(await service.GetDoshamName(5)));
        Assert.Equal(-1, await service.GetDoshamIdByName("no such dosham"));
    }

    [Fact]
    public async Task VerificationApprovesOnlyTheSentCodeWhileItLasts()
    {
        var service = new VerificationService();
        var phone = "+1" + Server.NewPhone();
        var sent = await service.SendOTPToPhone(phone);
        var code = Server.CodeFor(phone);
        Assert.Matches("^[0-9]{6}$", code);

        // The wrong code is built to differ from the real one: if the real code is 000000 it sends
        // 111111, otherwise 000000. Either way it is still a six-digit code.
        Assert.Equal(OTPVerifyStatus.INCORRECT_OTP, await service.VerifyOTPSentToPhone(new VerifyOTPDTO { otp_id = sent.otp_id, otp_code = code == "000000" ? "111111" : "000000" }));
        Assert.Equal(OTPVerifyStatus.APPROVED, await service.VerifyOTPSentToPhone(new VerifyOTPDTO { otp_id = sent.otp_id, otp_code = code }));

        // With a lifetime of zero, the code sent next has already lapsed when the 20 ms delay
        // ends. The value is reset to 300 in finally because the email check below expects an
        // expiry of 300.
        Server.Store.OtpLifeSeconds = 0;
        try
        {
            var lapsed = await service.SendOTPToPhone(phone);
            await Task.Delay(20);
            Assert.Equal(OTPVerifyStatus.TIMED_OUT, await service.VerifyOTPSentToPhone(new VerifyOTPDTO { otp_id = lapsed.otp_id, otp_code = Server.CodeFor(phone) }));
        }
        finally
        {
            Server.Store.OtpLifeSeconds = 300;
        }

        // A call the server answers with an error is reported as a failure, not as a status.
        var url = typeof(VerificationService).Assembly.GetType("DorneVik.Service.Constants").GetField("VerificationAPIURL", BindingFlags.Static | BindingFlags.NonPublic);
        var address = url.GetValue(null);
        url.SetValue(null, address + "missing/");
        try
        {
            // The failed request must come back as an HttpRequestException rather than an
            // OTPVerifyStatus value. The field is static, so the finally block restores it for
            // every later call.
            await Assert.ThrowsAsync<HttpRequestException>(() => service.VerifyOTPSentToPhone(new VerifyOTPDTO { otp_id = sent.otp_id, otp_code = code }));
        }
        finally
        {
            url.SetValue(null, address);
        }

        var mail = await service.SendOTPToEmail("someone@mail.example");
        Assert.Equal(300, mail.expiry);
        Assert.NotNull(Server.CodeFor("someone@mail.example"));
    }

    [Fact]
    public async Task LoginGivesAKnownPhoneItsSessionAndANewPhoneTheNewUserAnswer()
    {
        var service = new VerificationService();
        var member = Server.Member(1);
        var phone = Server.Store.Find(member.ProfileId).Info.PhoneNumber;
        var sent = await service.SendOTPToPhone("+1" + phone);
        // The code is sent to "+1" plus the number, but the login sends the bare number with
        // CountryId 115. The test relies on the service joining these into the number the code
        // went to.
        var login = await service.Login(new LoginRequestDto { CountryId = 115, PhoneNumber = phone, VerifyOTPDTO = new() { otp_id = sent.otp_id, otp_code = Server.CodeFor("+1" + phone) } });
        Assert.Equal(OTPVerifyStatus.Approved, login.OTPStatus);
        Assert.Equal(member.ProfileId, login.ProfileResponseDto.ProfileId);
        // A successful login hands back a token that differs from the member's earlier one.
        Assert.NotEqual(member.Token, login.ProfileResponseDto.Token);

        var newPhone = Server.NewPhone();
        sent = await service.SendOTPToPhone("+1" + newPhone);
        login = await service.Login(new LoginRequestDto { CountryId = 115, PhoneNumber = newPhone, VerifyOTPDTO = new() { otp_id = sent.otp_id, otp_code = Server.CodeFor("+1" + newPhone) } });
        Assert.Equal(OTPVerifyStatus.OtpVerifiedForNewUser, login.OTPStatus);
        // An approved code for an unknown phone gives the new-user status and no profile.
        Assert.Null(login.ProfileResponseDto);
    }

    [Fact]
    public async Task CustomerServiceRegistersAndMovesTheMemberThroughPhotosAndIdentityDocument()
    {
        var service = new CustomerService();
        var phone = Server.NewPhone();
        Assert.False(await service.CheckIfProfileExists(phone, 115));
        var session = await service.AddNewProfileData(new ProfileInfoDto { GenderId = 2, CountryId = 115, PhoneNumber = phone, FirstName = "Asha", ReligionIdId = 1, CasteId = 2 });
        Assert.Equal(-1, session.ErrorId);
        Assert.Matches("^TA[0-9]+$", session.ProfileId);
        Assert.Equal(ProfileStatusEnum.Registered, session.ProfileStatus);
        Assert.True(await service.CheckIfProfileExists(phone, 115));
        // A second registration with an already used phone returns ErrorId 1; a successful one
        // returns -1.
        Assert.Equal(1, (await service.AddNewProfileData(new ProfileInfoDto { GenderId = 2, CountryId = 115, PhoneNumber = phone })).ErrorId);

        Server.SignIn(session);
        Assert.True(await service.UploadPictures([new PhotoDto { ImageBytes = [1, 2, 3] }, new PhotoDto()]));
        Assert.Equal(ProfileStatusEnum.PhotosUploaded, service.GetProfileStatus(session.ProfileId));
        Assert.True(await service.UploadVerificationId(new VerificationIDDto { ImageBytes = [4, 5] }));
        Assert.Equal(ProfileStatusEnum.IdUploaded, service.GetProfileStatus(session.ProfileId));
        Assert.Equal(2, await service.GetGender());
        Assert.Single(Server.Store.Find(session.ProfileId).Photos);
    }

    [Fact]
    public async Task CallsWithoutAValidTokenAreRefused()
    {
        var service = new CustomerService();
        // Replaces the stored session token with a value the server rejects. Each call must then
        // answer NotAuthorized, null or false rather than throw.
        BootstrapData.Token = "not-a-token";
        Assert.Equal(ProfileStatusEnum.NotAuthorized, service.GetProfileStatus("TA0000001"));
        Assert.Null(await service.GetRecommendedMatches("TA0000001", 1, 5));
        Assert.False(await service.CreateTicket(new TicketRequestDto { Subject = "s", CustomerRequest = "m" }));
        Assert.Null(await new MembershipService().GetMembershipDetails());
    }

    [Fact]
    public async Task RecommendedMatchesArePagedMembersOfTheOtherGender()
    {
        var viewer = Server.SignIn(Server.Member(1));
        var service = new CustomerService();
        var first = await service.GetRecommendedMatches(viewer.ProfileId, 1, 3);
        // Builds the full expected list by asking the store for page 1 with an unlimited page
        // size. Page numbers start at 1, and page 2 of size 3 is the fourth to sixth entries.
        var women = Server.Store.Recommended(Server.Store.Find(viewer.ProfileId), 1, int.MaxValue).Matches.Select(m => m.MemberId).ToList();
        Assert.Equal(women.Count, first.MaxMatches);
        Assert.Equal(women.Take(3), first.Matches.Select(m => m.MemberId));
        // Every match is checked against GenderId 2 because the viewer, Member(1), is of the other
        // gender.
        Assert.All(first.Matches, m => Assert.Equal(2, Server.Store.Find(m.MemberId).Info.GenderId));
        Assert.All(first.Matches, m => Assert.NotEmpty(m.LastSeen));
        var second = await service.GetRecommendedMatches(viewer.ProfileId, 2, 3);
        Assert.Equal(women.Skip(3).Take(3), second.Matches.Select(m => m.MemberId));
    }

    [Fact]
    public async Task ShortlistViewsAndContactDetailsFollowWhatTheMemberDidAndPaid()
    {
        var woman = Server.Member(2);
        var man = Server.SignIn(Server.Member(1));
        var service = new CustomerService();

        Assert.True(await service.ShortListmatch(woman.ProfileId, true));
        Assert.Contains(await service.GetAllShortListedMatches(), m => m.MemberId == woman.ProfileId);
        Server.SignIn(woman);
        Assert.Contains(await service.GetAllShortListedByMatches(), m => m.MemberId == man.ProfileId);
        Server.SignIn(man);
        // Passing false removes the shortlist entry added above.
        await service.ShortListmatch(woman.ProfileId, false);
        Assert.DoesNotContain(await service.GetAllShortListedMatches(), m => m.MemberId == woman.ProfileId);

        var details = await service.GetProfileDetails(woman.ProfileId);
        // Without a paid membership the phone comes back as "*****" and the full-details call
        // gives null. Opening the profile still records it as viewed.
        Assert.Equal("*****", details.PhoneNumber);
        Assert.Equal(0, details.PaidMembershipId);
        Assert.Contains(await service.GetViewedMatches(), v => v.MemberId == woman.ProfileId);
        Assert.Null(await service.GetProfileFullDetails(woman.ProfileId));

        var membership = new MembershipService();
        var order = await membership.AddOrder(new NewOrderDto { MemberId = man.ProfileId, PaymentOptionid = 1, Amount = 500 });
        // An order counts only once the store marks it paid; creating it alone unlocks nothing.
        Server.Store.MarkOrderPaid(order);
        var full = await service.GetProfileFullDetails(woman.ProfileId);
        Assert.Equal("+1" + Server.Store.Find(woman.ProfileId).Info.PhoneNumber, full.PhoneNumber);
        Assert.Equal(4, (await membership.GetMembershipDetails()).AvailableMatches);
        await service.GetProfileFullDetails(woman.ProfileId);
        // Viewing the same full profile again leaves AvailableMatches unchanged, so only the first
        // view of a profile uses up a match.
        Assert.Equal(4, (await membership.GetMembershipDetails()).AvailableMatches);
        Assert.NotEqual("*****", (await service.GetProfileDetails(woman.ProfileId)).PhoneNumber);
    }

    [Fact]
    public async Task EditedProfileAndTicketsAreStoredAndReadBack()
    {
        var member = Server.SignIn(Server.Member(2));
        var service = new CustomerService();
        var own = await service.GetEditProfileDetails(member.ProfileId);
        Assert.Equal("Meera", own.FirstName);
        Assert.Equal([1], own.Doshams);

        // Edited photos go in as Base64 strings and are read back as raw bytes, so [9, 9] must
        // come out unchanged.
        var edit = new UpdateProfileDetailsDto { MemberId = own.MemberId, FirstName = "Meena", HeightId = 4, Doshams = [2, 3], ReligionId = 1, CasteId = 3, Photos = [new() { ImageBytes = Convert.ToBase64String([9, 9]) }] };
        Assert.True(await service.SaveProfileDetails(edit));
        var saved = await service.GetEditProfileDetails(member.ProfileId);
        Assert.Equal(("Meena", 4, 3), (saved.FirstName, saved.HeightId, saved.CasteId));
        Assert.Equal([2, 3], saved.Doshams);
        Assert.Equal([9, 9], saved.Photos.Single().ImageBytes);
        // Saving details for a member id that does not exist returns false.
        Assert.False(await service.SaveProfileDetails(new UpdateProfileDetailsDto { MemberId = "TA9999999" }));

        Assert.True(await service.CreateTicket(new TicketRequestDto { Subject = "UnRegister", CustomerRequest = "Married now" }));
        Assert.Contains(Server.Store.Tickets, t => t.MemberId == member.ProfileId && t.Subject == "UnRegister" && t.Request == "Married now");
        Assert.True(await service.SubmitQuery("Question", "How do I pay?"));
        Assert.Contains(("Question", "How do I pay?"), Server.Store.Queries);
    }

    [Fact]
    public async Task SearchFindsByMemberIdAndByCasteWithinTheReligion()
    {
        var viewer = Server.SignIn(Server.Member(1));
        // The searched member gets caste 3. Her caste and height come back as display names, which
        // the search service looks up through BusinessDataService.
        var woman = Server.Member(2, casteId: 3);
        var search = new SearchProfilesService(new BusinessDataService(), new CustomerService());
        var found = await search.GetProfileBasedOnId(woman.ProfileId);
        Assert.Equal(("Reddy", "5ft 6in"), (found.Caste, found.Height));
        Assert.Null(await search.GetProfileBasedOnId("TA9999999"));

        var byCaste = await search.GetSearchedMatches(1, 3, 1, 100);
        Assert.Contains(byCaste.Matches, m => m.MemberId == woman.ProfileId);
        Assert.All(byCaste.Matches, m => Assert.Equal("Reddy", m.Caste));
        // The same caste with religion 2 finds nobody, so a search matches caste only within the
        // given religion.
        Assert.Empty((await search.GetSearchedMatches(2, 3, 1, 100)).Matches);
    }

    [Fact]
    public async Task MembershipOrdersStayUnpaidUntilTheGatewayConfirms()
    {
        var member = Server.SignIn(Server.Member(1));
        var service = new MembershipService();
        var plans = await service.GetPaymentOptions();
        Assert.Equal(4, plans.Count);
        Assert.Null(await service.GetMembershipDetails());
        var orderId = await service.AddOrder(new NewOrderDto { MemberId = member.ProfileId, PaymentOptionid = plans[1].Id, Amount = plans[1].Amount });
        Assert.False(Server.Store.OrderOf(orderId).Paid);
        Assert.Null(await service.GetMembershipDetails());
        // An amount that differs from the plan's price is refused with a null order id.
        Assert.Null(await service.AddOrder(new NewOrderDto { MemberId = member.ProfileId, PaymentOptionid = plans[1].Id, Amount = 1 }));

        Server.Store.MarkOrderPaid(orderId);
        var details = await service.GetMembershipDetails();
        // Once paid, the membership shows the chosen plan's id and its full NoOfMatches.
        Assert.Equal((plans[1].Id, plans[1].NoOfMatches), (details.PaidMemberOptionsId, details.AvailableMatches));
    }

    [Fact]
    public async Task DeviceIdIsStoredForTheMember()
    {
        // The device id is stored against a member id that was never registered. The lookup is
        // keyed only by that id.
        _ = Server.Store;
        await new NotificationsService().AddDeviceId(new DeviceIdDto { DeviceId = "device-1", MemberId = "TA0000042" });
        Assert.Equal("device-1", Server.Store.DeviceIds["TA0000042"]);
    }
}

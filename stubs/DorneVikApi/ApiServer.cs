// Stand-in for the DorneVik backend's HTTP surface: every path the app's services call, answered from
// the in-memory ApiStore. A call the app makes with a session token is refused without a valid one.
using DorneVik.Models;

namespace DorneVikApi;

public static class ApiServer
{
    public static WebApplication Create(string[] args, ApiStore store)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        store.OtpLifeSeconds = app.Configuration.GetValue("OtpSeconds", store.OtpLifeSeconds);

        // Reference data, read from the same files the app ships.
        var data = app.MapGroup("/api/BusinessData");
        data.MapGet("/basicData", () => Json(store.Raw["BasicStaticData.json"]));
        data.MapGet("/religionData", () => Json(store.Raw["ReligionStaticData.json"]));
        data.MapGet("/educationOcc", () => Json(store.Raw["EducationOccupation.json"]));
        data.MapGet("/habbits", () => Json(store.Raw["HabbitsHobbies.json"]));
        data.MapGet("/countries", () => store.Basic.Countries.Where(c => c.FrequentlyUsed == 1));
        data.MapGet("/allcountries", () => store.Basic.Countries.Where(c => c.CountryId > 0));
        data.MapGet("/getCastes", (int religionId) => store.Religion.Religions.FirstOrDefault(r => r.ReligionId == religionId)?.Castes ?? new());
        data.MapGet("/ProfileStatus", () => Enum.GetValues<ProfileStatusEnum>().Select(s => new ProfileStatus { ProfileStatusId = (int)s, Name = s.ToString() }));

        var verification = app.MapGroup("/api/Verification");
        verification.MapPost("/SendOTPToPhone", (string phoneNumber) => store.SendCode(phoneNumber));
        verification.MapPost("/SendOTPToEmail", (string email) => store.SendCode(email));
        verification.MapPost("/VerifyOTPSentToPhone", (VerifyOTPDTO verify) => store.CheckCode(verify));
        verification.MapPost("/VerifyOTPSentToEmail", (VerifyOTPDTO verify) => store.CheckCode(verify));
        verification.MapPost("/Login", (LoginRequestDto request) => store.Login(request));

        var registration = app.MapGroup("/api/Registration");
        registration.MapPost("/AddNewProfileData", (ProfileInfoDto info) => store.Register(info));
        registration.MapGet("/CheckIfProfileExists", (string phoneNo, int countryId) => store.ProfileExists(phoneNo, countryId));

        var customers = app.MapGroup("/api/customers").AddEndpointFilter(Authorize(store));
        customers.MapGet("/profileStatus", (HttpContext c) => (int)Me(c).Status);
        customers.MapGet("/gender", (HttpContext c) => Me(c).Info.GenderId);
        customers.MapGet("/recommendedMatches", (HttpContext c, int setNo, int setSize) => store.Recommended(Me(c), setNo, setSize));
        customers.MapGet("/getProfilesByCaste", (HttpContext c, int religionId, int casteId, int setNo, int setSize) => store.ByCaste(Me(c), religionId, casteId, setNo, setSize));
        customers.MapGet("/searchMember", (HttpContext c, string memberId) => store.ByMemberId(Me(c), memberId) is { } p ? Results.Ok(p) : Results.NotFound());
        customers.MapGet("/marketingImages", () => new List<MarketingImagesDto>());
        customers.MapGet("/dashboard", () => new DashboardDto());
        customers.MapPost("/submitQuery", (QueryDto q) => { store.Queries.Add((q.Subject, q.Message)); return true; });
        customers.MapPost("/uploadPictures", (HttpContext c, List<PhotoDto> photos) => { store.UploadPictures(Me(c), photos); return true; });
        customers.MapPost("/uploadVerificationId", (HttpContext c, VerificationIDDto id) => { store.UploadVerificationId(Me(c), id); return true; });
        customers.MapPost("/createTicket", (HttpContext c, TicketRequestDto t) => { store.AddTicket(Me(c), t); return true; });
        customers.MapPost("/shortlist", (HttpContext c, string profileId, bool shortListStatus) => { store.Shortlist(Me(c), profileId, shortListStatus); return true; });
        customers.MapGet("/shortlisted", (HttpContext c) => store.Shortlisted(Me(c), false));
        customers.MapGet("/shortlistedBy", (HttpContext c) => store.Shortlisted(Me(c), true));
        customers.MapGet("/viewedMatches", (HttpContext c) => store.Viewed(Me(c)));
        customers.MapGet("/editProfileDetails", (HttpContext c) => store.EditDetails(Me(c)));
        customers.MapPost("/saveProfileDetails", (HttpContext c, UpdateProfileDetailsDto d) => store.SaveDetails(Me(c), d));

        var customersV2 = app.MapGroup("/api/v2.0/customersv2").AddEndpointFilter(Authorize(store));
        customersV2.MapGet("/profileDetails", (HttpContext c, string profileId) => store.Details(Me(c), profileId) is { } p ? Results.Ok(p) : Results.NotFound());
        customersV2.MapGet("/profileFullDetails", (HttpContext c, string memberId) => store.FullDetails(Me(c), memberId) is { } p ? Results.Ok(p) : Results.StatusCode(402));

        app.MapGet("/api/membership/PaidMemberOptions", () => store.Plans);
        var membership = app.MapGroup("/api/membership").AddEndpointFilter(Authorize(store));
        membership.MapGet("/MembershipDetails", (HttpContext c) => Results.Json(store.MembershipOf(Me(c).MemberId)));
        membership.MapPost("/AddOrder", (HttpContext c, NewOrderDto order) => store.AddOrder(Me(c), order) is { } id ? Results.Json(id) : Results.BadRequest());

        app.MapPost("/Notifications/addDeviceId", (DeviceIdDto d) => { store.DeviceIds[d.MemberId ?? ""] = d.DeviceId; return true; });
        return app;
    }

    public record QueryDto(string Subject, string Message);

    static IResult Json(string text) => Results.Text(text, "application/json");

    static Member Me(HttpContext context) => (Member)context.Items["member"];

    static Func<EndpointFilterInvocationContext, EndpointFilterDelegate, ValueTask<object>> Authorize(ApiStore store) => async (context, next) =>
    {
        var member = store.Authorize(context.HttpContext.Request.Headers.Authorization.ToString());
        if (member == null) return Results.Unauthorized();
        context.HttpContext.Items["member"] = member;
        return await next(context);
    };
}

// Stand-in for the DorneVik backend's data: members, codes, matches, memberships, tickets, all kept in
// memory. The reference lists are the same JSON files the app ships in Resources/Raw.
using System.Text.Json;
using DorneVik.Models;

namespace DorneVikApi;

public class Member
{
    public string MemberId { get; set; }
    public ProfileInfoDto Info { get; set; }
    public ProfileStatusEnum Status { get; set; }
    public List<PhotoDto> Photos { get; set; } = new();
    public VerificationIDDto VerificationId { get; set; }
    public DateTime LastSeen { get; set; } = DateTime.UtcNow;
}

public record SentCode(string Destination, string Code, DateTime ExpiresAt);
public record Order(string OrderId, string MemberId, int PaymentOptionId, decimal Amount, bool Paid);
public record Ticket(string MemberId, string Subject, string Request, DateTime Raised);

public class ApiStore
{
    static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };
    readonly object gate = new();
    readonly Dictionary<string, Member> members = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, (string MemberId, DateTime Expiry)> tokens = new();
    readonly Dictionary<string, SentCode> codes = new();
    readonly HashSet<(string From, string To)> shortlist = new();
    readonly List<(string Viewer, string Viewed)> views = new();
    readonly HashSet<(string Viewer, string Viewed)> unlocked = new();
    readonly Dictionary<string, MembershipDetailsDto> memberships = new();
    readonly Dictionary<string, Order> orders = new();
    int lastNumber;

    public ApiStore(string dataFolder)
    {
        Raw = Directory.GetFiles(dataFolder, "*.json").ToDictionary(Path.GetFileName, File.ReadAllText);
        Basic = Read<RegBasicBusinessData>("BasicStaticData.json");
        Religion = Read<RegReligionBusinessData>("ReligionStaticData.json");
        EducationOcc = Read<RegEducationOccInfo>("EducationOccupation.json");
        Habbits = Read<RegHabbitsBusinessData>("HabbitsHobbies.json");
    }

    T Read<T>(string file) => JsonSerializer.Deserialize<T>(Raw[file], JsonOptions);

    public Dictionary<string, string> Raw { get; }
    public RegBasicBusinessData Basic { get; }
    public RegReligionBusinessData Religion { get; }
    public RegEducationOccInfo EducationOcc { get; }
    public RegHabbitsBusinessData Habbits { get; }
    public int OtpLifeSeconds { get; set; } = 300;
    public List<Ticket> Tickets { get; } = new();
    public List<(string Subject, string Message)> Queries { get; } = new();
    public Dictionary<string, string> DeviceIds { get; } = new();

    public List<PaidMemberOptionsDto> Plans { get; } = new()
    {
        new() { Id = 1, Name = "Silver", Amount = 500, NoOfMatches = 5, ValidityInMonths = 3 },
        new() { Id = 2, Name = "Gold", Amount = 900, NoOfMatches = 10, ValidityInMonths = 3 },
        new() { Id = 3, Name = "Diamond", Amount = 1200, NoOfMatches = 15, ValidityInMonths = 3 },
        new() { Id = 4, Name = "Platinum", Amount = 2100, NoOfMatches = 30, ValidityInMonths = 6 },
    };

    public Member Find(string memberId) { lock (gate) return members.GetValueOrDefault(memberId ?? ""); }

    public string PhoneCodeOf(int countryId) => Basic.Countries.FirstOrDefault(c => c.CountryId == countryId)?.PhoneCode;

    /// <summary>The SMS or mail gateway's part: a 6-digit code with an id, printed on the console.</summary>
    public OTPResponseDTO SendCode(string destination)
    {
        var code = Random.Shared.Next(0, 1_000_000).ToString("D6");
        var id = Guid.NewGuid().ToString("N");
        lock (gate) codes[id] = new SentCode(destination, code, DateTime.UtcNow.AddSeconds(OtpLifeSeconds));
        Console.WriteLine($"OTP for {destination}: {code}");
        return new OTPResponseDTO { otp_id = id, expiry = OtpLifeSeconds };
    }

    public string LastCodeFor(string destination)
    {
        lock (gate) return codes.Values.LastOrDefault(c => c.Destination == destination)?.Code;
    }

    public OTPVerifyStatus CheckCode(VerifyOTPDTO verify, string destination = null)
    {
        lock (gate)
        {
            if (verify == null || !codes.TryGetValue(verify.otp_id ?? "", out var sent)
                || sent.Code != verify.otp_code || (destination != null && sent.Destination != destination))
                return OTPVerifyStatus.InvalidOTP;
            return sent.ExpiresAt < DateTime.UtcNow ? OTPVerifyStatus.OTPExpired : OTPVerifyStatus.Approved;
        }
    }

    public bool ProfileExists(string phoneNo, int countryId) => FindByPhone(phoneNo, countryId) != null;

    Member FindByPhone(string phoneNo, int countryId)
    {
        lock (gate) return members.Values.FirstOrDefault(m => m.Info.PhoneNumber == phoneNo && m.Info.CountryId == countryId);
    }

    public LoginDto Login(LoginRequestDto request)
    {
        var status = CheckCode(request.VerifyOTPDTO, PhoneCodeOf(request.CountryId) + request.PhoneNumber);
        if (status != OTPVerifyStatus.Approved)
            return new LoginDto { OTPStatus = status };
        var member = FindByPhone(request.PhoneNumber, request.CountryId);
        if (member == null)
            return new LoginDto { OTPStatus = OTPVerifyStatus.OtpVerifiedForNewUser };
        return new LoginDto { OTPStatus = OTPVerifyStatus.Approved, ProfileResponseDto = Session(member) };
    }

    public ProfileResponseDto Register(ProfileInfoDto info)
    {
        if (info == null || string.IsNullOrWhiteSpace(info.PhoneNumber) || ProfileExists(info.PhoneNumber, info.CountryId))
            return new ProfileResponseDto { ErrorId = 1 };
        Member member;
        lock (gate)
        {
            member = new Member { MemberId = "TA" + (++lastNumber).ToString("D7"), Info = info, Status = ProfileStatusEnum.Registered };
            members[member.MemberId] = member;
        }
        return Session(member);
    }

    ProfileResponseDto Session(Member member)
    {
        var token = Guid.NewGuid().ToString("N");
        var expiry = DateTime.UtcNow.AddDays(30);
        lock (gate) tokens[token] = (member.MemberId, expiry);
        return new ProfileResponseDto
        {
            ErrorId = -1, Token = token, TokenExpiryDateTime = expiry, ProfileStatus = member.Status,
            FirstName = member.Info.FirstName, LastName = member.Info.LastName, ProfileId = member.MemberId,
            ReligionId = member.Info.ReligionIdId, GenderId = member.Info.GenderId
        };
    }

    /// <summary>The member a token belongs to, or null for an unknown or lapsed token.</summary>
    public Member Authorize(string token)
    {
        lock (gate)
        {
            if (token == null || !tokens.TryGetValue(token, out var t) || t.Expiry < DateTime.UtcNow) return null;
            var member = members[t.MemberId];
            member.LastSeen = DateTime.UtcNow;
            return member;
        }
    }

    public MatchesDto Recommended(Member viewer, int setNo, int setSize) =>
        Page(viewer, m => true, setNo, setSize);

    public MatchesDto ByCaste(Member viewer, int religionId, int casteId, int setNo, int setSize) =>
        Page(viewer, m => m.Info.ReligionIdId == religionId && m.Info.CasteId == casteId, setNo, setSize);

    /// <summary>Members of the other gender that pass the filter, page setNo (from 1) of setSize.</summary>
    MatchesDto Page(Member viewer, Func<Member, bool> filter, int setNo, int setSize)
    {
        List<Member> found;
        lock (gate) found = members.Values.Where(m => m.Info.GenderId != viewer.Info.GenderId && filter(m)).OrderBy(m => m.MemberId).ToList();
        return new MatchesDto
        {
            MaxMatches = found.Count,
            Matches = found.Skip(Math.Max(0, setNo - 1) * setSize).Take(setSize).Select(m => MinDetails(viewer, m)).ToList()
        };
    }

    public ProfileMinDetailsModel ByMemberId(Member viewer, string memberId)
    {
        var member = Find(memberId);
        return member == null ? null : MinDetails(viewer, member);
    }

    ProfileMinDetailsModel MinDetails(Member viewer, Member m)
    {
        var i = m.Info;
        lock (gate)
            return new ProfileMinDetailsModel
            {
                MemberId = m.MemberId, Caste = CasteOf(i)?.Name, SubCaste = CasteOf(i)?.SubCastes?.FirstOrDefault(s => s.SubCasteId == i.SubcasteId)?.Name,
                Age = Age(i.DateOfBirth), Height = Basic.Height.FirstOrDefault(h => h.HeightId == i.HeightId)?.Name,
                MaritalStatus = Basic.MaritalStatuses.FirstOrDefault(s => s.MaritalStatusId == i.MaritalStatusId)?.Name,
                Photos = m.Photos.Take(1).ToList(), IsIDVerified = m.VerificationId != null,
                Education = EducationOcc.Educations.FirstOrDefault(e => e.EducationId == i.EducationId)?.Name,
                Occupation = EducationOcc.Occupations.FirstOrDefault(o => o.OccupationId == i.OccupationId)?.Name,
                AnnualIncome = EducationOcc.AnnualIncomes.FirstOrDefault(a => a.AnnualIncomeId == i.AnnualIncomeId)?.Name,
                LastSeenDateTime = m.LastSeen, PaidMemberOptionsId = ActivePlan(m.MemberId)?.PaidMemberOptionsId ?? 0,
                ProfileViewedBefore = views.Contains((viewer.MemberId, m.MemberId)),
                IsShortListed = shortlist.Contains((viewer.MemberId, m.MemberId)),
            };
    }

    Caste CasteOf(ProfileInfoDto i) =>
        Religion.Religions.FirstOrDefault(r => r.ReligionId == i.ReligionIdId)?.Castes?.FirstOrDefault(c => c.CasteId == i.CasteId);

    static int Age(DateTime dob)
    {
        var age = DateTime.Today.Year - dob.Year;
        return DateTime.Today < dob.Date.AddYears(age) ? age - 1 : age;
    }

    /// <summary>A profile as another member sees it: the contact details masked until unlocked.</summary>
    public ProfileDetailsModel Details(Member viewer, string memberId)
    {
        var m = Find(memberId);
        if (m == null) return null;
        lock (gate)
        {
            views.Remove((viewer.MemberId, m.MemberId));
            views.Add((viewer.MemberId, m.MemberId));
        }
        return FullModel(viewer, m, unlocked.Contains((viewer.MemberId, m.MemberId)));
    }

    /// <summary>
    /// Unlocks a profile for a paying member, using one of the matches left; null when the viewer
    /// has no plan or no match left.
    /// </summary>
    public ProfileDetailsModel FullDetails(Member viewer, string memberId)
    {
        var m = Find(memberId);
        if (m == null) return null;
        lock (gate)
        {
            if (!unlocked.Contains((viewer.MemberId, m.MemberId)))
            {
                var plan = ActivePlan(viewer.MemberId);
                if (plan == null || plan.AvailableMatches <= 0) return null;
                plan.AvailableMatches--;
                unlocked.Add((viewer.MemberId, m.MemberId));
            }
        }
        return FullModel(viewer, m, true);
    }

    ProfileDetailsModel FullModel(Member viewer, Member m, bool open)
    {
        var i = m.Info;
        const string mask = "*****";
        return new ProfileDetailsModel
        {
            MemberId = m.MemberId, Firstname = i.FirstName, LastName = i.LastName,
            PhoneNumber = open ? PhoneCodeOf(i.CountryId) + i.PhoneNumber : mask, Email = open ? i.Email : mask,
            FutureGoals = open ? i.FutureGoals : mask, EducationDetails = open ? i.EducationDetails : mask,
            LinkedInURL = open ? i.LinkedInProfile : mask, FacebookURL = open ? i.FacebookProfile : mask,
            PaidMembershipId = ActivePlan(viewer.MemberId)?.PaidMemberOptionsId ?? 0,
            ProfileId = int.Parse(m.MemberId[2..]), DateOfBirth = i.DateOfBirth, AboutMe = i.AboutMe,
            ProfileCreatedFor = Basic.ProfileFor.FirstOrDefault(p => p.ProfileForId == i.ProfileForId)?.Name,
            Height = Basic.Height.FirstOrDefault(h => h.HeightId == i.HeightId)?.Name,
            MaritalStatus = Basic.MaritalStatuses.FirstOrDefault(s => s.MaritalStatusId == i.MaritalStatusId)?.Name,
            Photos = new(m.Photos), IsIDVerified = m.VerificationId != null, OccupationDetails = i.OccupationDetails ?? "",
            Education = EducationOcc.Educations.FirstOrDefault(e => e.EducationId == i.EducationId)?.Name,
            Occupation = EducationOcc.Occupations.FirstOrDefault(o => o.OccupationId == i.OccupationId)?.Name,
            JobLocation = Basic.Countries.FirstOrDefault(c => c.CountryId == i.JobLocation)?.Name,
            AnnualIncome = EducationOcc.AnnualIncomes.FirstOrDefault(a => a.AnnualIncomeId == i.AnnualIncomeId)?.Name,
            NoOfBrothers = i.NoOfBrothers, NoOfBrothersMarried = i.NoOfBrothersMarried, NoOfSisters = i.NoOfSisters,
            NoOfSistersMarried = i.NoOfSistersMarried, FatherOccupation = i.FatherOccupation, MotherOccupation = i.MotherOccupation,
            FamilyStatus = Basic.FamilyStatuses.FirstOrDefault(f => f.FamilyStatusId == i.FamilyStatusId)?.Name,
            FamilyFrom = i.FamilyFrom, FamilyCurrentLocation = i.FamilyCurrentLocation,
            SmokeChoice = Habbits.HealthChoices.FirstOrDefault(c => c.HealthChoicesId == i.SmokeChoiceId)?.Name,
            DrinkChoice = Habbits.HealthChoices.FirstOrDefault(c => c.HealthChoicesId == i.DrinkChoiceId)?.Name,
            CookingChoice = Habbits.CookingOptions.FirstOrDefault(c => c.CookingChoicesId == i.CookingChoiceId)?.Name,
            EatingChoice = Habbits.EatingChoices.FirstOrDefault(c => c.EatingChoicesId == i.EatingChoiceId)?.Name,
            MoneyChoice = Habbits.MoneyChoices.FirstOrDefault(c => c.MoneyChoicesId == i.MoneyChoiceId)?.Name,
            Hobbies = i.Hobbies, Religion = Religion.Religions.FirstOrDefault(r => r.ReligionId == i.ReligionIdId)?.Name,
            Caste = CasteOf(i)?.Name, Subcaste = CasteOf(i)?.SubCastes?.FirstOrDefault(s => s.SubCasteId == i.SubcasteId)?.Name,
            OpenToMarryAnyCaste = i.OpenToMarryAnyCaste, Gothram = i.Gothram,
            Doshams = (i.Doshams ?? new()).Select(d => Religion.Doshams.FirstOrDefault(x => x.DoshamId == d)?.Name).ToList(),
            ProfileStatus = m.Status.ToString(),
        };
    }

    public void Shortlist(Member viewer, string memberId, bool add)
    {
        lock (gate)
        {
            if (add) shortlist.Add((viewer.MemberId, memberId));
            else shortlist.Remove((viewer.MemberId, memberId));
        }
    }

    public List<ShortListedMatchModel> Shortlisted(Member viewer, bool byOthers)
    {
        List<Member> found;
        lock (gate)
            found = shortlist.Where(s => (byOthers ? s.To : s.From) == viewer.MemberId)
                .Select(s => members.GetValueOrDefault(byOthers ? s.From : s.To)).Where(m => m != null).ToList();
        return found.Select(m => MinDetails(viewer, m)).Select(p => new ShortListedMatchModel
        {
            MemberId = p.MemberId, Caste = p.Caste, SubCaste = p.SubCaste, Age = p.Age, Height = p.Height, MaritalStatus = p.MaritalStatus,
            Education = p.Education, Occupation = p.Occupation, AnnualIncome = p.AnnualIncome, ProfileId = int.Parse(p.MemberId[2..])
        }).ToList();
    }

    public List<ViewedMatchesModel> Viewed(Member viewer)
    {
        List<Member> found;
        lock (gate) found = views.Where(v => v.Viewer == viewer.MemberId).Select(v => members[v.Viewed]).ToList();
        return found.Select(m => MinDetails(viewer, m)).Select(p => new ViewedMatchesModel
        {
            MemberId = p.MemberId, Age = p.Age, Height = p.Height, Caste = p.Caste, MaritalStatus = p.MaritalStatus,
            AnnualIncome = p.AnnualIncome, Education = p.Education, Occupation = p.Occupation, Photos = p.Photos
        }).ToList();
    }

    /// <summary>The photos move a new member on to status 2, the identity document to 3.</summary>
    public void UploadPictures(Member member, List<PhotoDto> photos)
    {
        lock (gate)
        {
            member.Photos = (photos ?? new()).Where(p => p?.ImageBytes?.Length > 0).ToList();
            if (member.Status < ProfileStatusEnum.PhotosUploaded) member.Status = ProfileStatusEnum.PhotosUploaded;
        }
    }

    public void UploadVerificationId(Member member, VerificationIDDto id)
    {
        lock (gate)
        {
            member.VerificationId = id;
            if (member.Status < ProfileStatusEnum.IdUploaded) member.Status = ProfileStatusEnum.IdUploaded;
        }
    }

    public void AddTicket(Member member, TicketRequestDto request)
    {
        lock (gate) Tickets.Add(new Ticket(member.MemberId, request.Subject, request.CustomerRequest, request.TicketRaisedDateTime));
    }

    public ProfileDetailsDto EditDetails(Member member)
    {
        var i = member.Info;
        var dto = new ProfileDetailsDto { Photos = new(member.Photos) };
        CopyFields(i, dto, member);
        return dto;
    }

    static void CopyFields(ProfileInfoDto i, ProfileEditFields d, Member m)
    {
        d.MemberId = m.MemberId; d.PhoneNumber = i.PhoneNumber; d.FacebookURL = i.FacebookProfile; d.FirstName = i.FirstName;
        d.LastName = i.LastName; d.Email = i.Email; d.HeightId = i.HeightId; d.Gothram = i.Gothram; d.FutureGoals = i.FutureGoals;
        d.FamilyFrom = i.FamilyFrom; d.AboutMe = i.AboutMe; d.DateOfBirth = i.DateOfBirth; d.Doshams = i.Doshams ?? new();
        d.NoOfBrothersMarried = i.NoOfBrothersMarried; d.NoOfBrothers = i.NoOfBrothers; d.NoOfSistersMarried = i.NoOfSistersMarried;
        d.NoOfSisters = i.NoOfSisters; d.MaritalStatusId = i.MaritalStatusId; d.EducationId = i.EducationId; d.OccupationId = i.OccupationId;
        d.JobLocationId = i.JobLocation; d.OccupationDetails = i.OccupationDetails; d.AnnualIncomeId = i.AnnualIncomeId;
        d.FamilyStatusId = i.FamilyStatusId; d.ReligionId = i.ReligionIdId; d.CasteId = i.CasteId; d.SubcasteId = i.SubcasteId;
        d.OpenToMarryAnyCaste = i.OpenToMarryAnyCaste; d.SmokeChoiceId = i.SmokeChoiceId; d.DrinkChoiceId = i.DrinkChoiceId;
        d.CookingChoiceId = i.CookingChoiceId; d.EatingChoiceId = i.EatingChoiceId; d.MoneyChoiceId = i.MoneyChoiceId;
        d.FamilyCurrentLocation = i.FamilyCurrentLocation; d.EducationDetails = i.EducationDetails; d.FatherOccupation = i.FatherOccupation;
        d.MotherOccupation = i.MotherOccupation; d.Hobbies = i.Hobbies; d.LinkedInURL = i.LinkedInProfile; d.ProfileCreatedForId = i.ProfileForId;
    }

    /// <summary>Stores an edited profile; only the member's own, and the phone stays as registered.</summary>
    public bool SaveDetails(Member member, UpdateProfileDetailsDto d)
    {
        if (d == null || !string.Equals(d.MemberId, member.MemberId, StringComparison.OrdinalIgnoreCase)) return false;
        lock (gate)
        {
            var i = member.Info;
            i.FacebookProfile = d.FacebookURL; i.FirstName = d.FirstName; i.LastName = d.LastName; i.Email = d.Email; i.HeightId = d.HeightId;
            i.Gothram = d.Gothram; i.FutureGoals = d.FutureGoals; i.FamilyFrom = d.FamilyFrom; i.AboutMe = d.AboutMe; i.DateOfBirth = d.DateOfBirth;
            i.Doshams = d.Doshams; i.NoOfBrothersMarried = d.NoOfBrothersMarried; i.NoOfBrothers = d.NoOfBrothers;
            i.NoOfSistersMarried = d.NoOfSistersMarried; i.NoOfSisters = d.NoOfSisters; i.MaritalStatusId = d.MaritalStatusId;
            i.EducationId = d.EducationId; i.OccupationId = d.OccupationId; i.JobLocation = d.JobLocationId; i.OccupationDetails = d.OccupationDetails;
            i.AnnualIncomeId = d.AnnualIncomeId; i.FamilyStatusId = d.FamilyStatusId; i.ReligionIdId = d.ReligionId; i.CasteId = d.CasteId;
            i.SubcasteId = d.SubcasteId; i.OpenToMarryAnyCaste = d.OpenToMarryAnyCaste; i.SmokeChoiceId = d.SmokeChoiceId;
            i.DrinkChoiceId = d.DrinkChoiceId; i.CookingChoiceId = d.CookingChoiceId; i.EatingChoiceId = d.EatingChoiceId;
            i.MoneyChoiceId = d.MoneyChoiceId; i.FamilyCurrentLocation = d.FamilyCurrentLocation; i.EducationDetails = d.EducationDetails;
            i.FatherOccupation = d.FatherOccupation; i.MotherOccupation = d.MotherOccupation; i.Hobbies = d.Hobbies;
            i.LinkedInProfile = d.LinkedInURL; i.ProfileForId = d.ProfileCreatedForId;
            var photos = (d.Photos ?? new()).Where(p => !string.IsNullOrEmpty(p?.ImageBytes)).Select(p => new PhotoDto { ImageBytes = Convert.FromBase64String(p.ImageBytes) }).ToList();
            if (photos.Count > 0) member.Photos = photos;
        }
        return true;
    }

    /// <summary>The member's plan while it runs, else null.</summary>
    public MembershipDetailsDto ActivePlan(string memberId)
    {
        lock (gate) return memberships.TryGetValue(memberId, out var plan) && plan.ExpiryDate > DateTime.UtcNow ? plan : null;
    }

    public MembershipDetailsDto MembershipOf(string memberId) { lock (gate) return memberships.GetValueOrDefault(memberId); }

    /// <summary>Billing: an order is recorded unpaid; nothing over HTTP pays it.</summary>
    public string AddOrder(Member member, NewOrderDto order)
    {
        var plan = Plans.FirstOrDefault(p => p.Id == order?.PaymentOptionid);
        if (plan == null || order.Amount != plan.Amount) return null;
        var id = "ORD" + Guid.NewGuid().ToString("N")[..10].ToUpperInvariant();
        lock (gate) orders[id] = new Order(id, member.MemberId, plan.Id, plan.Amount, false);
        return id;
    }

    public Order OrderOf(string orderId) { lock (gate) return orders.GetValueOrDefault(orderId); }

    /// <summary>For tests only, in process: the payment gateway's confirmation of an order.</summary>
    public void MarkOrderPaid(string orderId)
    {
        lock (gate)
        {
            var order = orders[orderId];
            var plan = Plans.First(p => p.Id == order.PaymentOptionId);
            orders[orderId] = order with { Paid = true };
            memberships[order.MemberId] = new MembershipDetailsDto
            {
                PaidMemberOptionsId = plan.Id, ExpiryDate = DateTime.UtcNow.AddMonths(plan.ValidityInMonths), AvailableMatches = plan.NoOfMatches
            };
        }
    }
}

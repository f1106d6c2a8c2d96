using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using DorneVik.Models;
using DorneVik.Models.Helpers;
using DorneVikApi;
using DorneVikHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorneVik.Tests;

/// <summary>
/// The server stand-in, started once in the test run on a free loopback port, with the services'
/// host setting pointing at it.
/// </summary>
public static class Server
{
    static readonly Lazy<ApiStore> store = new(() =>
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var url = $"http://127.0.0.1:{port}";
        Environment.SetEnvironmentVariable("DORNEVIK_API_HOST", url);
        var apiStore = new ApiStore(Path.Combine(AppContext.BaseDirectory, "Data"));
        ApiServer.Create(["--urls", url], apiStore).StartAsync().GetAwaiter().GetResult();
        return apiStore;
    });

    static int lastPhone = 5550000;

    public static ApiStore Store => store.Value;

    public static string NewPhone() => "555" + Interlocked.Increment(ref lastPhone);

    /// <summary>A member made directly in the store: the data a finished registration leaves.</summary>
    public static ProfileResponseDto Member(int genderId, string phone = null, int casteId = 1, ProfileStatusEnum status = ProfileStatusEnum.IdUploaded, int religionId = 1)
    {
        var session = Store.Register(new ProfileInfoDto
        {
            GenderId = genderId, ProfileForId = 1, FirstName = genderId == 1 ? "Arjun" : "Meera", LastName = "Rao",
            DateOfBirth = new DateTime(1996, 5, 10), CountryId = 115, PhoneNumber = phone ?? NewPhone(), Email = "member@mail.example",
            HeightId = 3, MaritalStatusId = 1, AboutMe = "About me", EducationId = 2, OccupationId = 1, JobLocation = 52,
            AnnualIncomeId = 2, FamilyStatusId = 1, SmokeChoiceId = 1, DrinkChoiceId = 1, CookingChoiceId = 1, EatingChoiceId = 1,
            MoneyChoiceId = 1, ReligionIdId = religionId, CasteId = casteId, Doshams = [1], FutureGoals = "Goals", EducationDetails = "MSc",
            LinkedInProfile = "linkedin.example/member", FacebookProfile = "facebook.example/member"
        });
        Store.Find(session.ProfileId).Status = status;
        session.ProfileStatus = status;
        return session;
    }

    /// <summary>The services read the session from BootstrapData, as after a login.</summary>
    public static ProfileResponseDto SignIn(ProfileResponseDto session)
    {
        BootstrapData.Token = session.Token;
        BootstrapData.MemberId = session.ProfileId;
        return session;
    }

    public static string CodeFor(string destination) => Store.LastCodeFor(destination);

    public static string PhoneOf(ProfileResponseDto member) => Store.Find(member.ProfileId).Info.PhoneNumber;

    /// <summary>A picture file of the given size.</summary>
    public static string Picture(int bytes)
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("dornevik-photo").FullName, "photo.jpg");
        File.WriteAllBytes(path, Enumerable.Range(0, bytes).Select(i => (byte)(i * 7)).ToArray());
        return path;
    }
}

/// <summary>The app in the host stand-in, on a device of its own, against the server stand-in.</summary>
public sealed class App : IDisposable
{
    readonly string device = Directory.CreateTempSubdirectory("dornevik-device").FullName;
    public AppHost Host { get; }
    public StringWriter Output { get; } = new();
    public string Screen { get; private set; }

    /// <summary>
    /// Starts the app; a session, if given, is stored on the device as a login leaves it. The app's
    /// package files come from the build's Raw folder unless another folder is given.
    /// </summary>
    public App(ProfileResponseDto session = null, DateTime? tokenExpiry = null, string package = null)
    {
        _ = Server.Store;
        if (session != null)
        {
            File.WriteAllText(Path.Combine(device, "securestorage.json"), JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["oauth_token"] = session.Token, ["TokenExp"] = (tokenExpiry ?? session.TokenExpiryDateTime).Date.ToString(),
                ["status"] = ((int)session.ProfileStatus).ToString(), ["FN"] = session.FirstName, ["LN"] = session.LastName,
                ["ID"] = session.ProfileId, ["ReligionID"] = session.ReligionId.ToString(), ["GenderID"] = session.GenderId.ToString()
            }));
        }
        Host = new AppHost(package ?? Path.Combine(AppContext.BaseDirectory, "Raw"), device, Output) { SettleTime = TimeSpan.FromMilliseconds(150) };
        Host.Start();
        Screen = Host.Show();
    }

    public string Route => Main(() => Host.Shell.CurrentState.Location.ToString());

    public Page Page => Main(() => Host.Shell.Navigation.ModalStack.LastOrDefault() ?? Host.Shell.CurrentPage);

    public T ViewModel<T>() => Main(() => (T)Page.BindingContext);

    public T Main<T>(Func<T> function) => Host.Loop.Invoke(function);

    public void Main(Action action) => Host.Loop.Invoke(() => { action(); return 0; });

    /// <summary>Types a command as the user does.</summary>
    public string Run(string command) => Screen = Host.Execute(command);

    /// <summary>Taps the element whose line on the screen holds the text (the nth such line).</summary>
    public string Tap(string element, int nth = 0) => Run($"tap {Number(element, nth)}");

    public string Type(string element, string text) => Run($"type {Number(element)} {text}");

    public string Pick(string dropDown, string item) => Run($"pick {Number($"dropdown \"{dropDown}\"")} {item}");

    public int Number(string text, int nth = 0)
    {
        var line = Screen.Split('\n').Where(l => l.TrimStart().StartsWith('[') && l.Contains(text)).Skip(nth).FirstOrDefault()
                   ?? throw new InvalidOperationException($"no element \"{text}\" on the screen:\n{Screen}");
        return int.Parse(line.TrimStart()[1..line.TrimStart().IndexOf(']')]);
    }

    /// <summary>The alerts shown so far, as the host printed them.</summary>
    public string Alerts => string.Join("\n", Output.ToString().Split('\n').Where(l => l.StartsWith("ALERT")));

    /// <summary>The errors that reached the main thread unhandled: on a phone, each ends the app.</summary>
    public string Crashes => string.Join("\n", Output.ToString().Split('\n').Where(l => l.StartsWith("! ")));

    /// <summary>Waits for the condition, as a user waits for the screen.</summary>
    public void WaitFor(Func<bool> condition, int seconds = 10)
    {
        var until = DateTime.UtcNow.AddSeconds(seconds);
        while (!Main(condition))
        {
            if (DateTime.UtcNow > until) throw new TimeoutException($"the app did not get there:\n{Host.Show()}\n{Output}");
            Thread.Sleep(50);
        }
        Screen = Host.Show();
    }

    public string Stored(string key) => Main(() => SecureStorage.Default.GetAsync(key)).Result;

    public void Dispose() => Host.Dispose();
}

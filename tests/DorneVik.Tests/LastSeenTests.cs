using DorneVik.Service.Helpers;
using Xunit;

namespace DorneVik.Tests;

public class LastSeenTests
{
    [Fact]
    public void LastSeenNamesTheLargestWholeUnit()
    {
        var now = DateTime.UtcNow;
        Assert.Equal("3 days", Helpers.CalculateLastSeen(now.AddDays(-3).AddHours(-5)));
        Assert.Equal("5 hours", Helpers.CalculateLastSeen(now.AddHours(-5).AddMinutes(-1)));
        Assert.Equal("7 minutes", Helpers.CalculateLastSeen(now.AddMinutes(-7).AddSeconds(-2)));
    }
}

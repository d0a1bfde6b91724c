/*
 * Checks three results: 25 hours give 90000 (25 × 3600 seconds), an empty banner string gives an
 * empty banner result, and a numeric userId in JSON reads back as its digit string.
 */
using System;
using LitJson;
using Xunit;

// The three mended slips.
public class GameManagerTests
{
    [Fact]
    public void MendedSlipsGiveTheRightResults()
    {
        Assert.Equal(90000f, UtilityScript.GetTotalTime(TimeSpan.FromHours(25)));
        Assert.Empty(new ForceUpdateScript.SettingsResponseData { carouselBanner = "" }.GetCarouselBanner());
        var player = new PlayerData(JsonMapper.ToObject("{\"userId\":9876543210,\"userName\":\"p\",\"isFirstDrop\":false,\"isMiddleDrop\":false,\"isBlocked\":false,\"isGameBlock\":false}"));
        Assert.Equal("9876543210", player.userId);
    }
}

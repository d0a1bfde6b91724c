using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Xunit;

// The project's own classes that the build lacked: GameManager's running tables and saved records, GameData,
// and the three mended slips.
public class GameManagerTests
{
    static GameData Table(string tableId, GameMode mode, float entryFee)
    {
        GameData game = new GameData(new RoomData { roomId = tableId, gameMode = mode, entryFee = entryFee, type = GameType.Pool });
        game.SetSocketTableId(tableId);
        game.sceneObject = new GameObject("Table " + tableId);
        return game;
    }

    [Fact]
    public void RunningTablesAreAddedSwitchedRemovedAndLimitedToThree()
    {
        using var app = new TestApp(boot: false);
        GameManager manager = new GameObject("Boot").AddComponent<GameManager>();
        GameData a = Table("a", GameMode.Cash, 10), b = Table("b", GameMode.Practice, 50), c = Table("c", GameMode.Cash, 5), d = Table("d", GameMode.Cash, 1);
        foreach (GameData g in new[] { a, b, c, d }) { GameData t = g; manager.AddGame(ref t); }
        Assert.Equal(3, manager.GetAllGames().Count);
        Assert.DoesNotContain(d, manager.GetAllGames());
        Assert.Equal(15, manager.GetTotalAmountInvestedInGame());
        Assert.True(manager.IsPlayingToThisTable(new RoomData { roomId = "b" }));

        manager.SwitchTable("b");
        Assert.True(b.isTableVisible);
        Assert.False(a.isTableVisible);
        Assert.Equal(Vector3.zero, a.sceneObject.transform.localScale);

        manager.RemoveGame(ref b, true);
        Assert.True(manager.SwitchToOtherTable());
        Assert.True(a.isTableVisible);
        Assert.DoesNotContain("\"b\"", PlayerPrefs.GetString("PreviousRunningGames"));
    }

    [Fact]
    public void CardGroupingAndRunningGamesAreKeptAndReadBackThroughPlayerPrefs()
    {
        using var app = new TestApp(boot: false);
        GameManager manager = new GameObject("Boot").AddComponent<GameManager>();
        var cards = new List<Card>();
        for (int i = 0; i < 3; i++)
        {
            Card card = new GameObject("Card").AddComponent<Card>();
            card.SetCardData(new CardData(new ServerCardObject { cardIndex = 40 + i, cardNumber = 5 + i, cardTypeValue = 2 }), false);
            card.SetGroupId(i == 2 ? 2 : 1);
            cards.Add(card);
        }
        GameData table = Table("t1", GameMode.Cash, 10);
        manager.AddGame(ref table);
        manager.StoreCardGroupingData(cards, "t1");
        manager.StoreCardGroupingData(cards, "gone");
        manager.UpdateCardGroupingRecords();

        var groups = manager.GetCardGroupingData("t1");
        Assert.Equal(new long[] { 40, 41, 42 }, groups.ConvertAll(g => g.cardID).ToArray());
        Assert.Equal(new[] { 1, 1, 2 }, groups.ConvertAll(g => g.groupID).ToArray());
        Assert.Null(manager.GetCardGroupingData("gone"));

        var saved = Newtonsoft.Json.Linq.JObject.Parse(PlayerPrefs.GetString("PreviousRunningGames"))["runningGames"][0].ToObject<GameData.SerializableData>();
        GameData back = new GameData(saved);
        Assert.Equal("t1", back.GetSocketTableId());
        Assert.Equal("t1", back.roomData.roomId);
    }

    [Fact]
    public void GameDataKeepsItsSocketTableIdInItsSerializableCopy()
    {
        GameData game = new GameData(new RoomData { roomId = "r" });
        game.SetSocketTableId("socket-7");
        game.IsReconnecting = true;
        GameData.SerializableData copy = new GameData.SerializableData(game.GetSerializableData());
        Assert.Equal("socket-7", copy._socketTableId);
        Assert.True(copy.IsReconnecting);
        Assert.Equal("socket-7", new GameData(copy).GetSocketTableId());
    }

    [Fact]
    public void MendedSlipsGiveTheRightResults()
    {
        Assert.Equal(90000f, UtilityScript.GetTotalTime(TimeSpan.FromHours(25)));
        Assert.Empty(new ForceUpdateScript.SettingsResponseData { carouselBanner = "" }.GetCarouselBanner());
        var player = new PlayerData(JsonMapper.ToObject("{\"userId\":9876543210,\"userName\":\"p\",\"isFirstDrop\":false,\"isMiddleDrop\":false,\"isBlocked\":false,\"isGameBlock\":false}"));
        Assert.Equal("9876543210", player.userId);
    }
}

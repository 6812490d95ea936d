using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

// J1 and J2: a run started from the main menu, saved, and loaded again from the menu.
public class NewGameTests
{
    /// <summary>The player's way from the first start's menu to the store: welcome, specialization, perks, difficulty.</summary>
    public const string NewGame = "click Close\nclick New Game\nclick continueButton\nclick continueButton\nclick continueButton\nwait 200";

    /// <summary>The same with the difficulty screen's skip-intro option ticked by its label (and the first run's confirmation).</summary>
    public const string SkipIntroNewGame = "click Close\nclick New Game\nclick continueButton\nclick continueButton\nclick new_skip_intro\nclick Yes\nclick continueButton\nwait 200";

    [Fact]
    public void NewGameFromTheMenuOpensDayOneAndWritesItsSave()
    {
        string data = GameRun.Start();
        GameRun.Run(NewGame);

        Assert.Equal(Scenes.Store, SceneManager.GetActiveScene().name);
        Assert.Equal(1, StoreStation.Instance.dayCounter);
        Assert.True(File.Exists(Path.Combine(data, SaveFiles.Slot(PlayerStore.Instance.saveSlotId))));
        Assert.Equal(1, SaveFiles.IndexLoad<int>("totalRunCount", 0));
        Assert.Contains(PlayerStore.Instance.saveSlotId, SaveFiles.IndexLoad("activeSaveSlotId", new System.Collections.Generic.List<int>()));
        Assert.Empty(GameRun.Errors());
    }

    [Fact]
    public void SkippingTheIntroFromItsLabelKeepsTheDifficultyAndStartsPastTheLessons()
    {
        GameRun.Start();
        GameRun.Run(SkipIntroNewGame);

        Assert.Equal(Scenes.Store, SceneManager.GetActiveScene().name);
        Assert.Equal(("normal", true), (NewGameData.Instance.difficultyId, PlayerStore.Instance.skipIntro));
        Assert.True(PlayerStore.Instance.isBargainIntroduced);
        Assert.Empty(GameRun.Errors());
    }

    [Fact]
    public void ASavedRunLoadsFromTheMenuAtTheNextStart()
    {
        string data = GameRun.Start();
        GameRun.Run(NewGame);
        PlayerStore.Instance.playerCash += 123;
        int cash = PlayerStore.Instance.playerCash;
        PlayerStore.Instance.SaveGame();

        GameRun.Start(Scenes.Menu, data);
        GameRun.Run("click Load Game\nclick Load Latest\nwait 200");

        Assert.Equal(Scenes.Store, SceneManager.GetActiveScene().name);
        Assert.Equal(cash, PlayerStore.Instance.playerCash);
        Assert.Equal(1, StoreStation.Instance.dayCounter);
        Assert.Empty(GameRun.Errors());
    }
}

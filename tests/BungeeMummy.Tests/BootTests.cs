/*
 * Boots the game through GameTest.BootGame and checks three things: a first boot reaches MainMenu
 * with the beta flag off, locally saved values come back after the host and singletons are reset
 * and the game boots again, and a zero-byte settings file does not stop the boot.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootLoadsTheStoresAndReachesTheMainMenu()
    {
        GameManager manager = BootGame();

        Assert.NotNull(manager);
        // With true as the default, only a stored false makes this pass.
        Assert.False(DataManager.Instance.GameSettings.Get("IsBetaVersion", true));
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Empty(Host.ScriptExceptions);
    }

    [Fact]
    public void SecondBootReadsBackWhatTheFirstSaved()
    {
        BootGame();
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 340);
        DataManager.Instance.GameSettings.Set("SelectedSkin", 2);
        DataManager.Instance.SaveAllLocal();

        Host.Reset();
        ResetSingletons();
        BootGame();

        Assert.Equal(340, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.Equal(2, DataManager.Instance.GameSettings.Get<int>("SelectedSkin", 0));
    }

    [Fact]
    public void BootWithAnEmptySaveFileStillReachesTheMainMenu()
    {
        File.WriteAllBytes(Path.Combine(DataPath, "GAMESETTINGS.settings"), new byte[0]);

        BootGame();

        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Empty(Host.ScriptExceptions);
    }
}

/*
 * Checks DataManager's stores after a full boot. Running Init again keeps earlier changes and
 * calls back once, and the inventory turns down spends it cannot cover. With the game service
 * signed in, Init merges the local inventory with the cloud slot, keeping the larger amount of
 * each item.
 */
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void InitCallsBackOnceWhenEveryStoreIsLoadedAgainAfterAReinit()
    {
        BootGame();
        LevelSequence.WorldLevel level = new LevelSequence.WorldLevel(LevelSequence.Worlds.Temple, LevelSequence.Levels.LevelFour);
        DataManager.Instance.Worlds.UnlockWorldLevel(level);
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 75);
        DataManager.Instance.GameSettings.Set("GoogleGameAuthAccepted", true);
        int calls = 0;

        // Init starts inside the host and gets five frames, so the callback count is taken after
        // any loading spread over frames.
        Host.Run(() => DataManager.Instance.Init(() => calls++));
        Host.Step(5);

        Assert.Equal(1, calls);
        Assert.True(DataManager.Instance.Worlds.IsLevelUnlocked(level));
        Assert.Equal(75, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.True(DataManager.Instance.GameSettings.Get("GoogleGameAuthAccepted", false));
    }

    [Fact]
    public void InventoryRefusesToOverspend()
    {
        BootGame();
        InventoryDataManager inventory = DataManager.Instance.Inventory;
        inventory.SetItemGained(InventoryDataManager.Items.Scarab, 150);

        // Asking for 200 of the 150 held fails and leaves 150; Armour was never gained, so using
        // even one fails.
        Assert.False(inventory.SetItemUsed(InventoryDataManager.Items.Scarab, 200));
        Assert.Equal(150, inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.False(inventory.SetItemUsed(InventoryDataManager.Items.Armour, 1));
        Assert.True(inventory.SetItemUsed(InventoryDataManager.Items.Scarab, 150));
        Assert.Equal(0, inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
    }

    [Fact]
    public void SignedInInventoryIsMergedWithTheCloudSlotKeepingTheLargerAmounts()
    {
        BootGame();
        SignInManager.Instance.GoogleGameService.SignIn(null, null);
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Scarab, 500);
        // The cloud slot keeps 500 scarabs, while the local save below holds 500 - 450 = 50
        // scarabs and 2 armour, so the merge gives max(500, 50) = 500 and max(0, 2) = 2.
        DataManager.Instance.Inventory.Save(DataProcessType.Both);
        DataManager.Instance.Inventory.SetItemUsed(InventoryDataManager.Items.Scarab, 450);
        DataManager.Instance.Inventory.SetItemGained(InventoryDataManager.Items.Armour, 2);
        DataManager.Instance.Inventory.Save(DataProcessType.LocalOnly);

        Host.Run(() => DataManager.Instance.Init(null));
        Host.Step(5);

        Assert.Equal(500, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Scarab));
        Assert.Equal(2, DataManager.Instance.Inventory.GetItemAmount(InventoryDataManager.Items.Armour));
    }
}

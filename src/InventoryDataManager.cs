/*
 * Holds the player's item counts as a list of item and amount pairs, saved as a local file and as
 * JSON in the Inventory cloud slot. Init loads the local file, then requests the cloud slot. On
 * success, the two are merged and written back to both. When the slot does not exist yet, the
 * local inventory is uploaded. On either path, the callback passed to Init runs. Counts are
 * changed through SetItemGained and SetItemUsed and persisted by Save.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JsonFx.Json;

public class InventoryDataManager
{
    public enum Items
    {
        None,
        Scarab,
        ElixirOfLife,
        DoubleLengthBandage,
        FeatherFall,
        StunBandage,
        StrongBandage,
        MaduFly,
        FloatingBalloon,
        Armour,
        DefaultSkin,
        MetalSkin,
        NinjaSkin,
        AstronautSkin,
        PirateSkin,
        ZombieSkin,
        GangsterSkin,
        SantaSkin,
        SnakeSTL,
        CobraBossSTL,
        BungeeMummySTL,
        ChameleonBossSTL
    }

    [Serializable]
    public class InventoryItemData
    {
        /// <summary>
        /// Defaults to item None with amount 0.
        /// </summary>
        public InventoryItemData()
            : this(Items.None, 0)
        {
        }

        public InventoryItemData(Items item, int amount)
        {
            Item = item;
            Amount = amount;
        }

        public Items Item { get; set; }
        public int Amount { get; set; }
    }

    #region FIELDS
    private const string INVENTORY_FILE_NAME = "INVENTORYDATA.settings";

    // EVENT HANDLERS
    private Action _onDone;

    // DATA HANDLERS
    private GoogleGameServicesDataHandler _googleHandler;
    private LocalDataHandler _localHandler;

    // VARIABLES
    private List<InventoryItemData> _localData;
    #endregion

    #region CONSTRUCTOR
    public InventoryDataManager()
    {
        _googleHandler = new GoogleGameServicesDataHandler(GoogleGameServicesDataHandler.Slots.Inventory);
        _localHandler = new LocalDataHandler(INVENTORY_FILE_NAME);

        _localData = new List<InventoryItemData>();
    }
    #endregion

    #region INITIALIZE METHODS
    public void Init(Action onDone)
    {
        _onDone = onDone;

        // Load from local...
        LoadFromLocal();

        // Load from the Cloud...
        _googleHandler.LoadSlot(OnInitLoadSuccess, OnInitLoadFailed);
    }
    #endregion

    #region LOAD METHODS
    private void LoadFromLocal()
    {
        var data = _localHandler.LoadFile<InventoryItemData[]>();

        if (data == null)
        {
            _localData = new List<InventoryItemData>();
            return;
        }

        // The loaded array replaces the list held so far.
        _localData = new List<InventoryItemData>(data);
    }

    private void SaveToLocal()
    {
        _localHandler.SaveFile<InventoryItemData[]>(_localData.ToArray());
    }

    private void SaveToCloud()
    {
        _googleHandler.SaveSlot(JsonWriter.Serialize(_localData.ToArray()));
    }
    #endregion

    #region SAVE METHODS
    public void Save(DataProcessType saveType)
    {
        // LocalOnly writes the file only, CloudOnly writes the slot only, and Both writes the file
        // and then the slot.
        if (saveType != DataProcessType.CloudOnly)
        {
            SaveToLocal();
            if (saveType == DataProcessType.LocalOnly)
                return;
        }

        SaveToCloud();
    }
    #endregion

    #region DATA METHODS
    private void ReconcileData(InventoryItemData[] cloudData)
    {
        foreach (var cloudItem in cloudData)
        {
            // Merging keeps the larger amount for each item and never lowers a local count. For
            // example, local Scarab 300 and cloud Scarab 500 give 500, and a cloud ElixirOfLife 2
            // with no local entry is added as it is.
            InventoryItemData localItem = GetItem(cloudItem.Item);

            if (localItem == null)
            {
                Debug.Log("Adding Item from cloud: " + cloudItem.Item.ToString());
                _localData.Add(cloudItem);
            }
            else if (cloudItem.Amount > localItem.Amount)
            {
                localItem.Amount = cloudItem.Amount;
            }
        }
    }

    private InventoryItemData GetItem(Items item)
    {
        // Returns the first entry for the item, or null when the list has none.
        return _localData.Find(i => i.Item == item);
    }

    public int GetItemAmount(Items item)
    {
        var itemData = GetItem(item);
        if (itemData == null)
            return 0;

        return itemData.Amount;
    }

    public bool SetItemUsed(Items item, int amount)
    {
        // For example, holding 3 and using 5 returns false and changes nothing, while using 2
        // leaves 1. An item never held counts as 0.
        if (GetItemAmount(item) < amount)
            return false;

        SetItemGained(item, -amount);
        return true;
    }

    public void SetItemGained(Items item, int amount)
    {
        var itemData = GetItem(item);
        if (itemData == null)
        {
            // The first gain of an item creates its entry with that amount.
            _localData.Add(new InventoryItemData(item, amount));
            return;
        }

        itemData.Amount += amount;
    }
    #endregion

    #region EVENT HANDLERS
    private void OnInitLoadSuccess(string jsonData)
    {
        var jsonReader = new JsonReader(jsonData);

        // Reconcile _localData and the Cloud data
        ReconcileData(jsonReader.Deserialize<InventoryItemData[]>());

        // Save merged data to Local and Cloud
        SaveToLocal();
        // Writing the merged list to both places makes the file and the slot hold the same result.
        SaveToCloud();

        if (_onDone != null)
            _onDone();
    }

    private void OnInitLoadFailed(string error)
    {
        // Only a missing slot uploads the local inventory; any other failure leaves the cloud slot
        // untouched. The callback runs on both paths.
        Debug.Log(String.Format("Inventory data failed to load: {0}", error));

        // Nothing in the Cloud yet for this Player
        // Keep the local inventory there
        if (error.Contains(GoogleGameServicesDataHandler.SLOT_NOT_FOUND))
            SaveToCloud();

        if (_onDone != null)
            _onDone();
    }
    #endregion
}

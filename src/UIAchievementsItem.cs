/*
 * Displays one achievement row and handles claiming its prize. UIAchievementsHandler fills each
 * item through SetAchievementItem. Pressing claim shows an activity indicator, checks the
 * connection and reloads player data from the cloud, then grants the prize only if that data does
 * not already mark the achievement claimed. 3D-printable prizes are then sent to
 * ThreeDPrintingHandler and finish in OnClaimRewardDone, while other prizes finish at once. Both
 * routes hide the indicator, clear the claiming flag, rebuild the parent list and save, and each
 * failure route also clears the flag.
 */
using UnityEngine;

public class UIAchievementsItem : MonoBehaviour
{
    #region Private Variables
    /// <summary>
    /// Assigned in the inspector. Only the first six references here are checked by ErrorCheck.
    /// </summary>
    public UILabel      _achievementTitle;
    public UILabel      _achievementDescription;
    public UISlider     _achievementSlider;
    public UILabel      _achievementProgress;
    public UISprite     _prizeIcon;
    public UILabel      _achievementPrizeCount;
    public UISprite     _achievementIcon;
    /// <summary>
    /// The lock overlay and the claim button are only ever switched on, by SetAchievementItem. Each
    /// rebuild instantiates fresh items, so they show only for Locked and Unclaimed rows when the
    /// prefab starts with them hidden.
    /// </summary>
    public UISprite     _lock;
    public GameObject   _claimButton;

    /// <summary>
    /// Tier markers: 1 pyramid shows the left one, 2 adds the right one, and 3 adds the middle one.
    /// </summary>
    public GameObject   _pyramidLeft;
    public GameObject   _pyramidRight;
    public GameObject   _pyramidMiddle;

    /// <summary>
    /// The achievement this row claims. It is set in SetAchievementItem and read by every claim
    /// callback.
    /// </summary>
    private AchievementsManager.Achievement _currentAchievement;

    /// <summary>
    /// Set when a claim starts and cleared by each completion or failure callback, so further
    /// presses are ignored while a claim is in progress.
    /// </summary>
    private bool        _isClaiming;

    /// <summary>
    /// Grey tint applied to the achievement icon of locked rows.
    /// </summary>
    private Color   lockedColor   = new Color(0.55f, 0.55f, 0.55f, 1f);
    #endregion Private Variables

    #region Properties
    private bool IsClaiming
    {
        get
        {
            return _isClaiming;
        }
    }
    #endregion Properties

    #region Public Functions
    public void ClaimButton()
    {
        if (IsClaiming) 
        {
            Debug.LogWarning(string.Format("Prize for achievement {0} is currently being claimed.", _currentAchievement));
            return; // Just so that we don't run multiple instances of claim button if player accidentally pressed too many times in a row.
        }

        // The indicator is shown before the flag is set, and each callback that clears the flag
        // also hides it.
        GameManager.Instance.UIContoller.ShowActivityIndicator();

        _isClaiming = true;
        // Control continues in OnConnectionAvaiable or OnConnectionUnavaiable.
        DataManager.Instance.CheckConnection(OnConnectionAvaiable, OnConnectionUnavaiable);
    }

    public void SetAchievementItem(AchievementsManager.Achievement achievement, string title, string description, int completedSteps, int numberOfSteps, string prizeIconName, int prizeCount, int pyramids, AchievementsManager.AchievementState state)
    {
        // Returns without filling anything if a required reference is missing, leaving the
        // prefab's defaults in place.
        if (ErrorCheck()) return;

        _currentAchievement         = achievement;

        _achievementTitle.text      = title;
        _achievementDescription.text= description;

        // Zero steps hides the progress bar and label, which also avoids a 0/0 division. For
        // example, 3 of 10 steps gives a slider value of 0.3 and the text "3/10".
        if(numberOfSteps == 0)
        {
            _achievementSlider.gameObject.SetActive(false);
            _achievementProgress.gameObject.SetActive(false);
        }
        else
        {
            _achievementSlider.value    = (float)completedSteps/(float)numberOfSteps;
                _achievementProgress.text   = string.Format("{0}/{1}", completedSteps, numberOfSteps);
        }

        // Unlocked rows change neither the icon colour nor the lock or the claim button.
        if(state == AchievementsManager.AchievementState.Locked)
        {
            _achievementIcon.color = lockedColor;
            _lock.gameObject.SetActive(true);
        }
        else if(state == AchievementsManager.AchievementState.Unclaimed)
        {
            _claimButton.SetActive(true);
        }

        _prizeIcon.spriteName       = prizeIconName;
        _achievementPrizeCount.text = prizeCount.ToString();

        // Any count outside 0 to 3 hides all markers, the same as 0.
        switch(pyramids)
        {
            case 0:
                _pyramidLeft.SetActive(false);
                _pyramidRight.SetActive(false);
                _pyramidMiddle.SetActive(false);
                break;
            
            case 1:
                _pyramidLeft.SetActive(true);
                _pyramidRight.SetActive(false);
                _pyramidMiddle.SetActive(false);
                break;
            
            case 2:
                _pyramidLeft.SetActive(true);
                _pyramidRight.SetActive(true);
                _pyramidMiddle.SetActive(false);
                break;
            
            case 3:
                _pyramidLeft.SetActive(true);
                _pyramidRight.SetActive(true);
                _pyramidMiddle.SetActive(true);
                break;
            
            default:
                _pyramidLeft.SetActive(false);
                _pyramidRight.SetActive(false);
                _pyramidMiddle.SetActive(false);
                break;
        }
    }
    #endregion Public Functions

    #region Private Functions
    /// <summary>
    /// Checks whether there are any errors for the required gameobjects
    /// </summary>
    /// <returns></returns>
    bool ErrorCheck()
    {
        if (_achievementTitle == null)
        {
            Debug.LogError(string.Format("Achievement Title in gameobject {0} cannot be null!", this.gameObject.name));
            return true;
        }

        if (_achievementDescription == null)
        {
            Debug.LogError(string.Format("Achievement Description in gameobject {0} cannot be null!", this.gameObject.name));
            return true;
        }

        if (_achievementSlider == null)
        {
            Debug.LogError(string.Format("Achievement Slider in gameobject {0} cannot be null!", this.gameObject.name));
            return true;
        }

        if (_achievementProgress == null)
        {
            Debug.LogError(string.Format("Achievement progress label in gameobject {0} cannot be null!", this.gameObject.name));
            return true;
        }

        if (_prizeIcon == null)
        {
            Debug.LogError(string.Format("Achievement prize Icon in gameobject {0} cannot be null!", this.gameObject.name));
            return true;
        }

        if (_achievementPrizeCount == null)
        {
            Debug.LogError(string.Format("Achievement prize count in gameobject {0} cannot be null!", this.gameObject.name));
            return true;
        }

        return false;
    }

    void OnConnectionAvaiable()
    {
        // Reloads player data with the cloud-only process type before the claimed check in
        // OnLoadSuccess.
        DataManager.Instance.PlayerData.Load(DataProcessType.CloudOnly, OnLoadSuccess, OnLoadFailed);
    }

    void OnConnectionUnavaiable()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();

        _isClaiming = false;
        GameManager.Instance.UIContoller.ShowDialog( "Bungee Mummy", "Internet connection is unavailable. Please connect to the internet to claim your prize!", "Ok");
    }

    void OnLoadSuccess()
    {
        Debug.Log("Current Achievement: " + _currentAchievement.ToString());

        // Already claimed according to the reloaded data: nothing is granted, and the flag and
        // indicator are cleared.
        if(DataManager.Instance.PlayerData.IsAchievementClaimed(_currentAchievement))
        {
            GameManager.Instance.UIContoller.HideActivityIndicator();

            _isClaiming = false;
            GameManager.Instance.UIContoller.ShowDialog( "Bungee Mummy", "Achievement has been already claimed!", "Ok");
        }
        else
        {
            // The prize is granted and the achievement marked claimed before the branch, so both
            // routes share these steps. The data is saved only when each route finishes.
            AchievementsManager.AchievementPrize prize = DataManager.Instance.Achievements.GetAchievementPrize(_currentAchievement);
            DataManager.Instance.Inventory.SetItemGained(prize.Item, prize.PrizeCount);
            DataManager.Instance.PlayerData.SetAchievementClaimed(_currentAchievement);

            switch (prize.Item)
            {
                case InventoryDataManager.Items.SnakeSTL:
                case InventoryDataManager.Items.CobraBossSTL:
                case InventoryDataManager.Items.BungeeMummySTL:
                case InventoryDataManager.Items.ChameleonBossSTL:
                    // The email from game settings, or an empty string if it is unset, is passed
                    // together with the product code to the reward claim, which finishes in
                    // OnClaimRewardDone.
                    string email = DataManager.Instance.GameSettings.Get<string>("PlayerEmailAddress", string.Empty);
                    ThreeDPrintingHandler.Instance.ClaimReward(email, GetSTLProductCode(prize.Item), OnClaimRewardDone);
                    break;

                default:
                    // Refreshes every scarab total display in the scene so that the new count
                    // shows.
                    foreach (TotalScarabsUI totalCoins in FindObjectsOfType<TotalScarabsUI>())
                    {
                        totalCoins.UpdateScarabsCount();
                    }

                    GameManager.Instance.UIContoller.HideActivityIndicator();
                    
                    _isClaiming = false;
                    // Rebuilds the whole list through the parent handler, which destroys the grid
                    // holding this item. This item must therefore sit under a
                    // UIAchievementsHandler.
                    GetComponentInParent<UIAchievementsHandler>().UpdateAchievements();
                    DataManager.Instance.SaveAll();
                    GameManager.Instance.UIContoller.ShowDialog( "Bungee Mummy", string.Format("Congratulations! You have been awarded with {0} {1}.", prize.PrizeCount, prize.Item.ToString()), "Ok");
                    break;
            }
        }
    }

    /// <summary>
    /// Maps each of the four printable items to a fixed product code for ClaimReward. Any other
    /// item logs an error and yields an empty string.
    /// </summary>
    string GetSTLProductCode(InventoryDataManager.Items items)
    {
        switch(items)
        {
            case InventoryDataManager.Items.SnakeSTL:
                return "5490911a4521a2dc128dafd4";
            case InventoryDataManager.Items.CobraBossSTL:
                return "549091694521a2dc128dafd5";
            case InventoryDataManager.Items.BungeeMummySTL:
                return "549092a44521a2dc128dafd6";
            case InventoryDataManager.Items.ChameleonBossSTL:
                return "549092af4521a2dc128dafd7";
            default:
                Debug.LogError("Invalid Item specified as STL");
                return string.Empty;
        }
    }

    /// <summary>
    /// A failed load only hides the indicator and clears the flag. No dialog is shown and nothing
    /// is granted.
    /// </summary>
    void OnLoadFailed()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();

        _isClaiming = false;
    }

    /// <summary>
    /// Ends the printable-reward route the same way the ordinary route ends, except that the scarab
    /// displays are not refreshed.
    /// </summary>
    void OnClaimRewardDone()
    {
        GameManager.Instance.UIContoller.HideActivityIndicator();

        _isClaiming = false;
        GetComponentInParent<UIAchievementsHandler>().UpdateAchievements();
        DataManager.Instance.SaveAll();
        GameManager.Instance.UIContoller.ShowDialog("Bungee Mummy", "Congratulations! Your 3D printable reward has been claimed! You will receive an email shortly.", "OK");

    }

    #endregion Private Functions
}

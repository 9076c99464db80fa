/*
 * Builds the achievements screen by grouping a flat achievement list into one row per achievement
 * and filling a freshly instantiated grid under the scroll view. Awake requests the achievement
 * data conversion, and the list is built only when that conversion calls OnDone. Names ending in a
 * digit are tiers of one achievement. The digit is stripped to form the shared row name, and the
 * row tracks how many pyramids (0 to 3) to show and which tier it acts on. Each UIAchievementsItem
 * calls UpdateAchievements again after a claim, which rebuilds the whole grid. Close plays the
 * click sound, hides the screen and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAchievementsHandler : MonoBehaviour
{
    #region Class Objects
    /// <summary>
    /// Per-row display data built while merging tiers. Its fields are overwritten as later tiers
    /// with the same base name are seen, then passed unchanged to
    /// UIAchievementsItem.SetAchievementItem.
    /// </summary>
    public class UIAchievementData
    {
        /// <summary>
        /// The achievement the row acts on: the tier whose prize is looked up and which the row's
        /// claim button claims.
        /// </summary>
        public AchievementsManager.Achievement  Achievement;
        public string                           Name;
        public string                           Description;
        public int                              CompletedSteps;
        public int                              NumberOfSteps;
        public AchievementsManager.AchievementState State;
        /// <summary>
        /// Number of tier markers to show, 0 to 3. Untiered achievements get 3 when unlocked or
        /// unclaimed and 0 otherwise.
        /// </summary>
        public int                              Pyramids;

        public UIAchievementData(AchievementsManager.Achievement achievement, string name, string description, int completedSteps, int numberOfSteps, AchievementsManager.AchievementState state, int pyramid)
        {
            Achievement     = achievement;
            Name            = name;
            Description     = description;
            CompletedSteps  = completedSteps;
            NumberOfSteps   = numberOfSteps;
            State           = state;
            Pyramids        = pyramid;
        }
    }
    #endregion Class Objects

    #region Private Variables
    /// <summary>
    /// Taken from this GameObject in Awake and used by the close coroutine, so the handler object
    /// must carry a SoundEffectManager.
    /// </summary>
    private SoundEffectManager  _buttonClickSound;
    /// <summary>
    /// Replaces the description once the third tier is reached.
    /// </summary>
    private string ACHIEVEMENT_COMPLETE = "Achievement Complete!";
    #endregion Private Variables

    #region Public Variables
    public GameObject _achievementsItemPrefab;
    public GameObject _achievementsGridPrefab;
    /// <summary>
    /// Parent for the grid. Its first child is treated as the previous grid and is removed on every
    /// rebuild.
    /// </summary>
    public GameObject _achievementsScrollView;
    #endregion Public Variables

    #region Public Functions
    public void Close()
    {
        StartCoroutine(DestroyAchievements());
    }

    /// <summary>
    /// Hides every child at once so the screen disappears immediately. It then waits the click
    /// sound's duration plus 0.1 seconds before destroying this object, because the sound component
    /// lives on it and would be destroyed along with it.
    /// </summary>
    IEnumerator DestroyAchievements()
    {
        _buttonClickSound.Play();
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        yield return StartCoroutine(GameManager.Instance.WaitForRealSeconds(_buttonClickSound.SoundDuration + 0.1f));
        Destroy(gameObject);
    }

    /// <summary>
    /// Update achievementsss
    /// </summary>
    public void UpdateAchievements()
    {
        // Removing the previous grid keeps repeated rebuilds, such as the ones triggered after
        // each claim, from stacking grids. Destroy takes effect only at the end of the frame.
        if(_achievementsScrollView.transform.childCount > 0)
        {
            Destroy(_achievementsScrollView.transform.GetChild(0).gameObject);
        }

        Transform achievementsGrid = (Instantiate(_achievementsGridPrefab) as GameObject).transform;
        achievementsGrid.GetComponent<UIGrid>().Reposition();


        // One entry per displayed row, in the order each base name is first seen.
        List<UIAchievementData> achievementsUIData = new List<UIAchievementData>();
        foreach (AchievementsManager.AchievementData achievementData in DataManager.Instance.Achievements.AchievementsDataList)
        {
            int ach;
            // Last character of the name. TryParse below succeeds only when it is a digit, which
            // marks the entry as one tier of a grouped achievement.
            string lastALetter = achievementData.Name.Substring(achievementData.Name.Length - 1, 1);

            // Claimed achievements are forced to Unlocked on the shared data object, so a claimed
            // entry never reaches the merge below as Unclaimed.
            if(DataManager.Instance.PlayerData.IsAchievementClaimed(achievementData.Achievement))
            {
                achievementData.State = AchievementsManager.AchievementState.Unlocked;
            }

            if (int.TryParse(lastALetter, out ach))
            {    
                // Base name shared by all tiers. For example, a name ending in 2 loses that digit
                // and is then matched against rows already built.
                string achievementName = achievementData.Name.Substring(0, achievementData.Name.Length - 1);
                UIAchievementData existingData = achievementsUIData.Find((existingAchievementData) => 
                {
                    return existingAchievementData.Name == achievementName;
                });

                if (existingData != null)
                {
                    // Unclaimed tier: the row moves down to this tier only while the row is itself
                    // Unclaimed and already at or above it. For example, an Unclaimed row at 2
                    // pyramids meets an Unclaimed tier 1: since 2 >= 1, the row becomes 1 pyramid
                    // with tier 1's achievement, so its claim button targets tier 1.
                    if(achievementData.State == AchievementsManager.AchievementState.Unclaimed)
                    {
                        switch(ach)
                        {
                            case 1:
                                if(existingData.Pyramids >= 1 && existingData.State == AchievementsManager.AchievementState.Unclaimed)
                                { 
                                    existingData.Pyramids            = 1;
                                    existingData.Achievement         = achievementData.Achievement;
                                    existingData.State               = achievementData.State;
                                }
                                break;
                            
                            case 2:
                                if(existingData.Pyramids >= 2 && existingData.State == AchievementsManager.AchievementState.Unclaimed)
                                {
                                    existingData.Pyramids = 2;
                                    existingData.Achievement        = achievementData.Achievement;
                                    existingData.State              = achievementData.State;
                                }
                                break;
                            
                            case 3:
                                if(existingData.Pyramids >= 3 && existingData.State == AchievementsManager.AchievementState.Unclaimed)
                                {
                                    existingData.Pyramids = 3;
                                    existingData.Achievement = achievementData.Achievement;
                                    existingData.State = achievementData.State;
                                }
                                break;
                            
                            // Digits other than 1 to 3 clear the pyramids but leave the rest of
                            // the row as it is.
                            default:
                                existingData.Pyramids = 0;
                                break;
                        }
                    }
                    else if(achievementData.State == AchievementsManager.AchievementState.Unlocked)
                    {
                        // Claimed tier: the row rises to this tier only if the tier is higher than
                        // what is shown. For example, a row at 1 pyramid meets claimed tier 2:
                        // since 1 < 2, the row becomes 2 pyramids in the Unlocked state. Tier 3
                        // also swaps in the completion text.
                        switch(ach)
                        {
                            case 1:
                                if(existingData.Pyramids < 1)
                                { 
                                    existingData.Pyramids = 1;
                                    existingData.Achievement = achievementData.Achievement;
                                    existingData.State = achievementData.State;
                                }
                                break;

                            case 2:
                                if(existingData.Pyramids < 2)
                                {
                                    existingData.Pyramids = 2;
                                    existingData.Achievement = achievementData.Achievement;
                                    existingData.State = achievementData.State;
                                }
                                break;

                            case 3:
                                if(existingData.Pyramids < 3)
                                {
                                    existingData.Pyramids = 3;
                                    existingData.Description = ACHIEVEMENT_COMPLETE;
                                    existingData.Achievement = achievementData.Achievement;
                                    existingData.State = achievementData.State;
                                }
                                break;

                            default:
                                existingData.Pyramids = 0;
                                break;
                        }

                    }
                    else
                    {
                        // Any other state, such as Locked: the row shows this tier's description
                        // and step progress only if it is the next tier after the pyramids already
                        // shown. For example, tier 2 applies to a row at 1 pyramid. The row is
                        // then marked Locked but keeps its pyramid count.
                        switch (ach)
                        {
                            case 1:
                                if(existingData.Pyramids == 0)
                                {
                                    // A row waiting to be claimed keeps its claim target and text
                                    // instead of showing the next locked tier.
                                    if(existingData.State == AchievementsManager.AchievementState.Unclaimed)
                                    {
                                        break;
                                    }

                                    existingData.Description         = achievementData.Description;
                                    existingData.CompletedSteps      = achievementData.CompletedSteps;
                                    existingData.NumberOfSteps       = achievementData.NumberOfSteps;
                                    existingData.Achievement         = achievementData.Achievement;
                                    existingData.State               = AchievementsManager.AchievementState.Locked;
                                }
                                break;
                            
                            case 2:
                                if(existingData.Pyramids == 1)
                                {
                                    if(existingData.State == AchievementsManager.AchievementState.Unclaimed)
                                    {
                                        break;
                                    }

                                    existingData.Description         = achievementData.Description;
                                    existingData.CompletedSteps      = achievementData.CompletedSteps;
                                    existingData.NumberOfSteps       = achievementData.NumberOfSteps;
                                    existingData.Achievement         = achievementData.Achievement;
                                    existingData.State               = AchievementsManager.AchievementState.Locked;
                                }
                                break;
                            
                            case 3:
                                if(existingData.Pyramids == 2)
                                {
                                    if(existingData.State == AchievementsManager.AchievementState.Unclaimed)
                                    {
                                        break;
                                    }

                                    existingData.Description         = achievementData.Description;
                                    existingData.CompletedSteps      = achievementData.CompletedSteps;
                                    existingData.NumberOfSteps       = achievementData.NumberOfSteps;
                                    existingData.Achievement         = achievementData.Achievement;
                                    existingData.State               = AchievementsManager.AchievementState.Locked;
                                }
                                break;
                            
                            default:
                                existingData.Pyramids = 0;
                                break;
                        }
                    }
                }
                else
                {                    
                    UIAchievementData achievementUIData;
                    // First tier seen for this base name. An unlocked or unclaimed tier uses its
                    // own digit as the pyramid count; any other state gives 0.
                    if(achievementData.State == AchievementsManager.AchievementState.Unlocked || achievementData.State == AchievementsManager.AchievementState.Unclaimed)
                    {
                        if (ach == 3)
                        {
                            // Writes the completion text into the shared source data object, not
                            // only into the new row.
                            achievementData.Description = ACHIEVEMENT_COMPLETE;
                        }

                        achievementUIData = new UIAchievementData(achievementData.Achievement, achievementName, achievementData.Description, achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, ach);
                    }
                    else
                    {
                        achievementUIData = new UIAchievementData(achievementData.Achievement, achievementName, achievementData.Description, achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, 0);
                    }

                    achievementsUIData.Add(achievementUIData);
                }
            }
            else
            {
                UIAchievementData achievementUIData;
                if (achievementData.State == AchievementsManager.AchievementState.Unlocked || achievementData.State == AchievementsManager.AchievementState.Unclaimed)
                {
                    // Untiered achievements show all 3 pyramids once they are unlocked or
                    // unclaimed.
                    achievementUIData = new UIAchievementData(achievementData.Achievement, achievementData.Name, achievementData.Description, achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, 3);
                }
                else
                {
                    achievementUIData = new UIAchievementData(achievementData.Achievement, achievementData.Name, achievementData.Description, achievementData.CompletedSteps, achievementData.NumberOfSteps, achievementData.State, 0);
                }
                achievementsUIData.Add(achievementUIData);
            }
        }

        // Second pass: one item is instantiated per row, only after all tiers have been merged.
        foreach(UIAchievementData achievementData in achievementsUIData)
        {
            Transform achievementsItem = (Instantiate(_achievementsItemPrefab) as GameObject).transform;

            // The prize is looked up by the row's current Achievement, which is the tier chosen
            // during the merge.
            AchievementsManager.AchievementPrize prize = DataManager.Instance.Achievements.GetAchievementPrize(achievementData.Achievement);

            UIAchievementsItem item = achievementsItem.GetComponent<UIAchievementsItem>();
            item.SetAchievementItem(achievementData.Achievement, achievementData.Name, achievementData.Description, achievementData.CompletedSteps, achievementData.NumberOfSteps, prize.PrizeIconName, prize.PrizeCount, achievementData.Pyramids, achievementData.State);
            // Assigning parent keeps the world transform, so the local scale is reset to 1 right
            // after.
            achievementsItem.parent         = achievementsGrid;
            achievementsItem.localScale = new Vector3(1f, 1f, 1f);
        }

        achievementsGrid.transform.parent = _achievementsScrollView.transform;
        achievementsGrid.localScale = new Vector3(1f, 1f, 1f);
        // Places the grid at a fixed vertical offset of 75 inside the scroll view, then Reposition
        // lays out the items now that all of them are children.
        achievementsGrid.localPosition = new Vector3(0, 75, 0);
        achievementsGrid.GetComponent<UIGrid>().Reposition();
    }
    #endregion Public Functions

    #region Unity Functions
    /// <summary>
    /// Checks whether there are any errors for the required gameobjects
    /// </summary>
    /// <returns></returns>
    bool ErrorCheck()
    {
        // Returns true at the first missing reference and logs which one it was; the later checks
        // are skipped.
        if (_achievementsItemPrefab == null)
        {
            Debug.LogError(string.Format("Achievement Item in {0} cannot be null.", this.gameObject.name));
            return true;
        }

        if (_achievementsGridPrefab == null)
        {
            Debug.LogError(string.Format("Achievement Grid in {0} cannot be null.", this.gameObject.name));
            return true;
        }

        if (_achievementsScrollView == null)
        {
            Debug.LogError(string.Format("Achievement Scroll View in {0} cannot be null.", this.gameObject.name));
            return true;
        }

        return false;
    }

    /// <summary>
    /// The list is not built here. OnDone runs UpdateAchievements once the conversion reports
    /// completion.
    /// </summary>
    protected void Awake()
    {
        DataManager.Instance.Achievements.ConvertToAchievementData(OnDone);
        _buttonClickSound = GetComponent<SoundEffectManager>();
    }

    protected void OnEnable()
    {
        // Logs any missing prefab or scroll view reference each time the screen is enabled.
        if (ErrorCheck()) return;
    }

    void OnDone()
    {
        UpdateAchievements();
    }
    #endregion Unity Functions
}

/*
 * Drives one cell in the skin selection grid. Unlocked skins are kept as an underscore-delimited
 * id list in UIManager.unlockedSkinIds. Awake sets the lock, preview and selected overlays from
 * that list. CheckForUnlock compares this item's mission threshold with the matching SkinValues
 * statistic and unlocks the skin once the threshold is reached. ItemClicked either moves the
 * selection highlight to this skin or opens the mission pop-up with current progress.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class SkinGridItem : MonoBehaviour
{
    public GameObject lockedGo;

    public GameObject selectedGo;

    public GameObject seeGo;

    public Image ballImage;

	public int skinId;

    public Sprite ballSprite;

    public MissionTypes type;
    public int unlockValue;



    /// <summary>
    /// Mirrors the id list at Awake and after UnlockItem; the checks in this class read the list
    /// through isUnlocked() instead.
    /// </summary>
    public bool IsUnlocked;

    private void Awake()
    {
        // All three overlays start hidden, and then only those that match the state are shown;
        // UIManager.instance must already be assigned when this runs.
        lockedGo.SetActive (false);
        selectedGo.SetActive (false);
        seeGo.SetActive (false);
        if (isUnlocked()) 
        {
            IsUnlocked = true;
			if (UIManager.instance.lastSelectedSkinID == skinId) 
			{
				selectedGo.SetActive (true);
			}
        } 
        else 
        {
            IsUnlocked = false;
            seeGo.SetActive(true);
            lockedGo.SetActive(true);
        }
        ballImage.sprite = ballSprite;
    }

	public void CheckForUnlock()
    {
        // Skipping skins that are already unlocked keeps the congratulation panel from showing
        // again on later checks.
        if (isUnlocked())
            return;

        if(type == MissionTypes.GamePlayed)
        {
            // Each branch unlocks once the statistic reaches the threshold: unlockValue 10 with
            // GameCount 10 unlocks, but with GameCount 9 it does not.
            if(unlockValue <= SkinValues.instance.GameCount)
            {
                //unlock
                UnlockItem();

                //show congrat panel
                UIManager.instance.SetPanel(type, unlockValue,ballSprite);
            }
        }
        else if(type == MissionTypes.PerfectInOneGame)
        {
            if (unlockValue <= SkinValues.instance.PerfectInOneGame)
            {
                //unlock
                UnlockItem();

                //show congrat panel
                UIManager.instance.SetPanel(type, unlockValue,ballSprite);
            }
        }
        else if (type == MissionTypes.PerfectInTotal)
        {
            if (unlockValue <= SkinValues.instance.PerfectInTotal)
            {
                //unlock
                UnlockItem();

                //show congrat panel
                UIManager.instance.SetPanel(type, unlockValue,ballSprite);
            }
        }
        else if (type == MissionTypes.ScoreInOneGame)
        {
            if (unlockValue <= SkinValues.instance.ScoreInOneGame)
            {
                //unlock
                UnlockItem();

                //show congrat panel
                UIManager.instance.SetPanel(type, unlockValue,ballSprite);
            }
        }
        else if (type == MissionTypes.ScoreInTotal)
        {
            if (unlockValue <= SkinValues.instance.ScoreInTotal)
            {
                //unlock
                UnlockItem();

                //show congrat panel
                UIManager.instance.SetPanel(type, unlockValue,ballSprite);
            }
        }
        else if (type == MissionTypes.ConsecutivePerfect)
        {
            if (unlockValue <= SkinValues.instance.ConsecutivePerfectInOneGame)
            {
                //unlock
                UnlockItem();

                //show congrat panel
                UIManager.instance.SetPanel(type, unlockValue,ballSprite);
            }
        }
        else if (type == MissionTypes.TotalBasket)
        {
            if (unlockValue <= SkinValues.instance.TotalBasket)
            {
                //unlock
                UnlockItem();

                //show congrat panel
                UIManager.instance.SetPanel(type, unlockValue,ballSprite);
            }
        }
    }

    public void ItemClicked()
    {
        if (isUnlocked())
        {
            // Clears the highlight on the first item whose id matches the previous selection
            // before marking this one.
            foreach (SkinGridItem item in UIManager.instance.skinItems)
            {
				if (item.skinId == UIManager.instance.lastSelectedSkinID)
                {
                    item.selectedGo.SetActive(false);
                    break;
                }
            }
			UIManager.instance.lastSelectedSkinID = skinId;
        
            selectedGo.SetActive(true);
        }
        else
        {
            UIManager.instance.OpenMissionPopUp(this.ballSprite,this.type,GetCurrentValue(),unlockValue, skinId);
        }
    }

    /// <summary>
    /// Returns the SkinValues statistic that matches type, or 0 for any type not listed; the result
    /// is shown in the mission pop-up as progress.
    /// </summary>
    private int GetCurrentValue()
    {
        if(type == MissionTypes.GamePlayed)
        {
            return SkinValues.instance.GameCount;
        }
        else if (type == MissionTypes.PerfectInOneGame)
        {
            return SkinValues.instance.PerfectInOneGame;
        }
        else if (type == MissionTypes.PerfectInTotal)
        {
            return SkinValues.instance.PerfectInTotal;
        }
        else if (type == MissionTypes.ScoreInOneGame)
        {
            return SkinValues.instance.ScoreInOneGame;
        }
        else if (type == MissionTypes.ScoreInTotal)
        {
            return SkinValues.instance.ScoreInTotal;
        }
        else if (type == MissionTypes.ConsecutivePerfect)
        {
            return SkinValues.instance.ConsecutivePerfectInOneGame;
        }
        else if (type == MissionTypes.TotalBasket)
        {
            return SkinValues.instance.TotalBasket;
        }
        return 0;
    }

	public void UnlockItem()
	{
		IsUnlocked = true;
        seeGo.SetActive(false);

        lockedGo.SetActive(false);
		// Appends the id and then an underscore: with a list such as "_0_3_", adding 7 gives
		// "_0_3_7_", so isUnlocked then finds "_7_".
		UIManager.instance.unlockedSkinIds += skinId + "_";
	}

	bool isUnlocked()
	{
		// Matching with underscores on both sides keeps id 1 from matching inside "_11_".
		if(UIManager.instance.unlockedSkinIds.Contains("_"+skinId.ToString()+"_") == true)
		{
            return true;
		}
        return false;
    }
}

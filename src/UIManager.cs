/*
 * Drives the game's UI: the score and best score, the in-game hold-time bar, the skin and mission
 * panels, the game-over flow with a timed second-chance offer, the floating clean-shot message and
 * the leaderboard rows. Awake publishes the component as UIManager.instance so other scripts can
 * call into it, and Start then asks each skin grid item to check its unlock state. Unlocked skins,
 * the last selected skin and the best score persist through PlayerPrefs. Whether
 * adController.current has a rewarded ad ready decides if the mission popup's try button and the
 * second-chance panel appear.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using System;
using Model;
using TMPro;
public class UIManager : MonoBehaviour
{
    public Image progressBar;
    public Image progressBarForPopup;

    public Text score;
    public TextMeshPro cleanShotText;
    /// <summary>
    /// Set in Awake; if several UIManagers wake, the last one replaces any earlier one.
    /// </summary>
    public static UIManager instance;

    public GameObject mainMenu, ingameMenu, endPanel, skinPanel;
    public Image reklamVeDevam;
    public Text secondChanceText;
    public Image openedSkinBar;
    public List<SkinGridItem> skinItems;
    public List<Row> smallRowList, bigRowList;
    public Row yesterdayBestRow;
    public Text openedText;

    public GameObject missionPupUp, progressBg, tryBtn;
    public Text pregresTxt, missionTxt;
    public Image ballOnMission;

    private string[] cleanShotStringArray = { "Smooth!!", "Perfect!!", "Amazing!!", "Good!", "Yess!!"};

    public string unlockedSkinIds
    {
        get => PlayerPrefs.GetString("unlockedskins", "_0_");
        set => PlayerPrefs.SetString("unlockedskins", value);
    }

    public int lastSelectedSkinID
    {
        get => PlayerPrefs.GetInt("lastSelectedSkin", 0);
        set => PlayerPrefs.SetInt("lastSelectedSkin", value);
    }

    private int SkinID;


    /// <summary>
    /// The setter writes only when the new value beats the stored one, so ChangeScore can pass
    /// every running score; setting 40 over a stored 55 leaves 55.
    /// </summary>
    public int BestScore
    {
        get => PlayerPrefs.GetInt("BestScore", 0);
        set { if (BestScore < value) PlayerPrefs.SetInt("BestScore", value); }
    }



    private void Awake()
    {
        instance = this;
    }


    // Start is called before the first frame update
    public void Start()
    {
        CheckForSkins();  
    }

    //Oyun ekranında ki topun durma süresi progress barı
    public void SetProgressBar(float remainingTime, float fullTime)
    {
        // Mathf.Lerp clamps its third argument to 0..1, so the fill is just the ratio, clamped.
        // With 1.5 of 3 seconds left the fill is 0.5, and a remaining time above fullTime still
        // gives 1.
        float amount = Mathf.Lerp(0, 1f, remainingTime / fullTime);
        progressBar.fillAmount = amount;
    }



    //Skor textini değiştirme
    public void ChangeScore(int score)
    {
        this.score.text = score.ToString();
        BestScore = score;
    }

    public void CheckForSkins()
    {
        foreach(SkinGridItem item in skinItems)
        {
            item.CheckForUnlock();
        }
    }

    public void OpenSkinPanel()
    {
        int openedSkinQuantity = 0;
        foreach(SkinGridItem item in skinItems)
        {
            if (item.IsUnlocked) openedSkinQuantity++;
        }
        openedText.text = openedSkinQuantity + "/" + skinItems.Count;
        // The float cast avoids integer division; 3 of 12 unlocked gives 0.25.
        openedSkinBar.fillAmount = (float)openedSkinQuantity / skinItems.Count;
    }



    public void OpenMissionPopUp(Sprite ballSprite, MissionTypes type,int currentValue,int targetValue,int skinID)
    {
        this.SkinID = skinID;
        missionTxt.text = MissionText(type, targetValue);
        ballOnMission.sprite = ballSprite;
        pregresTxt.text = currentValue + "/" + targetValue;
        // Uses the same float cast as the skin bar, so 2 of 5 gives 0.4.
        progressBarForPopup.fillAmount = (float)currentValue / targetValue;

        if (!adController.current.isIncentivizedAvailable())
        {
            tryBtn.SetActive(false);
        }
        else
        {
            tryBtn.SetActive(true);
            // Clearing the listeners first leaves exactly one on the button even when the popup
            // reopens for another skin. That way the ad rewards only the skin shown now.
            tryBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            tryBtn.GetComponent<Button>().onClick.AddListener(() => { adController.current.ShowIncentivizedAdForTRY(skinID); });
        }

        missionPupUp.SetActive(true);
    }

    string MissionText(MissionTypes type, int targetValue)
    {
        if (type == MissionTypes.GamePlayed)return "Play " + targetValue + " games";
        if (type == MissionTypes.PerfectInOneGame)return "Perfect " + targetValue + " shots in one game";
        if (type == MissionTypes.PerfectInTotal) return "Perfect " + targetValue + " total shots";
        if (type == MissionTypes.ScoreInOneGame) return "Score " + targetValue + " in one game";
        if (type == MissionTypes.ScoreInTotal) return "Score " + targetValue + " total";
        if (type == MissionTypes.ConsecutivePerfect) return "Consecutive perfect " + targetValue + " shots";
        if (type == MissionTypes.TotalBasket) return targetValue + " total baskets";
        // Any mission type not listed above falls through to an empty string, which leaves the
        // label blank.
        return string.Empty;
    }

    

    public void GameOver(Sprite ballSprite,bool isSecondChanceOn)
    {
        currentScoreText.text = ScoreManager.currentScore.ToString();
        bestText.text = BestScore.ToString();
        
        if (adController.current.isIncentivizedAvailable() && isSecondChanceOn)
        {
            endPanel.SetActive(true);
            ingameMenu.SetActive(false);
            currentBallSprite.sprite = ballSprite;
            // Started by name so that StopSecondChance can stop it with the same string, since
            // Unity stops a coroutine by name only if it was started by name.
            StartCoroutine("SecondChanceTimer");
        }
        else
        {
            mainMenu.SetActive(true);
            ingameMenu.SetActive(false);
            RateUs.instance.GameOver();
        }

    }

    public Text bestText, currentScoreText;

    public Image progressSecondChance,currentBallSprite;

    public void StopSecondChance()
    {
        // Stopping the countdown early skips the main menu, ad and RateUs steps at the end of
        // SecondChanceTimer.
        StopCoroutine("SecondChanceTimer");
    }



    IEnumerator SecondChanceTimer()
    {
        // The clock starts at 4 but the fill divides by 3, and Mathf.Lerp clamps, so the bar stays
        // full for about the first second and then drains over three. At timer 1.5 the fill is
        // 0.5.
        float timer = 4;

        while (true)
        {
            timer -= Time.deltaTime;

            progressSecondChance.fillAmount = Mathf.Lerp(0, 1, ((timer)/ 3));

            if (timer <= 0)
                break;

            yield return null;
        }


        // Reached only when the timer runs out: the offer lapses, and the main menu, an ad and the
        // RateUs game-over call follow.
        endPanel.SetActive(false);
        mainMenu.SetActive(true);
        adController.current.showAd();
        RateUs.instance.GameOver();
    }

    public void showCleanShotText()
    {
        // Random.Range with int bounds excludes the upper bound, so the index covers every entry
        // of the array without running past it. The earned points go on a second line.
        cleanShotText.text = cleanShotStringArray[UnityEngine.Random.Range(0, cleanShotStringArray.Length)] + "\n +" + ScoreManager.instance.lastEarnedPoint;
        cleanShotText.gameObject.SetActive(true);
        // The text is placed one unit above the active hoop, and the left hoop also gets a 3-unit
        // shift along x.
        if (BoardManager.Instance.isRight)
        {
            cleanShotText.transform.position = BoardManager.Instance.rightPota.potaOn.transform.position + new Vector3(0, 1, 0);
        }
        else
        {
            cleanShotText.transform.position = BoardManager.Instance.leftPota.potaOn.transform.position + new Vector3(3, 1, 0);
        }
    }


    public void removeCleanShotText()
    {
        cleanShotText.text = string.Empty;
        cleanShotText.gameObject.SetActive(false);
    }

    public Image skin;
    public Text mission;
    public GameObject missionOpenPanel;

    public void SetPanel(MissionTypes type, int targetValue, Sprite skinImage)
    {
        this.mission.text = MissionText(type, targetValue);
        this.skin.sprite = skinImage;
        missionOpenPanel.SetActive(true);
    }

    public void fillLeaderboardPanels(LeaderboardMessage lbm)
    {
        // The small panel holds up to 3 rows and the big one up to 10. Each limit drops to the
        // score count when fewer entries arrive, so 2 scores fill 2 rows of each panel and the
        // remaining rows keep their earlier contents.
        int maxRowCountOfSmall = 3;
        int maxRowCountOfBig = 10;

        //Satır limit kontrolü
        if (lbm.LeaderboardScores.Count < maxRowCountOfSmall)
        {
            maxRowCountOfSmall = lbm.LeaderboardScores.Count;
        }
        if (lbm.LeaderboardScores.Count < maxRowCountOfBig)
        {
            maxRowCountOfBig = lbm.LeaderboardScores.Count;
        }

        // Küçük panele ilk 3 sıralamayı yaz.
        for (int i = 0; i < maxRowCountOfSmall; i++)
        {
            ScoreMessage item = lbm.LeaderboardScores[i];
            // The current user's own entry gets its name wrapped in a rich-text color tag so it
            // stands out; shown ranks are the 1-based list position.
            if (item.Id == ServerLeaderboardManager.Instance.USER_ID)
            {
                smallRowList[i].setFields((i + 1), "<color=#DE4D4EFF>" + item.Name + "</color>", item.Score);
            }
            else
            {
                smallRowList[i].setFields((i + 1), item.Name, item.Score);
            }

        }

        // Büyük panele ilk 10 sıralamayı yaz.
        for (int i = 0; i < maxRowCountOfBig; i++)
        {
            ScoreMessage item = lbm.LeaderboardScores[i];
            if (item.Id == ServerLeaderboardManager.Instance.USER_ID)
            {
                bigRowList[i].setFields((i + 1), "<color=#DE4D4EFF>" + item.Name + "</color>", item.Score);
            }
            else
            {
                bigRowList[i].setFields((i + 1), item.Name, item.Score);
            }
        }

        //En iyi skoru yaz.
        if (lbm.YesterdayBestScore != null)
        {
            string name = lbm.YesterdayBestScore.Name;

            if (lbm.YesterdayBestScore.Id == ServerLeaderboardManager.Instance.USER_ID)
            {
                name = "<color=#DE4D4EFF>" + lbm.YesterdayBestScore.Name + "</color>";
            }

            yesterdayBestRow.setFields(1, name, lbm.YesterdayBestScore.Score);
        }

    }
}

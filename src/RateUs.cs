/*
 * Counts app launches in PlayerPrefs. On the first game over of a session, from the third launch
 * on, it shows a rating prompt unless an earlier answer has stored isRate. OnRatePopUpClose hides
 * the prompt and records the choice.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUs : MonoBehaviour
{

    public GameObject RateUsPanel;

    public GameObject androidPopUp, iosPopUp;


    public Text androidTitle , androidBody, androidYes , androidNo, androidLater;
    public Text iosTitle , iosBody, iosYes , iosNo, iosLater;

    private int openCount, gameOverCount;

    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static RateUs instance;

    private string androidUrl = "https://play.google.com/store/apps/details?id=com.ralmevik.dunkhit";
    private string iosUrl = "https://itunes.apple.com/app/id1247062059";

    private void Awake()
    {
        instance = this;
    }
    void Start () 
    {
        gameOverCount = 0;
        openCount = PlayerPrefs.GetInt("gameOpenCount", 0);
        openCount = openCount + 1;
        PlayerPrefs.SetInt("gameOpenCount", openCount);
    }


    public void GameOver()
    {

        // gameOverCount lives only in memory and starts at zero in Start, so only the first
        // GameOver after launch can show the prompt.
        gameOverCount = gameOverCount + 1;
        if (gameOverCount > 1)
        {
            return;
        }

        if (openCount > 2 && PlayerPrefs.GetInt("isRate", 0) == 0)
        {
            androidTitle.text = "Like this game?";
            androidBody.text = "Please rate us to support future updates!";
            androidLater.text = "LATER";
            androidNo.text = "NO";
            androidYes.text = "YES";
            androidPopUp.SetActive(true);
    
            RateUsPanel.SetActive(true);
        }
    }

    public void OnRatePopUpClose(int result)
    {
        RateUsPanel.SetActive(false);
        androidPopUp.SetActive(false);
        iosPopUp.SetActive(false);
        // Both -1 and 1 store isRate, so the prompt never returns; 0 stores nothing, so the prompt
        // may show again on a later launch.
        switch (result)
        {
            case -1:   // Canceled
                PlayerPrefs.SetInt("isRate", 1);
                break;
            case 0: // later
                break;
            case 1:// okay Rate Now
                PlayerPrefs.SetInt("isRate", 1);

                if (!string.IsNullOrEmpty(androidUrl))
                {

                    Application.OpenURL(androidUrl);

                }
                break;
        }
    }
}

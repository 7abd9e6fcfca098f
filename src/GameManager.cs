/*
 * Runs a game's course: StartGame resets the score and the per-game skin counters, swaps the main
 * menu for the in-game menu and marks a game as running. GameOver stops it, passes the selected
 * skin's ball sprite to the end screen, offers a second chance only if it is unused, sends the
 * score and checks the skins. Continue spends the second chance and resumes through
 * ScoreManager.ResetAfterContinue instead of StartGame's resets.
 */
using UnityEngine;

/// <summary>
/// Starts and ends a game, and joins its parts: score, skin counters, menus, the second chance and
/// the leaderboard.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public bool isGameStarted;
    public GameObject ballFire;

    private bool isSecondChanceUsed;

    void Awake()
    {
        Instance = this;
    }

    public void setBallOnFire(bool isOnFire)
    {
        ballFire.SetActive(isOnFire);
    }

    public void StartGame()
    {
        ScoreManager.currentScore = 0;
        ScoreManager.instance.Reset();
        SkinValues.instance.StartGame();
        SkinValues.instance.PlayGame();
        UIManager.instance.ChangeScore(0);
        UIManager.instance.mainMenu.SetActive(false);
        UIManager.instance.ingameMenu.SetActive(true);
        isSecondChanceUsed = false;
        isGameStarted = true;
    }

    public void GameOver()
    {
        isGameStarted = false;
        Sprite ballSprite = null;
        foreach (SkinGridItem item in UIManager.instance.skinItems)
        {
            // If no item matches lastSelectedSkinID, the sprite stays null; if several match, the
            // last one wins.
            if (item.skinId == UIManager.instance.lastSelectedSkinID) ballSprite = item.ballSprite;
        }
        UIManager.instance.GameOver(ballSprite, !isSecondChanceUsed);
        ServerLeaderboardManager.Instance.SendScore(ScoreManager.currentScore);
        UIManager.instance.CheckForSkins();
    }

    // The end panel's watch-and-continue button (reklamVeDevam).
    public void Continue()
    {
        isSecondChanceUsed = true;
        UIManager.instance.StopSecondChance();
        UIManager.instance.endPanel.SetActive(false);
        UIManager.instance.ingameMenu.SetActive(true);
        ScoreManager.instance.ResetAfterContinue();
        isGameStarted = true;
    }
}

/*
 * Drives the game scene through its singleton managers to check scoring, the clean-shot streak,
 * mission unlocks, the skin grid, the second-chance and rate-us panels, hoop motion, the
 * main-thread dispatcher and the text benchmark. The tests call the managers directly instead of
 * simulating physics, and advance time with Frames, so timing rules depend on how many seconds of
 * frames are stepped between calls. RegularShot and the local Shot and ShownAtGameOver functions
 * bundle the call sequences that the assertions depend on.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using Xunit;

public class GameTests : SceneTest
{
    static ScoreManager Score => ScoreManager.instance;
    static UIManager UI => UIManager.instance;

    /// <summary>
    /// Touching the rim on both sides before the basket makes the shot regular, worth 1 point,
    /// which also ends any clean streak.
    /// </summary>
    static void RegularShot()
    {
        Score.HitRim(true);
        Score.HitRim(false);
        Score.Scored();
    }

    [Fact]
    public void CleanBasketsScoreTwoFourEightEightAndARegularOneEndsTheStreak()
    {
        GameManager.Instance.StartGame();
        // Each clean basket doubles the previous award up to a cap of eight: 2, then 4 (total 6),
        // 8 (total 14), and 8 again (total 22).
        foreach (int total in new[] { 2, 6, 14, 22 })
        {
            Score.Scored();
            Assert.Equal(total.ToString(), UI.score.text);
        }
        Assert.True(UI.cleanShotText.gameObject.activeSelf);
        // The clean-shot label is placed at an offset of (3, 1, 0) from the left hoop's active
        // object.
        Assert.Equal(BoardManager.Instance.leftPota.potaOn.transform.position + new Vector3(3, 1, 0), UI.cleanShotText.transform.position);
        // The regular basket adds 1 (23) and resets the streak, so the next clean one is worth 2
        // again, giving 25, which also becomes the best score.
        RegularShot();
        Score.Scored();
        Assert.Equal("25", UI.score.text);
        Assert.Equal(25, UI.BestScore);
    }

    [Fact]
    public void BallIsOnFireAfterACleanBasketUntilARegularOne()
    {
        GameManager.Instance.StartGame();
        // The first clean basket lights the ball's fire object, and the regular shot puts it out.
        Score.Scored();
        Assert.True(GameManager.Instance.ballFire.activeSelf);
        RegularShot();
        Assert.False(GameManager.Instance.ballFire.activeSelf);
    }

    [Fact]
    public void ShotRules()
    {
        GameManager.Instance.StartGame();
        int Shot(Action contacts)
        {
            // Returns only the points this shot added, and the one-second wait after scoring lets
            // each shot's timers lapse, so the next shot starts fresh.
            int before = ScoreManager.currentScore;
            contacts();
            Score.Scored();
            Frames(1f);
            return ScoreManager.currentScore - before;
        }
        // A board hit within 0.4 s of a rim hit is rim-board, not clean.
        Assert.Equal(1, Shot(() => { Score.HitRim(true); Frames(0.3f); Score.HitBoard(); }));
        // A board hit alone just before the basket is not clean either.
        Assert.Equal(1, Shot(() => Score.HitBoard()));
        // A rim touch in the last 0.1 s is still clean, an older one is not.
        Assert.Equal(2, Shot(() => { Score.HitRim(true); Frames(0.04f); }));
        // A rim touch 0.15 s before the basket is outside the 0.1 s window, so the touch counts
        // and the basket is worth 1.
        Assert.Equal(1, Shot(() => { Score.HitRim(true); Frames(0.15f); }));
        // Unless the ball bounced on the rim, or touched its front and back.
        Assert.Equal(1, Shot(() => { Score.HitRim(false); Frames(0.04f); Score.HitRim(false); }));
        // Front and back touches with no delay between them still make the shot regular.
        Assert.Equal(1, Shot(() => { Score.HitRim(true); Score.HitRim(false); }));
    }

    [Fact]
    public void ReachedMissionsUnlockTheirSkinsAtGameOver()
    {
        SkinGridItem[] skins = UI.skinItems.ToArray();
        // Each game scores three clean baskets, 2 + 4 + 8 = 14, so two games give 28 in total and
        // 3 perfect shots in one game.
        for (int game = 1; game <= 2; game++)
        {
            GameManager.Instance.StartGame();
            Score.Scored();
            Score.Scored();
            Score.Scored();
            GameManager.Instance.GameOver();
            Assert.Equal(game, SkinValues.instance.GameCount);
        }
        Assert.Equal(3, SkinValues.instance.PerfectInOneGame);
        Assert.Equal(28, SkinValues.instance.ScoreInTotal);
        // Games played (2), perfect in one game (3), total score (20).
        Assert.All(new[] { skins[1], skins[2], skins[5] }, s => Assert.True(s.IsUnlocked && !s.lockedGo.activeSelf));
        // The mission panel announces the last mission reached, which is the total-score one.
        Assert.True(UI.missionOpenPanel.activeSelf);
        Assert.Equal("Score 20 total", UI.mission.text);
    }

    [Fact]
    public void SkinGridSelectsUnlockedSkinsAndShowsMissionsOfLockedOnes()
    {
        SkinGridItem[] skins = UI.skinItems.ToArray();
        // The skin is unlocked and then clicked, so it is selected, the default skin loses its
        // selection and the skin's index is stored.
        skins[2].UnlockItem();
        skins[2].ItemClicked();
        Assert.True(skins[2].selectedGo.activeSelf);
        Assert.False(skins[0].selectedGo.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("lastSelectedSkin"));

        // Clicking a locked skin opens its mission popup with its progress instead of selecting
        // the skin.
        skins[3].ItemClicked();
        Assert.True(UI.missionPupUp.activeSelf);
        Assert.Equal("Perfect 5 total shots", UI.missionTxt.text);
        Assert.Equal("0/5", UI.pregresTxt.text);
        Assert.True(UI.tryBtn.activeSelf);
        // With no rewarded ad available, the popup hides its try button.
        adController.current.incentivizedAvailable = false;
        skins[1].ItemClicked();
        Assert.Equal("Play 2 games", UI.missionTxt.text);
        Assert.False(UI.tryBtn.activeSelf);

        UI.OpenSkinPanel();
        // Skins 0 and 2 are the two opened out of eight, so the bar fills to 2/8 = 0.25.
        Assert.Equal("2/8", UI.openedText.text);
        Assert.Equal(0.25f, UI.openedSkinBar.fillAmount);
    }

    [Fact]
    public void SecondChanceDrainsOverFourSecondsThenTheMainMenu()
    {
        GameManager.Instance.StartGame();
        Score.Scored();
        GameManager.Instance.GameOver();
        Assert.True(UI.endPanel.activeSelf);
        Assert.Equal("2", UI.currentScoreText.text);
        // At 2.5 s the bar is compared only to one decimal place while the menu stays hidden, and
        // the further 1.6 s passes the four-second mark, closing the end panel.
        Frames(2.5f);
        Assert.Equal(0.5f, UI.progressSecondChance.fillAmount, 1);
        Assert.False(UI.mainMenu.activeSelf);
        Frames(1.6f);
        Assert.False(UI.endPanel.activeSelf);
        Assert.True(UI.mainMenu.activeSelf);
    }

    [Fact]
    public void ContinueKeepsTheScoreAndOnlyOneSecondChanceIsGiven()
    {
        GameManager.Instance.StartGame();
        Score.Scored();
        GameManager.Instance.GameOver();
        // Continue keeps the score of 2, and the next basket adds 2 more, so the total reads 4.
        GameManager.Instance.Continue();
        Frames(5f);
        Assert.False(UI.endPanel.activeSelf);
        Assert.False(UI.mainMenu.activeSelf);
        Score.Scored();
        Assert.Equal("4", UI.score.text);
        // A second game over in the same run skips the end panel and goes straight to the main
        // menu.
        GameManager.Instance.GameOver();
        Assert.False(UI.endPanel.activeSelf);
        Assert.True(UI.mainMenu.activeSelf);
        Assert.False(UI.ingameMenu.activeSelf);

        // In a fresh game, having no rewarded ad available also means no end panel.
        adController.current.incentivizedAvailable = false;
        GameManager.Instance.StartGame();
        GameManager.Instance.GameOver();
        Assert.False(UI.endPanel.activeSelf);
    }

    [Fact]
    public void RateUsShowsAtTheFirstGameOverOfTheThirdLaunchUntilRatedOrDeclined()
    {
        // Each check turns off the rewarded ad before GameOver, and the result is whether the
        // rate-us panel opened.
        bool ShownAtGameOver()
        {
            adController.current.incentivizedAvailable = false;
            GameManager.Instance.GameOver();
            return RateUs.instance.RateUsPanel.activeSelf;
        }
        // The constructor's launch counts as the first one, so the panel first appears at the
        // third launch.
        Assert.False(ShownAtGameOver());
        Launch();
        Assert.False(ShownAtGameOver());
        Launch();
        Assert.True(ShownAtGameOver());
        // Closing with 0 hides the panel for the rest of this launch only, so it returns at the
        // next launch, whereas -1 stops it for good.
        RateUs.instance.OnRatePopUpClose(0);
        Assert.False(ShownAtGameOver());
        Launch();
        Assert.True(ShownAtGameOver());
        RateUs.instance.OnRatePopUpClose(-1);
        Launch();
        Assert.False(ShownAtGameOver());

        PlayerPrefs.SetInt("isRate", 0);
        Launch();
        Assert.True(ShownAtGameOver());
        // Console output is redirected to a StringWriter around the rate call and restored right
        // after, so the test can read what closing with 1 prints.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        RateUs.instance.OnRatePopUpClose(1);
        Console.SetOut(console);
        Assert.Contains("https://play.google.com/store/apps/details?id=com.ralmevik.dunkhit", output.ToString());
        Launch();
        Assert.False(ShownAtGameOver());
    }

    [Fact]
    public void HoopSlidesToItsBorderAndTogglesTintAndColliders()
    {
        Pota hoop = BoardManager.Instance.rightPota;
        // After 0.1 s the hoop is partway to x = 5, and after another second it has stopped
        // exactly at the border.
        hoop.GoRight(5f);
        Frames(0.1f);
        Assert.InRange(hoop.transform.position.x, 2.5f, 4.9f);
        Frames(1f);
        Assert.Equal(5f, hoop.transform.position.x);

        // SetFired tints the hoop sprite black, and SetNormalSprites restores white.
        hoop.SetFired();
        Assert.Equal(new Color(0, 0, 0, 1), hoop.potaFile.color);
        hoop.SetNormalSprites();
        Assert.Equal(new Color(1, 1, 1, 1), hoop.potaFile.color);
        hoop.SetColliderDisable();
        // All box colliders on the hoop body, plus potaIcAlt, switch off and on together.
        Assert.All(hoop.pota.GetComponents<BoxCollider2D>().Append(hoop.potaIcAlt), c => Assert.False(c.enabled));
        hoop.SetCollidersEnable();
        Assert.All(hoop.pota.GetComponents<BoxCollider2D>().Append(hoop.potaIcAlt), c => Assert.True(c.enabled));
    }

    [Fact]
    public void DispatcherRunsAnActionFromAnotherThreadOnTheNextFrame()
    {
        int ranOn = 0;
        // The action is only queued from the other thread, so it must not run before the next
        // engine step, and then it runs on the test's own thread.
        Thread other = new Thread(() => UnityMainThreadDispatcher.Instance().Enqueue(() => ranOn = Thread.CurrentThread.ManagedThreadId));
        other.Start();
        other.Join();
        Assert.Equal(0, ranOn);
        EngineLoop.Step(0.02f);
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, ranOn);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void BenchmarkSpawnsItsCountOfLabels(int spawnType)
    {
        // Both spawn types must produce exactly five labels with the text @, whether they are
        // built as TextMeshPro or as TextMesh.
        GameObject bench = Scene.Find("Benchmark03");
        bench.GetComponent<Benchmark03>().SpawnType = spawnType;
        bench.GetComponent<Benchmark03>().NumberOfNPC = 5;
        bench.SetActive(true);
        EngineLoop.Step(0.02f);
        Assert.Equal(5, EngineLoop.Objects.Count(o => (o.GetComponent<TextMeshPro>()?.text ?? o.GetComponent<TextMesh>()?.text) == "@"));
    }
}

/*
 * Keeps the player's lifetime and best-game statistics in PlayerPrefs, where skin missions read
 * them. Score runs once per basket with the running game score and updates totals, perfect-shot
 * counts and the fire state. StartGame clears the per-game counters and PlayGame counts games. The
 * record properties only write values larger than the stored one, while the totals overwrite.
 */
using UnityEngine;

public class SkinValues : MonoBehaviour
{
    public static SkinValues instance;
    /// <summary>
    /// Per-game counters held only in memory; their values are copied into the persisted record
    /// properties, which keep the highest.
    /// </summary>
    int consecutivePerfect = 0;
    int perfectInGame = 0;
    void Awake () 
    {
        instance = this;
	}

    public void StartGame()
    {
        consecutivePerfect = 0;
        perfectInGame = 0;
    }

    public void Score(int score,bool isPerfect, int addedScore)
    {
        ScoreInTotal += addedScore;
        TotalBasket++;

        if (isPerfect)
        {
            PerfectInTotal++;
            consecutivePerfect++;
            perfectInGame++;
            PerfectInOneGame = perfectInGame;
            ConsecutivePerfectInOneGame = consecutivePerfect;
            UIManager.instance.showCleanShotText();
        }
        else
        {
            consecutivePerfect = 0;
        }

        // The ball stays on fire after any perfect shot until a regular one: perfect, perfect,
        // regular gives streaks 1, 2 and 0, with fire on, on and off.
        if(consecutivePerfect >= 1)
        {
            GameManager.Instance.setBallOnFire(true);
        }
        else
        {
            GameManager.Instance.setBallOnFire(false);
        }

        ScoreInOneGame = score;
    }

    public void PlayGame()
    {
        GameCount++;
    }

    public int ScoreInOneGame
    {
        get{return PlayerPrefs.GetInt("ScoreInOneGame", 0);}
        private set
        {
            // Compares against the stored value, so a lower game score leaves the record
            // untouched.
            if (ScoreInOneGame < value)
                PlayerPrefs.SetInt ("ScoreInOneGame", value);
        }
    }

    public int ScoreInTotal
    {
        get{return PlayerPrefs.GetInt("ScoreInTotal", 0);}
        private set
        {
            PlayerPrefs.SetInt("ScoreInTotal", value);
        }
    }

    public int TotalBasket
    {
        get{return PlayerPrefs.GetInt("TotalBasket", 0);}
        private set
        {
            PlayerPrefs.SetInt("TotalBasket", value);
        }
    }

    public int GameCount
    {
        get{return PlayerPrefs.GetInt("GameCount", 0);}
        private set
        {
            PlayerPrefs.SetInt("GameCount", value);
        }
    }

    public int PerfectInOneGame
    {
        get{return PlayerPrefs.GetInt("PerfectInOneGame", 0);}
        private set
        {
            if (PerfectInOneGame < value)
                PlayerPrefs.SetInt ("PerfectInOneGame", value);
        }
    }

    public int ConsecutivePerfectInOneGame
    {
        get{return PlayerPrefs.GetInt("ConsecutivePerfectInOneGame", 0);}
        private set
        {
            if (ConsecutivePerfectInOneGame < value)
                PlayerPrefs.SetInt ("ConsecutivePerfectInOneGame", value);
        }
    }

    public int PerfectInTotal
    {
        get{return PlayerPrefs.GetInt("PerfectInTotal", 0);}
        private set
        {
            PlayerPrefs.SetInt("PerfectInTotal", value);
        }
    }
}

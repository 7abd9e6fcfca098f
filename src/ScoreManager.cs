/*
 * Decides whether a made basket is a clean shot or a regular one and adds points to match. Callers
 * report board and rim contacts through HitBoard and HitRim. These set short-lived flags that
 * Update expires, and they append timestamped entries to shotLogs. Scored reads both the flags and
 * the recent log entries to pick the score type. Clean shots earn doubling points capped at 8,
 * regular shots reset the streak, and each score goes to SkinValues and the UI before the log is
 * emptied.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour {

    public float firstHitTimer;
    public bool HitFirstCheck = false;

    public float firstHitTime = 0.5f;
    /// <summary>
    /// boardTimer counts up from zero after a board contact, while rimTimer counts down from
    /// maxRimTime after a rim contact; each flag drops once its limit is passed.
    /// </summary>
    public float boardTimer;
    public bool hitBoard = false;
    public float rimTimer;
    public bool hitRim = false;
    public float maxBoardTime = 0.2f;
    public float maxRimTime = 0.2f;

    /// <summary>
    /// Exponent for the next clean shot's points; it grows by one per clean shot and returns to 1
    /// on a regular one.
    /// </summary>
    private int scoreMultiplier = 1;
    /// <summary>
    /// Static and not zeroed by Reset or ResetAfterContinue.
    /// </summary>
    public static int currentScore = 0;
    public static ScoreManager instance;

    private ScoreType lastScoreType = ScoreType.REGULAR;

    private List<ShotLog> shotLogs = new List<ShotLog>();

    public int lastEarnedPoint;

    void Awake()
    {
        instance = this;
    }

    public void Reset()
    {
        // shotLogs is left as it is here; CleanShotLogs empties it.
        hitRim = false;
        hitBoard = false;
        scoreMultiplier = 1;
        lastScoreType = ScoreType.REGULAR;
        ResetHitFirst();
    }

    public void ResetAfterContinue()
    {
        ResetHitFirst();
        scoreMultiplier = 1;
        lastScoreType = ScoreType.REGULAR;
        hitRim = false;
        hitBoard = false;
    }

    void Update () 
    {
        // While the game is not started the timers freeze, so any set flags stay set.
        if (!GameManager.Instance.isGameStarted) return;
        
        if(hitBoard)
        {
            boardTimer += Time.deltaTime;
            if(boardTimer > maxBoardTime)
            {
                hitBoard = false;
            }
        }

        if(hitRim)
        {
            rimTimer -= Time.deltaTime;
            if(rimTimer < 0)
            {
                hitRim = false;
            }
        }

        if(HitFirstCheck)
        {
            firstHitTimer -= Time.deltaTime;
            if(firstHitTimer < 0)
            {
                HitFirstCheck = false;
            }
        }
    }

    public void ResetHitFirst()
    {
        HitFirstCheck = false;
        firstHitTimer = firstHitTime;
    }

    public void HitFirst()
    {
        HitFirstCheck = true;
        firstHitTimer = firstHitTime;
    }

    public void HitBoard()
    {    
        // A board contact within 0.4 s of a logged rim contact is logged as RimBoard and leaves
        // hitBoard unset. That entry is what HasHitRimBoard later uses to deny a clean shot.
        if (HasHitTheRimInTime (0.4f)) {
            AddShotLog ("RimBoard");
        } else {
            hitBoard = true;
            boardTimer = 0;
            AddShotLog ("Board");
        }
    }

    public void HitRim(bool IsFront=false)
    {
        AddShotLog ("Rim" + (IsFront ? "Front" : "Back"));
        hitRim = true;
        rimTimer = maxRimTime;
    }

    void DebugShot()
    {
        if (!Application.isEditor)
            return;

        Debug.Log ("Score:\n---------\n");
        foreach(ShotLog log in shotLogs)
        {
            Debug.Log (log.time + " => " + log.type);
        }
        Debug.Log ("-------");
        Debug.Log ("boardTimer: "+boardTimer);
        Debug.Log ("rimTimer: "+rimTimer);
        Debug.Log ("hitFirstTimer: "+firstHitTimer);
    }

    public void CleanShotLogs()
    {
        shotLogs.Clear ();
    }

    void AddShotLog(string type)
    {
        shotLogs.Add (new ShotLog{
            time = Time.time,
            type = type
        });
    }

    bool HasHitTheRimInTime(float time)
    {
        float t = Time.time;

        // Scans newest first; every logged time is at or before now, so the absolute difference is
        // the age of the entry.
        for (int i = shotLogs.Count - 1; i >= 0; i--) 
        {
            if (Mathf.Abs(shotLogs [i].time - t)<= time) 
            {
                if (shotLogs [i].type == "RimFront" || shotLogs [i].type == "RimBack")
                    return true;
            }
        }

        return false;
    }

    bool HasTooMuchRimHits()
    {
        float t = Time.time;
        int count = 0;
        for (int i = shotLogs.Count - 1; i >= 0; i--) 
        {
            if (Mathf.Abs(shotLogs [i].time - t)<= 1f) 
            {
                if (shotLogs [i].type == "RimFront" || shotLogs [i].type == "RimBack")
                    count++;
            }

        }
        // True for three or more rim entries in the last second, for example RimFront, RimBack and
        // RimFront.
        return count > 2;
    }

    bool HasHitRimBoard()
    {
        float t = Time.time;
        for (int i = shotLogs.Count - 1; i >= 0; i--) 
        {
            if (Mathf.Abs(shotLogs [i].time - t)<= 0.5f) 
            {
                if (shotLogs [i].type == "RimBoard")
                    return true;
            }

        }
        return false;
    }

    bool HasBouncedTheRim()
    {
        if (shotLogs.Count == 0)
            return false;

        bool fromFront = false, fromBack = false, hasBoard=false;
        int frontCount = 0, backCount=0;
        // The one-second window is anchored at the newest entry's time rather than now. A bounce
        // is any board entry, contacts on both rim sides, or two contacts on the same side.
        float lastContactTime = shotLogs [shotLogs.Count - 1].time;
        for (int i = shotLogs.Count - 1; i >= 0; i--) 
        {
            if (Mathf.Abs(shotLogs [i].time - lastContactTime)<= 1f) 
            {
                if (shotLogs [i].type == "RimFront"){
                    fromFront = true;
                    frontCount ++;
                }
                else if (shotLogs [i].type == "RimBack"){
                    fromBack = true;
                    backCount ++;
                }

            }
        }
        for (int i = shotLogs.Count - 1; i >= 0; i--) 
        {
            if (Mathf.Abs(shotLogs [i].time - lastContactTime)<= 1f) 
            {
                if (shotLogs [i].type == "RimBoard" || shotLogs [i].type == "Board")
                    hasBoard= true;
            }
        }
        return hasBoard || (fromBack && fromFront) || (fromBack && backCount > 1) || (fromFront && frontCount > 1);
    }

    public void Scored()
    {

        HitFirstCheck = false;
        bool cleanShotCondition1 = !hitRim && !hitBoard && !HasHitRimBoard ();
        // maxRimTime - rimTimer is the time since the last rim contact. With 0.2 and 0.15 that is
        // 0.05, below 0.1, so a ball that drops in right after one rim touch, with no bounce,
        // still counts as clean.
        bool cleanShotCondition2 = hitRim && (maxRimTime - rimTimer) < 0.1 && !HasBouncedTheRim ();

        if (cleanShotCondition1 || cleanShotCondition2)
        {
            Scored (ScoreType.CLEAN_SHOT);
        }
        else
        {
            Scored (ScoreType.REGULAR);
        }


    }

    void Scored(ScoreType type)
    {
        if (type != ScoreType.REGULAR)
        {
            // Points are 2 to the multiplier, capped at 8: multipliers 1, 2, 3 and 4 give 2, 4, 8
            // and 8 (16 capped).
            int pointAdded = (int) Mathf.Pow(2,scoreMultiplier);
            pointAdded = (pointAdded > 8 ? 8 : pointAdded);
            lastEarnedPoint = pointAdded;
            currentScore += pointAdded;
            SkinValues.instance.Score(currentScore, true, pointAdded);

            scoreMultiplier += 1;
        }
        else
        {
            // Set to 1 before adding, so a regular basket always adds 1 point and the next clean
            // shot earns 2.
            scoreMultiplier = 1;

            currentScore += scoreMultiplier;
            SkinValues.instance.Score(currentScore, false, scoreMultiplier);
        }

        UIManager.instance.ChangeScore(ScoreManager.currentScore);//UI

        lastScoreType = type;
        // Cleared so the next shot's checks see only its own contacts.
        shotLogs.Clear ();

        ResetHitFirst();
    }
}

/// <summary>
/// One contact record: time comes from Time.time, and type is Board, RimBoard, RimFront or RimBack.
/// </summary>
public class ShotLog 
{
    public float time;
    public string type = string.Empty;
}

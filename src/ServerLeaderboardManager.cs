using Model;
using UnityEngine;

/// <summary>
/// The player's side of the online leaderboard: keeps the id the server gave, sends scores and
/// shows the leaderboards that come back.
/// </summary>
public class ServerLeaderboardManager : MonoBehaviour
{
    public static ServerLeaderboardManager Instance;

    public string playerName = "Player";

    public string USER_ID
    {
        get => PlayerPrefs.GetString("USER_ID", string.Empty);
        set => PlayerPrefs.SetString("USER_ID", value);
    }

    void Awake()
    {
        Instance = this;
    }

    public void receivedIdResponseMessage(GetIdResponseMessage message)
    {
        USER_ID = message.Id;
    }

    public void receivedLeaderboardMessage(LeaderboardMessage message)
    {
        UIManager.instance.fillLeaderboardPanels(message);
        if (USER_ID == string.Empty)
        {
            SocketTCP.Instance.sendGetIdRequestMessage();
        }
    }

    // Scores are sent only once the server has given an id; the fresh leaderboard follows.
    public void SendScore(int score)
    {
        if (USER_ID == string.Empty) return;
        SocketTCP.Instance.sendScoreMessage(USER_ID, playerName, score);
        SocketTCP.Instance.sendGetLeaderboardRequestMessage();
    }
}

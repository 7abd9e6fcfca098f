using UnityEngine;

/// <summary>
/// The two hoops, and which of them is in play.
/// </summary>
public class BoardManager : MonoBehaviour
{
    public static BoardManager Instance;

    public bool isRight;
    public Pota leftPota, rightPota;

    void Awake()
    {
        Instance = this;
    }
}

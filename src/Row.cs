/*
 * Fills one ranking row's texts: rank 3 shows as "3-", and the score shows as its plain number.
 */
using UnityEngine;
using UnityEngine.UI;

public class Row : MonoBehaviour
{
    public Text rank, nameTxt, score;

    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

	public void setFields(int rankIn , string nameIn , int scoreIn)
    {
        rank.text = "" + rankIn + "-";
        nameTxt.text = nameIn;
        score.text = "" + scoreIn;
    }
}

/*
 * Posts the player's combined best scores to an online leaderboard and shows its top nine entries.
 * AddScore first renames a default-named player, posts the name and total, then starts GetScore.
 * GetScore fills a score column and a pointer column that marks the player's own rows.
 */
using UnityEngine;
using System.Collections;
using System;

public class HighScoreBoard : MonoBehaviour
{
	public GameObject HighScoreText;
	public GameObject ScoreCountText;
	public GameObject Pointer;
	
	int _totalScore;
	string _highScores;

	public IEnumerator AddScore()
	{
		_totalScore = Main.Score3X3 + Main.Score3X4;

		if(Main.PlayerName == "Player")
		{
			WWW scoreWww = new WWW("http://dreamlo.com/lb/YOUR_PUBLIC_CODE/pipe");
			yield return scoreWww;

			if(scoreWww.error == null)
			{
			_highScores = scoreWww.text;
			string[] rows = _highScores.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

			// The new name uses the board's row count, so a board with 7 rows gives Player7. If
			// the fetch fails, the name stays Player.
			PlayerPrefs.SetString("PlayerName", "Player" + rows.Length);
			Main.PlayerName = "Player" + rows.Length;
			}
		}

		WWW www = new WWW("http://dreamlo.com/lb/YOUR_PRIVATE_CODE/add/" + 
			WWW.EscapeURL(Main.PlayerName)+ "/" + _totalScore.ToString());
		yield return www;
		Debug.Log(www.error);

		StartCoroutine(GetScore());
	}
	
	public IEnumerator GetScore()
	{
		string loading = string.Empty;
		ScoreCountText.GetComponent<TextMesh>().text = FormatText((Main.Score3X4 + Main.Score3X3).ToString());

		// Nine placeholder lines, one for each leaderboard slot drawn below.
		for(int i = 0; i < 9; i++)
			loading += "loading...\n";

		HighScoreText.GetComponent<TextMesh>().text = loading;


		WWW www = new WWW("http://dreamlo.com/lb/YOUR_PUBLIC_CODE/pipe");
		yield return www;

		if(www.error == null)
		{	
			_highScores = www.text;
			string[] rows = _highScores.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			string scoreText = string.Empty;
			string pointerText = string.Empty;

			for(int i = 0; i < 9; i++)
			{
				if(i > rows.Length - 1)
				{
					scoreText += "none" + "\n";
					pointerText += "\n";
				}
				else
				{
					// Each row is read as name|score|…, so index 0 is compared with PlayerName and
					// index 1 is shown.
					string[] value = rows[i].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
					string thisScore = value[1];

					scoreText += FormatText(thisScore) + "\n";

					if(value[0] == Main.PlayerName)
						pointerText += ">\n";
					else
						pointerText += "\n";

				}
			}

			Pointer.GetComponent<TextMesh>().text = pointerText;
			HighScoreText.GetComponent<TextMesh>().text = scoreText;
		}
		else
		{
			string error = string.Empty;

			for(int i = 0; i < 9; i++)
				error += "no connect" + "\n";

			HighScoreText.GetComponent<TextMesh>().text = error;
		}
	}

	public string FormatText(string s)
	{
		// Inserts a space every three characters, counting from the end, including at both ends.
		// For example, 12345 becomes "12 345 " and 123456 becomes " 123 456 ".
		for (int j = s.Length; j >= 0; j -= 3) 
			s = s.Insert(j, " ");
		
		return s;
	}
}

/*
 * Shows a finished game's score and then counts it down into coins. ShowScore reads
 * Game.CurGameScore and starts a coroutine that turns each full 100 points into one coin on
 * screen. Start must run first, because it finds the three child objects that ShowScore writes to.
 */
using UnityEngine;
using System.Collections;

public class GameScore : MonoBehaviour
{
	GameObject _scoreText;
	GameObject _coinsText;
	GameObject _coinsImg;
	int _curGameScore;
	int _curGameCoins;

	// Use this for initialization
	void Start ()
	{
		_scoreText = this.transform.Find("GameScoreText").gameObject;
		_coinsText = this.transform.Find("CoinsText").gameObject;
		_coinsImg = this.transform.Find("CoinsImg").gameObject;
	}

	public void ShowScore()
	{
		_curGameScore = Game.CurGameScore;
		_curGameCoins = 0;
		_scoreText.GetComponent<TextMesh>().text = _curGameScore.ToString();
		_coinsText.GetComponent<TextMesh>().text = "0";
		// Integer division drops the remainder. For 1250 this gives 12 coins, the score ticks
		// 1250, 1150 … 50, and the end of the coroutine then sets it to 0.
		StartCoroutine(ScoreToCoinsTock(Game.CurGameScore / 100));
	}

	IEnumerator ScoreToCoinsTock(int coinsCount)
	{
		yield return new WaitForSeconds(2);
		SoundManager.PlayLoopSound(5, 1, false, this.gameObject);

		for(int i = 0; i < coinsCount; i++)
		{
			_curGameScore -= 100;
			_curGameCoins++;
			_coinsText.GetComponent<TextMesh>().text = _curGameCoins.ToString();
			_scoreText.GetComponent<TextMesh>().text = _curGameScore.ToString();
			_coinsImg.animation.Stop();
			_coinsImg.animation.Play();
			yield return new WaitForSeconds(0.025f);
		}

		StartCoroutine(SoundManager.StopLoopSound(this.gameObject, false));
		_curGameScore = 0;
		_scoreText.GetComponent<TextMesh>().text = _curGameScore.ToString();
	}
}

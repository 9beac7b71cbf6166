/*
 * Builds a six-character promo code from button input, adding one character per SetChar call. Once
 * six characters are collected, the text is compared with fixed codes, and each code grants its
 * coins only once, tracked through Main.CodeActivated.
 */
using UnityEngine;

public class PromoMenu : MonoBehaviour {

	public GameObject CodeText;
	
	void Start () {
		CodeText.GetComponent<TextMesh>().text = string.Empty;
	}
	
	void Update () {
	}
	
	public void SetChar(string ch){
		CodeText.animation.Play();
		SoundManager.PlaySound(20, 1f, false);
		CodeText.GetComponent<TextMesh>().text += ch;
		
		// The text is cleared after every six-character attempt; an unknown code plays a different
		// sound, and a known code that was already used adds nothing.
		if(CodeText.GetComponent<TextMesh>().text.Length >= 6){
			Debug.Log("Clear");
			switch(CodeText.GetComponent<TextMesh>().text){
				case "LKLRLL":
					AddCoins(0, 100);
					break;
				case "RKRLRK":
					AddCoins(1, 100);
					break;
				case "KKRLKR":
					AddCoins(2, 500);
					break;
				case "LKLLRK":
					AddCoins(3, 1000);
					break;
				default:
					SoundManager.PlaySound(6, 1f, false);
					break;
			}
			
			CodeText.GetComponent<TextMesh>().text = string.Empty;
		}
	}
	
	private void AddCoins(int id, int coins){
		if(!Main.CodeActivated[id]){
			Main.SaveCoins(coins);
			Main.SaveCode(id);
			
			ShowMessage();
		}
	}
	
	private void ShowMessage(){
		SoundManager.PlaySound(16, 1f, false);
		GameObject obj = (GameObject)Instantiate(Resources.Load("TimeMessage"), new Vector3(0, 2, 9), Quaternion.identity);
		obj.transform.FindChild("TimeMessageText").GetComponent<TextMesh>().text = "ACTIVATED";
		obj.animation.Play();
	}
}

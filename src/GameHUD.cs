/*
 * Runs the title, in-game HUD, game-over and exit screens. Update reads gameMode, which is only
 * set in Initialize, and shows the player's life in the oxygen bar. StartGame and EndGame
 * cross-fade screens with DOTween, and HasChangedFloor updates the score texts. The retry button
 * raises the static OnRetry event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameHUD : MonoBehaviour
{

	/// <summary>
	/// Static, so handlers are kept across instances, and OnDestroy clears them.
	/// </summary>
	public static event RetryButtonDelegate OnRetry;

	public Slider o2bar;

	public Image o2BarSprite;

	public Text hiScore;
	public Text currentScore;
	public Text finalScore;
	public Text finalHiScore;
	public Text titleHiScore;

	public Gradient o2BarColor;

	public Button startButton;
	public Button retryButton;
	public Button reviveButton;
	public Button exitYesButton;
	public Button exitNoButton;
	public Button reviveUndergrounButton;

	public CanvasGroup title;
	public CanvasGroup hudGame;

	public Material fontMaterial;

	public GameObject controlHelpText;
	public GameObject gameOverScreen;

	public GameObject exitScreen;

	GameMode gameMode;
	int lastHiScore;

	/// <summary>
	/// Set the first time a floor beats the stored hi score. This way the yellow highlight is
	/// applied once, and EndGame shows the final hi score.
	/// </summary>
	bool hasAlreadyPassedHiScore = false;

	public void Initialize() 
	{
		startButton.onClick.AddListener (() => StartButtonClick ());
		retryButton.onClick.AddListener (() => RetryButton ());
		reviveButton.onClick.AddListener (() => ReviveButtonClick ());
		exitYesButton.onClick.AddListener (() => ExitYesButtonClick ());
		exitNoButton.onClick.AddListener (() => ExitNoButtonClick ());
		reviveUndergrounButton.onClick.AddListener (() => ReviveUnderGroundClick ());

		// From() makes the title fade in from alpha 0 to its current alpha over one second.
		DOTween.To (() => {return title.alpha;},
			x => {title.alpha = x;},
			0,
			1).From ();

		exitScreen.SetActive (false);
		controlHelpText.SetActive (false);
		gameOverScreen.SetActive (false);
		// Point filtering keeps the font glyphs unsmoothed.
		fontMaterial.mainTexture.filterMode = FilterMode.Point;

		gameMode = GameMode.Instance;
		o2bar.value = 1;

		hudGame.alpha = 0;

		// GetInt returns 0 when no hi score has been saved yet.
		lastHiScore = PlayerPrefs.GetInt (GameMode.HI_SCORE);
		hiScore.text = lastHiScore.ToString ();
		currentScore.text = "0";
	}

	void Update()
	{
		o2bar.value = gameMode.liftController.playerCurrentLife;
		// The gradient is sampled at the bar value, so the colour follows the remaining life.
		o2BarSprite.color = o2BarColor.Evaluate (o2bar.value);
	}

	void StartButtonClick()
	{
		GameMode.Instance.StartGame ();
		startButton.gameObject.SetActive (false);
	}

	void RetryButton()
	{
		// The null check is needed because invoking an event with no subscribers would throw.
		if (OnRetry != null) {
			OnRetry ();
		}
	}

	void ReviveButtonClick()
	{
	}

	void ExitYesButtonClick() {
		Application.Quit ();
	}

	void ReviveUnderGroundClick()
	{
		// Calls the rewarded-video completion handler directly, which revives the player and
		// restores the HUD.
		HandleOnRewardedVideoComplete ();
	}

	void ExitNoButtonClick()
	{
		exitScreen.SetActive (false);
		GameMode.Instance.CancelExit ();
	}

	void HandleOnRewardedVideoComplete ()
	{
		GameMode.Instance.Revive ();
		hudGame.alpha = 1;
		gameOverScreen.SetActive (false);
	}

	void DisableTitle()
	{
		title.gameObject.SetActive (false);
	}

	IEnumerator DelayedToggleHelpText(bool _option, float _delay)
	{
		yield return new WaitForSeconds (_delay);
		controlHelpText.SetActive (_option);
	}

	public void HasChangedFloor(int _floor)
	{
		string floorInt = _floor.ToString();

		// Only floors above the stored hi score change the hi score text. With a stored 12, floor
		// 13 turns it yellow and shows 13.
		if (_floor > lastHiScore) {
			
			if (!hasAlreadyPassedHiScore) {
				hiScore.color = Color.yellow;
				hasAlreadyPassedHiScore = true;
			}
			hiScore.text = "Hi Score: " + floorInt;
		}

		currentScore.text = "Score: " + floorInt;
	}

	public void StartGame()
	{
		DOTween.To (() => {return title.alpha;},
			x => {title.alpha = x;},
			0,
			1).OnComplete (DisableTitle);
		DOTween.To (() => {return hudGame.alpha;},
			x => {hudGame.alpha = x;},
			1,
			1);
	}

	public void ToggleHelpText(bool _option, float _time = 0)
	{
		StartCoroutine (DelayedToggleHelpText (_option, _time));
	}

	public void EndGame(int _score)
	{
		finalHiScore.gameObject.SetActive (hasAlreadyPassedHiScore);

		// While this is false, both revive buttons are hidden.
		bool observingVideoHiScore = false;
		reviveButton.gameObject.SetActive (observingVideoHiScore && !GameMode.Instance.amazonBuild);
		reviveUndergrounButton.gameObject.SetActive (observingVideoHiScore && GameMode.Instance.amazonBuild);

		if (hasAlreadyPassedHiScore) {
			Debug.Log ("PlayAudioHiScore");
		}

		finalScore.text = "Score: " + _score.ToString ();
		gameOverScreen.SetActive (true);
		DOTween.To (() => {return hudGame.alpha;},
			x => {hudGame.alpha = x;},
			0,
			1);
		// The screen starts at zero scale and grows to full size over 0.3 s after a 1.5 s delay,
		// so the one-second HUD fade ends first.
		gameOverScreen.transform.localScale = Vector2.zero;
		gameOverScreen.transform.DOScale (Vector3.one, 0.3f).SetDelay(1.5f);
	}

	public void SetHiScore(int _hiScore)
	{
		string hi = "Hi-Score: " + _hiScore.ToString ();
		hiScore.text =  hi;
		titleHiScore.text = hi;
	}

	public void ToggleExitGame(bool _option)
	{
		exitScreen.SetActive (_option);
	}

	void OnDestroy()
	{
		// Clearing the static event leaves no handlers attached after this HUD is gone.
		OnRetry = null;
	}

	public delegate void RetryButtonDelegate();
}

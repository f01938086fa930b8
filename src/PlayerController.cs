/*
 * Handles the player character's visuals and head hits. Start finds the LiftController, stores the
 * dialog bubble's scale, and puts every child renderer on the Foreground layer; EnterLift later
 * moves them to Default. A DeathZone trigger starts the lift's hit death, logs a heatmap event at
 * the head, and spawns two hit effects there. The dialog bubble pops in or shrinks away through
 * DOTween, and ChangeSide flashes a sprite that fades out.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerController : MonoBehaviour 
{
	enum PLAYER_SATES
	{
		OutsideLift, InsideLift
	}

	public Transform head;
	public GameObject hitParticleEffect, dialogBubble, floorHitEffect;
	public SpriteRenderer changeSideEffect;

	LiftController liftController;
	Vector3 bubbleOriginalScale;

	AudioSource currentAudioSource;

	// Use this for initialization
	void Start () 
	{
		liftController = FindObjectOfType<LiftController>();
		bubbleOriginalScale = dialogBubble.transform.localScale;
		dialogBubble.SetActive(false);
		ChangeState(PLAYER_SATES.OutsideLift);

	}

	private void OnTriggerEnter2D(Collider2D _collider)
	{
		if (_collider.CompareTag("DeathZone"))
		{
			liftController.HitHead();
			AnalyticsManager.Instance.DeathByHitHeatMap(head.position, GameMode.Instance.CurrentFloorTransform.name);
			Instantiate(hitParticleEffect, head.position, hitParticleEffect.transform.rotation);
			GameObject _floorHitEffect = Instantiate(floorHitEffect);
			_floorHitEffect.transform.position = head.position;

		}
	}

	public void ToggleDialog(bool _enable, string _text)
	{
		if (_enable)
		{
			// Killing running tweens stops a pending hide from deactivating the bubble after it
			// reopens.
			dialogBubble.transform.DOKill();
			// The GameObject converts to true while it exists, so this activates the bubble.
			dialogBubble.SetActive(dialogBubble);
			dialogBubble.transform.localScale = bubbleOriginalScale;
			// From() animates the scale from zero up to the original scale restored above.
			dialogBubble.transform.DOScale(Vector3.zero, .2f).From();
		}
		else
		{
			dialogBubble.transform.DOScale(Vector3.zero, .3f).OnComplete(
				delegate
				{
					DialogAnimationFinish();
				});
		}
		// The text is set in both branches, so hiding the bubble also replaces its text while it
		// shrinks.
		dialogBubble.GetComponentInChildren<TextMesh>().text = _text;
	}
	
	public void EnterLift()
	{
		ChangeState(PLAYER_SATES.InsideLift);
	}

	public void ChangeSide()
	{
		changeSideEffect.gameObject.SetActive(true);
		Color _c = changeSideEffect.color;
		_c.a = 1f;
		changeSideEffect.color = _c;
		// The flash starts fully opaque and fades to transparent white over 0.2 s.
		changeSideEffect.DOColor(new Color(1, 1, 1, 0), 0.2f);
	}

	void ChangeState(PLAYER_SATES _stateToChange)
	{
		switch (_stateToChange)
		{
			case PLAYER_SATES.OutsideLift:
				ChangeSpriteLayers("Foreground", 3);
				changeSideEffect.gameObject.SetActive(false);
				break;
			case PLAYER_SATES.InsideLift:
				ChangeSpriteLayers("Default", 1);
				break;
		}
	}

	void ChangeSpriteLayers(string _layerName, int _layerOrder)
	{
		SpriteRenderer[] _spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
		foreach (SpriteRenderer _spriteRenderer in _spriteRenderers)
		{
			_spriteRenderer.sortingLayerName = _layerName;
			_spriteRenderer.sortingOrder = _layerOrder;
		}

		// This second pass reaches non-sprite renderers, such as the TextMesh's MeshRenderer, so
		// they sort with the sprites.
		Renderer[] _renderers = GetComponentsInChildren<Renderer>(true);
		foreach (Renderer _renderer in _renderers)
		{
			_renderer.sortingLayerName = _layerName;
			_renderer.sortingOrder = _layerOrder;
		}
	}

	void DialogAnimationFinish()
	{
		dialogBubble.SetActive(false);
	}
}

/*
 * Pickup that bobs 10 units up and back every second while enabled. When the Player touches it, it
 * plays its sound, reports its type to GameMode, hides itself and spawns pickup particles.
 */
using DG.Tweening;
using IxvoZo;
using UnityEngine;

public class PowerUp : MonoBehaviour
{
	public GameMode.PowerUpTypes type;
	public AudioClip pickupSound;
	public GameObject particlePickup;

	private void OnEnable()
	{
		transform.DOMoveY(transform.position.y + 10, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
	}

	private void OnTriggerEnter2D(Collider2D _collider)
	{
		if (_collider.CompareTag("Player"))
		{
			SoundManager.Instance.PlaySound(pickupSound);
			GameMode.Instance.PwerUpPickedUp(type);
			gameObject.SetActive(false);
			Instantiate(particlePickup, transform.position, particlePickup.transform.rotation);
		}
	}
}

/*
 * Shows the coin total on a child KCounterText: set from GameData on Start, then passed to
 * UpdateCounter on each CoinsChangedEvent until destroyed.
 */
using UnityEngine;

class CoinUpdater : MonoBehaviour
{
	KCounterText _text;

	#region Mono
	
	void Start() 
	{
		_text = gameObject.GetComponentInChildren<KCounterText>();
		Events.Instance.AddListener<CoinsChangedEvent>(OnCoinsChangedEvent);
		_text.Number = GameData.Instance.Coins;
	}
	
	public void OnDestroy()
	{
		Events.Instance.RemoveListener<CoinsChangedEvent>(OnCoinsChangedEvent);
	}
	
	#endregion
	
	void OnCoinsChangedEvent(CoinsChangedEvent e)
	{
		_text.UpdateCounter(e.Coins);
	}
}

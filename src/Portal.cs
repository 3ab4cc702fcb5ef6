/*
 * A portal with three states that a player can buy open. Load builds the sprite for the given type
 * and, for an inactive portal, a bobbing price label. Touching an inactive portal opens a purchase
 * dialog whose callback either charges coins or activates directly. Activate then plays an opening
 * animation and reports the activation to game data.
 */
using UnityEngine;
using System.Collections;
using System;
using Alpha;
using System.Collections.Generic;

public class Portal : StaticObject
{
    public enum State
    {
        Inactive,
        Active,
        Used
    }

    private KSprite _portalSprite;

    private KSpriteButton labelSprite; 

    private bool _inUse = false;
	public int Price;
	public string Title;
	public string Description;
	public string Icon;
	public State _state = State.Inactive;

    protected void Awake()
    {
		// The default price of 20 is shown on the label and charged when paying with coins.
		Price = 20;
		Title = Help.GetText("Portal.Title");
		Description = Help.GetText("Portal.Description");
		Icon = "PORTAL_ACTIVE";
    }

    public void Load(ObjectType type)
    {
		
        Type = type;

        string spriteName = String.Empty;
        Vector3 position = new Vector3(0, -33, -0.1f);
        switch (type)
        {
            case ObjectType.Portal:
                spriteName = "portal_0";
                _state = State.Inactive;
                break;
            case ObjectType.PortalActive:
                spriteName = "portal_6";
                _state = State.Active;
                break;
            case ObjectType.PortalUsed:
                spriteName = "portal_used";
                _state = State.Used;
                // A used portal's sprite sits 23 units higher than in the other states, and
                // loading it plays the open sound.
                position = new Vector3(0, -10, -0.1f);
                SoundManager.Instance.PlaySfx("Audio/Sfx/portal_open");
                break;
        }
        _portalSprite = new GameObject("_portalSprite").AddComponent<KSprite>();
        _portalSprite.Load("Atlases/Objects Data/Objects", spriteName);
        _portalSprite.transform.parent = transform;
        _portalSprite.Position = position;

        // Only an inactive portal gets the price label. It bobs 20 units up and down, one second
        // each way.
        if (_state == State.Inactive)
        {
			labelSprite = new GameObject("Label").AddComponent<KSpriteButton>();
			labelSprite.CollectionPath = "Atlases/Objects Data/Objects";
			labelSprite.NormalSpritePath = "label";
			labelSprite.FontPath = "Fonts/MACHIN-3";
			labelSprite.FontSize = 35;
			labelSprite.TextOffsetX = 1;
			labelSprite.TextOffsetY = 5;
			labelSprite.Text = Price.ToString();
			labelSprite.Color = Palette.MoneyGreen;
			labelSprite.NormalColor = Palette.MoneyGreen;
			labelSprite.DisabledColor = Palette.MoneyGreen;

			labelSprite.enabled = false;
			labelSprite.Load();
			labelSprite.transform.SetParent(this.transform);
			labelSprite.transform.localPosition = new Vector3(0, labelSprite.Size.y + 25, 0);
			labelSprite.RunAction(new ActionRepeatForever(new ActionSequence(new ActionPositionBy(new Vector3(0, 20, 0), 1), new ActionPositionBy(new Vector3(0, -20, 0), 1))));

        }
    }

    public override void InteractWith(AbstractObject obj)
    {
		if (_state == State.Inactive && !_inUse && obj is Player)
		{
			// _inUse blocks a second dialog until the callback for the first runs.
			_inUse = true;
			DialogHandler callback = delegate(DialogResult result)
			{
                _inUse = false;
                if (result == DialogResult.Cancel)
                {
                    return;
                }
				// Negative pays with coins and does nothing if the player has fewer than Price.
				// Any result other than Cancel or Negative activates without charging.
				if (result == DialogResult.Negative)
				{
                    if (GameData.Instance.Coins < Price)
                    {
                        return;
                    }
                    GameData.Instance.Coins -= Price;
				}
                Activate();
			};
            PurchaseDialog dialogPurchase = PurchaseDialog.CreateDialog(Title, Description, Icon, callback, true, VideoOfferButton.Create(Vector2.zero, InAppOfferFlags.Autoload).Button, null, new Color(0.945f, 0.337f, 0.178f));
            dialogPurchase.ButtonTwo.Load(string.Empty, DialogButton.Type.Coins, "button_blue", Price);
            SceneController.Instance.DialogsPool.ShowDialog(dialogPurchase);          
		}
    }

	private void Activate()
    {
        _state = State.Active;
        SoundManager.Instance.PlaySfx("Audio/Sfx/portal_reborn");
        StartCoroutine(ActivateAnimation());
        GameData.Instance.PortalActivated();
    }



	/// <summary>
	/// After 0.2 s the label is removed and frames portal_0 to portal_6 play. Each wait is 0.06 s
	/// shorter than the last, starting from 0.4 s, until it is no longer above 0.1 s. The animation
	/// ends on the same sprite Load uses for an active portal.
	/// </summary>
	private IEnumerator ActivateAnimation()
	{
		
		yield return new WaitForSeconds(0.2f);
		
		Type = ObjectType.PortalActive;

		Destroy(labelSprite.gameObject);
		
		string spriteName = "portal_";
		float frameTime = 0.4f;
		for (int i = 0; i < 7; ++i)
		{
			_portalSprite.SpriteName = spriteName + i.ToString();
			yield return new WaitForSeconds(frameTime);
			if (frameTime > 0.1f)
			{
				frameTime -= 0.06f;
			}
		}
	}
}

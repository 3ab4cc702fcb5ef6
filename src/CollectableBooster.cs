/*
 * A pickup lying on the board. Load sets its type, looks up the popup icon and text for every type
 * except the addon collectable, and builds a sprite over a round shadow; the sprite can bob up and
 * down. When the player touches it, InteractWith credits the pickup and, the first time a type is
 * met, pauses and shows an explanation popup. Then it destroys the object. Key and SpriteName turn
 * the type into a text-key prefix and a sprite name.
 */
using Alpha;
using System;
using UnityEngine;

public class CollectableBooster : StaticObject
{
	protected string Title;
	protected string Description;
	protected string Icon;

	override public void InteractWith(AbstractObject obj)
	{
		if (obj is Player)
		{
			// Hearts and swords go straight into the GameData counters and refresh the upper
			// panel. The addon collectable bumps the active addon's counter. Every other type is
			// queued on the booster bar.
			if (Type == AbstractObject.ObjectType.Heart)
			{
				GameData.Instance.Lifes++;
				GamePlay.Instance.BoosterUpperPanel.UpdatePanel();
				SoundManager.Instance.PlaySfx("Audio/Sfx/heart_take", false);
			}
            else if (Type == AbstractObject.ObjectType.Sword)
            {
                GameData.Instance.Swords++;
                GamePlay.Instance.BoosterUpperPanel.UpdatePanel();
            }
            else if (Type == AbstractObject.ObjectType.AddonCollectableObject)
            {
                SceneController.Instance.ActiveAddon.AddCounter();
            }
            else
            {
                GamePlay.Instance.BoosterLoverBar.AddBooster(Type);
                SoundManager.Instance.PlaySfx("Audio/Sfx/booster_pickup", false);
            }

            // Title, Description and Icon are filled only by Load, and never for the addon
            // collectable, so that type skips the popup entirely.
            if (Type != AbstractObject.ObjectType.AddonCollectableObject)
            {
                if (!GameData.Instance.HasMeetBooster(Type))
                {
                    // Gameplay is paused before the popup is shown.
                    GamePlay.Instance.OnPause = true;
                    SceneController.Instance.DialogsPool.ShowDialog(
                        GotItPopup.CreateDialog(
                            Title,
                            Description,
                            Icon,
                            null,
                            Palette.Violet)
                    );
                    // This marks the type as met, so the check above can skip the popup on later
                    // pickups.
                    GameData.Instance.MeetBooster(Type);
                }
            }

            RunAction(new ActionDestroy(gameObject));
        }
    }

    /// <summary>
    /// Pass shouldLevitate as false for an icon that stays still instead of bobbing.
    /// </summary>
    virtual public void Load(ObjectType type, bool shouldLevitate = true)
    {
        Type = type;
        if (Type != AbstractObject.ObjectType.AddonCollectableObject)
        {
            switch (Type)
            {
                case AbstractObject.ObjectType.Heart:
                    Icon = "LIFE";
                    break;
                case AbstractObject.ObjectType.Sword:
                    Icon = "SWORD";
                    break;
                case AbstractObject.ObjectType.Trap:
                    Icon = "TRAP";
                    break;
                case AbstractObject.ObjectType.Bomb:
                    Icon = "BOMB";
                    break;
                case AbstractObject.ObjectType.Rainbow:
                    Icon = "RAINBOW";
                    break;
                case AbstractObject.ObjectType.SafeZone:
                    Icon = "SHIELD";
                    break;
                case AbstractObject.ObjectType.FreezBomb:
                    Icon = "FREEZE";
                    break;
                case AbstractObject.ObjectType.AddonCollectableObject:
                    Icon = "FREEZE";
                    break;
            }
            // Text keys have the form "Booster.<Name>.Title". For example, SafeZone gives
            // "Booster.Shield.Title".
            Title = Help.GetText(Key() + ".Title");
            Description = Help.GetText(Key() + ".Description");
        }
        
        var spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");
        var go = new GameObject("Object").AddComponent<KSprite>();
        go.transform.SetParent(transform);
        // The sprite sits 15 units above the object's origin and the shadow 15 units below it. The
        // bob moves the sprite 20 units up over 1 s and back, with no end.
        go.transform.localPosition = new Vector3(0, 15, 0);
        go.Load("Atlases/Objects Data/Objects", SpriteName());
        
        if (shouldLevitate)
        {
            go.RunAction(
                new ActionRepeatForever(
                    new ActionSequence(
                        new ActionPositionBy(new Vector3(0, 20, 0), 1),
                        new ActionPositionBy(new Vector3(0, -20, 0), 1)
                    )
                )
            );
        }
        
        var shadow = new GameObject("Shadow").AddComponent<KSprite>();
        shadow.transform.SetParent(transform);
        shadow.transform.localPosition = new Vector3(0, -15, 0);
        shadow.Load("Atlases/Objects Data/Objects", "shadow_round");
    }

    private string SpriteName()
    {
        switch (Type)
        {
            case ObjectType.Heart:
                return "heart";
            case ObjectType.Sword:
                return "sword";
            case ObjectType.Trap:
                return "trap_1";
            case ObjectType.Bomb:
                return "bomb";
            case ObjectType.Rainbow:
                return "rainbow";
            case ObjectType.SafeZone:
                return "shield";
            case ObjectType.FreezBomb:
                return "freeze";
            case ObjectType.AddonCollectableObject:
                // The addon's sprite name comes from the active addon, so an addon must be active
                // when Load runs for this type.
                return SceneController.Instance.ActiveAddon.ObjectSprite();
            default:
                // Types not listed here get an empty sprite name.
                return string.Empty;
        }
    }

    protected string Key()
    {
        // Types without a case below return only "Booster.".
        string key = "Booster.";
        switch (Type)
        {
            case ObjectType.Heart:
                key += "Heart";
                break;
            case ObjectType.Sword:
                key += "Sword";
                break;
            case ObjectType.Trap:
                key += "Trap";
                break;
            case ObjectType.Bomb:
                key += "Bomb";
                break;
            case ObjectType.Rainbow:
                key += "Rainbow";
                break;
            case ObjectType.SafeZone:
                key += "Shield";
                break;
            case ObjectType.FreezBomb:
                key += "Freeze";
                break;
        }
        return key;
    }
}

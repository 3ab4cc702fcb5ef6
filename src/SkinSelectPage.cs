/*
 * Builds a skin-selection screen. SkinSelectPage creates one SkinIcon per entry in Help.Skins and
 * puts them in a horizontal carousel with an arrow sprite at each screen edge. Each SkinIcon looks
 * up its skin by type and shows the skin's name, its normal or locked icon with an unlock-score
 * line, and rows of bonus sprites. When the carousel selection changes, an unlocked skin bounces
 * and is written to GameData.Instance.CurrentSkin. A locked one writes back the skin recorded when
 * the page was built. SkinIcon.Load must run before Color or Bounding, since both use the children
 * it creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Alpha;

//*********************************
public class SkinIcon : KGUI
{
	private PlayerSkin skin;

	private KSprite _icon;
	private KText _title;

	private KText _unlockString;

	private List<KSprite> bonuses;

	/// <summary>
	/// Text colour is the UI violet lightened by 0.1 per channel. The Color setter reuses these RGB
	/// values and takes only the alpha it is given.
	/// </summary>
	private Color _textColor = Palette.VioletUI + new Color(0.1f, 0.1f, 0.1f, 1);

	private bool _locked;
	public bool Locked { get {return _locked; } }

	//------------------------------------
	public PlayerSkin.SkinType Type { get { return skin.Type; } }

	//------------------------------------
	public void Load(PlayerSkin.SkinType type)
	{
		skin = Help.Skins.Find(x => x.Type == type);

		// An unknown type stops here and creates no title, icon or bonus sprites.
		if (skin == null) return;

		_title = (new GameObject("SkinTitle")).AddComponent<KText>();
		_title.transform.parent = transform;
		_title.transform.localPosition = new Vector3(0, 240, -1);
		_title.FontPath = "Fonts/MACHIN-3";
		_title.FontSize = 70;
		_title.SpacingX = -1;
		_title.Color = _textColor;
		_title.Text = skin.Name;
		
		_locked = skin.Locked;

		string iconName = "";

		if (!_locked)
		{
			iconName = skin.IconName;
		}
		else
		{
			_unlockString = (new GameObject("_unlockString")).AddComponent<KText>();
			_unlockString.transform.parent = transform;
			// Sits one title font size (70) below the title's y position.
			_unlockString.transform.localPosition = new Vector3(0, _title.Position.y - _title.FontSize, -1);
			_unlockString.FontPath = "Fonts/MACHIN-3";
			_unlockString.FontSize = 32;
			_unlockString.SpacingX = 0;
			_unlockString.Color = _textColor;
			_unlockString.Text = "will be unlocked at score " + skin.RequiredLevel;
			// Locked skins load a separate atlas frame, named with a "_locked" suffix.
			iconName = skin.IconName + "_locked";
		}

		_icon = ( new GameObject("icon") ).AddComponent<KSprite>();
		_icon.Load("Atlases/Skins Data/Skins", iconName);
		_icon.transform.parent = transform;
		_icon.Position = new Vector3();

		bonuses = new List<KSprite>();

		float size;
		float spacing;
		float offset;
		float offsetY;

		spacing = 80;
		offsetY = -200;

		// Each bonus type gets its own row, starting at y -200 and stepping down 80 per type, with
		// one sprite per unit of its count.
		foreach (var item in skin.Bonus)
		{
			size = 60;
			// Starts the row left of centre so that sprites 60 apart straddle x = 0. With integer
			// counts, 3 gives an offset of -60 with no shift, so sprites land at -60, 0 and 60. A
			// count of 2 gives -60 + 30 = -30, so sprites land at -30 and 30.
			offset = ((-item.Value / 2) * size);
			if (item.Value % 2 == 0) offset += (size / 2);

			for (int i = 0; i < item.Value; i++)
			{
				KSprite spr = (new GameObject("bonus")).AddComponent<KSprite>();
				spr.Load("Atlases/Objects Data/Objects", BonusSpriteName(item.Key));
				spr.transform.parent = transform;
				spr.Position = new Vector3(offset, offsetY, -1);
				offset += size;

				bonuses.Add(spr);
			}

			offsetY -= spacing;
		}

	}

	//------------------------------------
	private string BonusSpriteName(AbstractObject.ObjectType type)
	{
		switch (type)
		{
			case AbstractObject.ObjectType.Heart:			return "heart";
			case AbstractObject.ObjectType.Sword:			return "sword";
			case AbstractObject.ObjectType.Trap:			return "trap_1";
			case AbstractObject.ObjectType.Bomb:			return "bomb";
			case AbstractObject.ObjectType.Rainbow:			return "rainbow";
			case AbstractObject.ObjectType.SafeZone:		return "shield";
			case AbstractObject.ObjectType.FreezBomb:		return "freeze";
			// This sprite name comes from the scene's active addon rather than a fixed frame.
			case AbstractObject.ObjectType.AddonCollectableObject: 	return SceneController.Instance.ActiveAddon.ObjectSprite();
			// Unlisted types yield an empty frame name, which is passed to KSprite.Load.
			default:										return string.Empty;
		}
	}

	//------------------------------------
	public void Bounding()
	{
		// Scales the icon up to 1.3 and back to 1, running the two steps in sequence.
		_icon.RunAction(new ActionSequence(
			new ActionScaleTo(1.3f, 0.1f, Axes.All),
			new ActionScaleTo(1f, 0.1f, Axes.All)
		));
	}

    //------------------------------------
	public override Color Color
	{
		get { return base.Color; }
		set
		{
			// The labels keep their own RGB and take only the alpha, so fading the icon fades its
			// text, while bonus sprites take the full colour.
			base.Color = value;

			_title.Color = new Color(_textColor.r, _textColor.g, _textColor.b, value.a);
			if (_unlockString != null) 
				_unlockString.Color = new Color(_textColor.r, _textColor.g, _textColor.b, value.a);

			foreach (var item in bonuses) //KSprite
			{
				item.Color = value;
			}
		}
	}	

}

//*********************************
public class SkinSelectPage : MenuPage
{
	private CarrouselMenu _skinCarousel;
	private KButton _backButton;

	private KSprite _leftArrow;
	private KSprite _rightArrow;

	private int _previousSkin;

	//------------------------------------
	void Awake ()
	{
		CreateHeader("Your character");

		_backButton = CreateBackButton();
		_backButton.OnPressed += (sender, e) => { _menuController.SwithToPage(MenuPageType.Main);  };

		_skinCarousel = ( new GameObject() ).AddComponent<CarrouselMenu>();
		_skinCarousel.transform.parent = transform;
		_skinCarousel.transform.position = Help.ScreenCenter;
		_skinCarousel.Orientation = CarrouselMenu.ScrollOrientation.Horizontal;
		// Skins sit 0.8 screen widths apart along the carousel.
		_skinCarousel.DistanceStep = Help.ScreenSize.x * 0.8f;
		_skinCarousel.Style = CarrouselMenu.ScrollStyle.Linear;
		_skinCarousel.TapSwitchSpeed = 1500;
		_skinCarousel.MomentumForce = 3;
        _skinCarousel.SnapPerSecond = 500;
        _skinCarousel.ColliderSize = new Vector2(Help.ScreenSize.x, Help.ScreenSize.y / 4f);

		_leftArrow = ( new GameObject("_leftArrow") ).AddComponent<KSprite>();
		_leftArrow.Load("Atlases/Dialogs Data/Dialogs", "arrow");

		_rightArrow = ( new GameObject("_rightArrow") ).AddComponent<KSprite>();
		_rightArrow.Load("Atlases/Dialogs Data/Dialogs", "arrow");
		_rightArrow.Rotation = new Vector3(0, 0, 180);

		_leftArrow.transform.parent = _skinCarousel.transform;
		// Arrows are parented to the carousel, and each is placed half its own width inside the
		// screen edge.
		_leftArrow.Position = new Vector3(-Help.ScreenSize.x / 2f + _leftArrow.Size.x / 2, 0, -1);

		_rightArrow.transform.parent = _skinCarousel.transform;
		_rightArrow.Position = new Vector3(Help.ScreenSize.x / 2f - _rightArrow.Size.x / 2, 0, -1);

		foreach (var item in Help.Skins)
		{
            SkinIcon skinIcon = (new GameObject(item.Name)).AddComponent<SkinIcon>();
			skinIcon.Load(item.Type);

			_skinCarousel.AddChilds(skinIcon);
		}

		_skinCarousel.SelectedChanged += SelectedChanged;
		_skinCarousel.SetSelection(GameData.Instance.CurrentSkin);
		// Remembered as the value SelectedChanged restores when a locked skin is selected.
		_previousSkin = GameData.Instance.CurrentSkin;

		GameData.Instance.IsUnlockedSkin = false;
    }

	//------------------------------------
	private void SelectedChanged(KGUI Selected)
	{
        SkinIcon skin = Selected as SkinIcon;
        // The cast relies on every carousel child being a SkinIcon, which Awake ensures.
        if (!skin.Locked) 
        { 
        	skin.Bounding();
        	GameData.Instance.CurrentSkin = (int)skin.Type;
        } else
        {
        	// A locked skin never becomes current. The value reverts to the skin recorded in
        	// Awake.
        	GameData.Instance.CurrentSkin = _previousSkin;
        }
    }
}

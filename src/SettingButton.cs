/*
 * A sprite button that toggles between Normal and an added Checked state on each press. It shows
 * "button_on" or "button_off" from the dialogs atlas, with an icon child drawn over it.
 */
using System;
using UnityEngine;
using Alpha;

public class SettingButton : KSpriteButton
{
	public class SettingsButtonStates: KButton.States
	{
		protected SettingsButtonStates(String value) : base(value) { }
		public readonly static SettingsButtonStates Checked = new SettingsButtonStates("Checked");
	}
	
	private tk2dSprite _icon;
	private tk2dSpriteCollectionData _spriteCollection;
	
	/// <summary>
	/// Has to run before State is assigned, since the State setter draws from the collection loaded
	/// here.
	/// </summary>
	public void Load(String icon) {
		base.Load();
		_spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Dialogs Data/Dialogs");
		_icon = (new GameObject("icon")).AddComponent<tk2dSprite>();
		_icon.SetSprite(_spriteCollection, icon);
		_icon.transform.parent = transform;
		_icon.gameObject.layer = gameObject.layer;
		_icon.SortingOrder = 1;
		_icon.transform.position = new Vector3(0, 0, -1);
	}
	
	protected override void OnPress() {
		// Any state other than Normal, Disabled included, switches to Normal.
		if (State == States.Normal) {
			State = SettingsButtonStates.Checked;
		} else {
			State = States.Normal;
		}
	}
	
	public override States State
	{
		get { return base.State; }
		set
		{
			// Checked shows button_off; every other state shows button_on.
			_state = value;
			if (_state == SettingsButtonStates.Checked) {
				_sprite.SetSprite(_spriteCollection, "button_off");
			} else {
				_sprite.SetSprite(_spriteCollection, "button_on");
			}
		}
	}
	
	protected override void OnUnpress()
	{
	}
	
	public override Color Color
	{
		get { if (!_isLoaded) Load(); return _sprite.color; }
		set { if (!_isLoaded) Load(); _sprite.color = value;
            if (Label != null) Label.Color = TextColor;
			// The icon takes the same tint as the button, while the label uses TextColor.
			if (_icon != null) _icon.color = value;
		}
	}
	
}

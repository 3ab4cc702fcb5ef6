using System;
using UnityEngine;

/// <summary>
/// Configures a dialog button with a fixed 380×100 size, black text and an optional icon chosen by
/// Type. Each non-Simple type gets an icon, a click sound and, when a cost is given, a number
/// label. A Coins button whose cost exceeds the player's coins is disabled and drawn at 30%
/// opacity.
/// </summary>
public class DialogButton : KSlicedButton
{
	public void Load(string text, DialogButton.Type type = DialogButton.Type.Simple, string button = "button_blue", int cost = -1)
	{
		this._type = type;
		this.CollectionPath = "Atlases/Dialogs Data/Dialogs";
		this.NormalSpritePath = button;
		this.FontPath = "Fonts/MACHIN-3";
		this.FontSize = 40;
		this.Text = text;
		this.TextOffsetY = -10f;
		this.TextColor = Color.black;
		this.Size = DialogButton.SIZE;
		this.NormalColor = Color.white;
		// The icon and counter are created after base.Load and copy its SortingOrder and Layer, so
		// they draw on the same layer as the button.
		base.Load();
		if (type != DialogButton.Type.Simple)
		{
			this._icon = new GameObject("Icon").AddComponent<KSprite>();
			this._icon.transform.parent = base.transform;
			this._icon.SortingOrder = this.SortingOrder;
			this._icon.gameObject.layer = base.Layer;
			string collection = string.Empty;
			string sprite = string.Empty;
			Vector3 position = new Vector3(0f, 0f, -1f);
			// A Coins icon stays centred until the counter repositions it. The Present icon sits
			// 130 right of centre (380/2 − 60), and the Video icon sits 130 left of centre.
			switch (type)
			{
			case DialogButton.Type.Coins:
				sprite = "coin";
				collection = "Atlases/Objects Data/Objects";
				break;
			case DialogButton.Type.Present:
				sprite = "present";
				collection = "Atlases/Dialogs Data/Dialogs";
				position = new Vector3(DialogButton.SIZE.x / 2f - 60f, -5f, -1f);
				break;
			case DialogButton.Type.Video:
				sprite = "video";
				collection = "Atlases/Dialogs Data/Dialogs";
				position = new Vector3(-DialogButton.SIZE.x / 2f + 60f, -5f, -1f);
				break;
			}
			this._icon.Load(collection, sprite);
			this._icon.Position = position;
			// The default cost of -1 means no number is shown.
			if (cost >= 0)
			{
				this._count = new GameObject("Counter").AddComponent<KText>();
				this._count.transform.parent = base.transform;
				this._count.SortingOrder = this.SortingOrder;
				this._count.Layer = base.Layer;
				this._count.FontPath = "Fonts/MACHIN-3";
				this._count.FontSize = 45;
				this._count.Color = Color.black;
				this._count.Load();
				this._count.Text = cost.ToString();
				if (type == DialogButton.Type.Coins)
				{
					// Centres the number-plus-icon pair. For example, a 40-wide number and 60-wide
					// icon put the number at −50 and the icon at −50 + 40 + 10 = 0.
					this._count.Position = new Vector3(-(this._count.Size.x + this._icon.Size.x) / 2f, 0f, -1f);
					this._icon.Position = this._count.Position + new Vector3(this._count.Size.x + 10f, 0f, 0f);
					if (cost > GameData.Instance.Coins)
					{
						this.State = KButton.States.Disabled;
						this.Color = new Color(1f, 1f, 1f, 0.3f);
					}
				}
			}
			// The click sound is added only for non-Simple buttons.
			base.OnPressed += delegate(object sender, EventArgs e)
			{
				SoundManager.Instance.PlaySfx("Audio/Sfx/UI/ui_click");
			};
		}
	}

	public static readonly Vector2 SIZE = new Vector2(380f, 100f);

	private DialogButton.Type _type;

	private KSprite _icon;

	private KText _count;

	private int _cost;

	public enum Type
	{
		Simple,
		Coins,
		Present,
		Video
	}
}

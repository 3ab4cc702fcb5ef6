/*
 * Builds a GotItPopup for a booster type. It maps the type to an icon name and a "Booster.<Name>"
 * text key, loads the title and description with Help.GetText, and adds an "x<count>" label when
 * count is above 1.
 */
using UnityEngine;

public class GotBoosterDialog : GotItPopup
{
	public static GotBoosterDialog CreateDialog(AbstractObject.ObjectType type, DialogHandler onClose, int count = 1, Color? backColour = null)
	{
		string icon = string.Empty;
		string key = "Booster.";
		// For example, Sword gives icon SWORD and keys "Booster.Sword.Title" and
		// "Booster.Sword.Description", and SafeZone maps to the Shield names. Types with no case
		// keep an empty icon name and only the key prefix.
		switch (type)
		{
		case AbstractObject.ObjectType.Heart:
			icon = "LIFE";
			key += "Heart";
			break;
		case AbstractObject.ObjectType.Sword:
			icon = "SWORD";
			key += "Sword";
			break;
		case AbstractObject.ObjectType.Trap:
			icon = "TRAP";
			key += "Trap";
			break;
		case AbstractObject.ObjectType.Bomb:
			icon = "BOMB";
			key += "Bomb";
			break;
		case AbstractObject.ObjectType.Rainbow:
			icon = "RAINBOW";
			key += "Rainbow";
			break;
		case AbstractObject.ObjectType.SafeZone:
			icon = "SHIELD";
			key += "Shield";
			break;
		case AbstractObject.ObjectType.FreezBomb:
			icon = "FREEZE";
			key += "Freeze";
			break;
		case AbstractObject.ObjectType.Coin:
			icon = "money";
			key += "Coin";
			break;
		}
		string title = Help.GetText(key + ".Title");
		string description = Help.GetText(key + ".Description");
		GotBoosterDialog gotBoosterDialog = new GameObject(title).AddComponent<GotBoosterDialog>();
		gotBoosterDialog.Load(title, icon, description, backColour);
		gotBoosterDialog.AddCounter(count);
		if (onClose != null)
		{
			gotBoosterDialog.OnCloseHandler += onClose;
		}
		return gotBoosterDialog;
	}

	/// <summary>
	/// A count of 1 or less adds no label.
	/// </summary>
	protected void AddCounter(int count)
	{
		if (count > 1)
		{
			this._counter = new GameObject().AddComponent<KText>();
			this._counter.FontPath = "Fonts/MACHIN-3";
			this._counter.FontSize = 80;
			this._counter.Color = Color.white;
			this._counter.Text = "x" + count.ToString();
			this._counter.Load();
			this._counter.transform.parent = base.transform;
			this._counter.gameObject.layer = Help.UI_LAYER;
			// Places the label at the icon's lower-right: x is half the art width plus 20 right of
			// its centre, and y is half the art height minus 10 below it.
			this._counter.Position = this._art.Position + new Vector3(this._art.Size.x / 2f + 20f, -this._art.Size.y / 2f + 10f, -0.1f);
		}
	}

	protected KText _counter;
}

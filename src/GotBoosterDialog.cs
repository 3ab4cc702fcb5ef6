using UnityEngine;

public class GotBoosterDialog : GotItPopup
{
	public static GotBoosterDialog CreateDialog(AbstractObject.ObjectType type, DialogHandler onClose, int count = 1, Color? backColour = null)
	{
		string text = string.Empty;
		string text2 = "Booster.";
		switch (type)
		{
		case AbstractObject.ObjectType.Heart:
			text = "LIFE";
			text2 += "Heart";
			break;
		case AbstractObject.ObjectType.Sword:
			text = "SWORD";
			text2 += "Sword";
			break;
		case AbstractObject.ObjectType.Trap:
			text = "TRAP";
			text2 += "Trap";
			break;
		case AbstractObject.ObjectType.Bomb:
			text = "BOMB";
			text2 += "Bomb";
			break;
		case AbstractObject.ObjectType.Rainbow:
			text = "RAINBOW";
			text2 += "Rainbow";
			break;
		case AbstractObject.ObjectType.SafeZone:
			text = "SHIELD";
			text2 += "Shield";
			break;
		case AbstractObject.ObjectType.FreezBomb:
			text = "FREEZE";
			text2 += "Freeze";
			break;
		case AbstractObject.ObjectType.Coin:
			text = "money";
			text2 += "Coin";
			break;
		}
		string text3 = Help.GetText(text2 + ".Title");
		string text4 = Help.GetText(text2 + ".Description");
		GotBoosterDialog gotBoosterDialog = new GameObject(text3).AddComponent<GotBoosterDialog>();
		gotBoosterDialog.Load(text3, text, text4, backColour);
		gotBoosterDialog.AddCounter(count);
		if (onClose != null)
		{
			gotBoosterDialog.OnCloseHandler += onClose;
		}
		return gotBoosterDialog;
	}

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
			this._counter.gameObject.layer = 8;
			this._counter.Position = this._art.Position + new Vector3(this._art.Size.x / 2f + 20f, -this._art.Size.y / 2f + 10f, -0.1f);
		}
	}

	protected KText _counter;
}

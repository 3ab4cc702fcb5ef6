using System;
using TouchScript.Gestures;
using UnityEngine;
using Alpha;

public class AddonDialog : BaseAnimationDialog
{
	public override Vector2 Size
	{
		get
		{
			return this._back.bounds.size;
		}
	}

	public static AddonDialog CreateDialog(string title, string text, string icon, int leftDays, DialogHandler onClose = null, Color? backColour = null)
	{
		AddonDialog addonDialog = new GameObject(title).AddComponent<AddonDialog>();
		addonDialog.Load(title, icon, text, leftDays, backColour);
		if (onClose != null)
		{
			addonDialog.OnCloseHandler += onClose;
		}
		return addonDialog;
	}

	protected virtual void Load(string title, string icon, string text, int leftDays, Color? backColour)
	{
		base.gameObject.layer = 8;
		this.CreateBackground(backColour);
		float num = this._back.bounds.min.x + this._back.bounds.size.x / 2f;
		this._radialRays = new GameObject("Rays").AddComponent<KSprite>();
		this._radialRays.transform.parent = base.transform;
		this._radialRays.gameObject.layer = 8;
		this._radialRays.Load("Atlases/Dialogs Data/Dialogs", "RadialRays");
		this._radialRays.Position = new Vector3(num, this._back.bounds.max.y - this._radialRays.Size.y / 2f, -1f);
		this._radialRays.RunAction(new ActionRepeatForever(new ActionRotateBy(new Vector3(0f, 0f, -10f), 1f)));
		this._art = new GameObject("Art").AddComponent<KSprite>();
		this._art.transform.parent = base.transform;
		this._art.gameObject.layer = 8;
		this._art.Load("Atlases/Dialogs Data/Dialogs", icon);
		this._art.Position = this._radialRays.Position + new Vector3(0f, 0f, -0.1f);
		this.Title = new GameObject("Title").AddComponent<KText>();
		this.Title.FontPath = "Fonts/MACHIN-3";
		this.Title.FontSize = 55;
		this.Title.Color = new Color(0.96f, 1f, 0.52f);
		this.Title.Text = title;
		this.Title.Load();
		this.Title.transform.parent = base.transform;
		this.Title.gameObject.layer = 8;
		this.Title.Position = this._art.Position + new Vector3(0f, -200f, -0.1f);
		this._text = new GameObject("Text").AddComponent<KText>();
		this._text.FontPath = "Fonts/MACHIN-3";
		this._text.FontSize = 33;
		this._text.Color = Color.white;
		this._text.SpacingY = 30;
		this._text.MaxWidth = this._back.bounds.size.x - 60f;
		this._text.Text = text;
		this._text.Load();
		this._text.gameObject.layer = 8;
		this._text.transform.parent = base.transform;
		this._text.Position = this.Title.Position + new Vector3(0f, -70f, -0.1f);
		this.CloseButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		this.CloseButton.transform.parent = base.transform;
		this.CloseButton.gameObject.layer = 8;
		this.CloseButton.SortingOrder = 1;
		this.CloseButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
		this.CloseButton.NormalSpritePath = "CloseButton";
		this.CloseButton.NormalColor = Palette.FreeYellow;
		this.CloseButton.Load();
		this.CloseButton.Position = new Vector3(this._back.bounds.max.x - this.CloseButton.Size.x, this._back.bounds.max.y - this.CloseButton.Size.y, -1f);
		this.CloseButton.OnPressed += delegate(object sender, EventArgs e)
		{
			this.OnCloseHandler(this.DefaultCloseAnswer);
		};
		this.ButtonOk = new GameObject("ButtonOk").AddComponent<DialogButton>();
		this.ButtonOk.transform.parent = base.transform;
		this.ButtonOk.gameObject.layer = 8;
		this.ButtonOk.SortingOrder = 1;
		this.ButtonOk.Load("OK", DialogButton.Type.Simple, "button_blue", -1);
		this.ButtonOk.Position = new Vector3(num, this._text.Position.y - 120f, -1f);
		this.ButtonOk.OnPressed += delegate(object sender, EventArgs args)
		{
			this.InvokeClosing(this.DefaultCloseAnswer);
		};
		this.CreateLeftDaysDie(leftDays);
	}

	private void CreateBackground(Color? backColour)
	{
		float num = 2.9f;
		Vector2 vector = new Vector2(Help.ScreenSize.x - 90f, Help.ScreenSize.y - num * 120f);
		Color color = (backColour == null) ? Color.white : backColour.Value;
		RectMesh rectMesh = base.gameObject.AddComponent<RectMesh>();
		rectMesh.Build(vector, color);
		this._back = rectMesh.Mesh;
	}

	private void CreateLeftDaysDie(int leftDays)
	{
		Vector2 vector = new Vector2(190f, 95f);
		RectMesh rectMesh = new GameObject("die").AddComponent<RectMesh>();
		rectMesh.transform.parent = base.transform;
		rectMesh.gameObject.layer = 8;
		rectMesh.Build(vector, new Color(0.482f, 0.945f, 1f));
		Mesh mesh = rectMesh.Mesh;
		rectMesh.transform.localPosition = new Vector3(-this.Size.x / 2f + vector.x / 2.8f, this.Size.y / 2f - vector.y / 3.2f, -1f);
		KText kText = new GameObject("days").AddComponent<KText>();
		kText.FontPath = "Fonts/MACHIN-3";
		kText.FontSize = 65;
		kText.Color = Color.black;
		kText.SpacingY = 30;
		kText.MaxWidth = mesh.bounds.size.x - 10f;
		kText.Text = leftDays.ToString();
		kText.Load();
		kText.gameObject.layer = 8;
		kText.transform.parent = rectMesh.transform;
		kText.Position = new Vector3(-vector.x / 2f + kText.Size.x / 1.2f, 0f, -10f);
		KText kText2 = new GameObject("text").AddComponent<KText>();
		kText2.FontPath = "Fonts/MACHIN-3";
		kText2.FontSize = 28;
		kText2.Color = Color.black;
		kText2.SpacingX = 1;
		kText2.SpacingY = 30;
		kText2.MaxWidth = mesh.bounds.size.x - 10f;
		kText2.Text = "days \n remain";
		kText2.Load();
		kText2.gameObject.layer = 8;
		kText2.transform.parent = rectMesh.transform;
		kText2.Position = new Vector3(vector.x / 2f - kText2.Size.x / 1.5f, 0f, -10f);
	}

	public const int TOP_BOTTON_MARGIN = 120;

	public const int LEFT_RIGHT_MARGIN = 45;

	public KText Title;

	public KSpriteButton CloseButton;

	protected Mesh _back;

	protected KSprite _art;

	protected KText _text;

	protected KSprite _radialRays;

	public DialogButton ButtonOk;
}

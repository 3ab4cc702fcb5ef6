/*
 * Builds a full-screen pop-up with an icon over rotating rays, a title, wrapped body text, a close
 * button, an OK button and a corner badge showing a remaining-days count. CreateDialog makes the
 * GameObject, runs Load to lay out every child relative to the background mesh bounds, and then
 * attaches the caller's close handler. Load must build the background first, because every later
 * position, and the Size property, read _back's bounds. Both buttons end in the dialog's close
 * handler with DefaultCloseAnswer.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;
using Alpha;

public class AddonDialog : BaseAnimationDialog
{
	/// <summary>
	/// Read from the background mesh bounds, so it only holds a meaningful value after
	/// CreateBackground has run inside Load.
	/// </summary>
	public override Vector2 Size
	{
		get
		{
			return this._back.bounds.size;
		}
	}

	/// <summary>
	/// AddComponent runs the component's Awake, so Dialog registers its own OnClosing first and the
	/// caller's onClose runs after it in the multicast delegate.
	/// </summary>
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
		base.gameObject.layer = Help.UI_LAYER;
		this.CreateBackground(backColour);
		// Horizontal middle of the background; the rays (and so the icon) and the OK button are
		// centred on it.
		float centerX = this._back.bounds.min.x + this._back.bounds.size.x / 2f;
		this._radialRays = new GameObject("Rays").AddComponent<KSprite>();
		this._radialRays.transform.parent = base.transform;
		this._radialRays.gameObject.layer = Help.UI_LAYER;
		this._radialRays.Load("Atlases/Dialogs Data/Dialogs", "RadialRays");
		// The rays' centre sits half their height below the background's top edge, so their top
		// edge lines up with it.
		this._radialRays.Position = new Vector3(centerX, this._back.bounds.max.y - this._radialRays.Size.y / 2f, -1f);
		// Turns the rays by -10 on the z axis in each 1-second step, repeated without end.
		this._radialRays.RunAction(new ActionRepeatForever(new ActionRotateBy(new Vector3(0f, 0f, -10f), 1f)));
		this._art = new GameObject("Art").AddComponent<KSprite>();
		this._art.transform.parent = base.transform;
		this._art.gameObject.layer = Help.UI_LAYER;
		this._art.Load("Atlases/Dialogs Data/Dialogs", icon);
		// The icon shares the rays' position and is 0.1 further forward in z, so it sits in the
		// middle of the rays.
		this._art.Position = this._radialRays.Position + new Vector3(0f, 0f, -0.1f);
		this.Title = new GameObject("Title").AddComponent<KText>();
		this.Title.FontPath = "Fonts/MACHIN-3";
		this.Title.FontSize = 55;
		this.Title.Color = new Color(0.96f, 1f, 0.52f);
		this.Title.Text = title;
		this.Title.Load();
		this.Title.transform.parent = base.transform;
		this.Title.gameObject.layer = Help.UI_LAYER;
		// Vertical stack below the icon: title 200 lower, body text 70 below the title, and OK
		// button TOP_BOTTON_MARGIN (120) below the text; each step lowers z by another 0.1 so
		// later elements sit in front.
		this.Title.Position = this._art.Position + new Vector3(0f, -200f, -0.1f);
		this._text = new GameObject("Text").AddComponent<KText>();
		this._text.FontPath = "Fonts/MACHIN-3";
		this._text.FontSize = 33;
		this._text.Color = Color.white;
		this._text.SpacingY = 30;
		// Wraps at the background width less 60, which leaves a 30 margin on each side when
		// centred.
		this._text.MaxWidth = this._back.bounds.size.x - 60f;
		this._text.Text = text;
		this._text.Load();
		this._text.gameObject.layer = Help.UI_LAYER;
		this._text.transform.parent = base.transform;
		this._text.Position = this.Title.Position + new Vector3(0f, -70f, -0.1f);
		this.CloseButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		this.CloseButton.transform.parent = base.transform;
		this.CloseButton.gameObject.layer = Help.UI_LAYER;
		this.CloseButton.SortingOrder = 1;
		this.CloseButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
		this.CloseButton.NormalSpritePath = "CloseButton";
		this.CloseButton.NormalColor = Palette.FreeYellow;
		this.CloseButton.Load();
		// x and y are the background's top-right corner minus the button's full size, so the
		// button sits inset from that corner.
		this.CloseButton.Position = new Vector3(this._back.bounds.max.x - this.CloseButton.Size.x, this._back.bounds.max.y - this.CloseButton.Size.y, -1f);
		// The close button calls OnCloseHandler directly, while OK goes through InvokeClosing,
		// which makes the same call; both pass DefaultCloseAnswer, which is Cancel unless changed.
		this.CloseButton.OnPressed += delegate(object sender, EventArgs e)
		{
			this.OnCloseHandler(this.DefaultCloseAnswer);
		};
		this.ButtonOk = new GameObject("ButtonOk").AddComponent<DialogButton>();
		this.ButtonOk.transform.parent = base.transform;
		this.ButtonOk.gameObject.layer = Help.UI_LAYER;
		this.ButtonOk.SortingOrder = 1;
		this.ButtonOk.Load("OK", DialogButton.Type.Simple, "button_blue", -1);
		this.ButtonOk.Position = new Vector3(centerX, this._text.Position.y - TOP_BOTTON_MARGIN, -1f);
		this.ButtonOk.OnPressed += delegate(object sender, EventArgs args)
		{
			this.InvokeClosing(this.DefaultCloseAnswer);
		};
		// Built last because the badge placement reads Size, which depends on the background.
		this.CreateLeftDaysDie(leftDays);
	}

	/// <summary>
	/// Example: with a 1080×1920 screen the background is 990×1572, that is 90 narrower and 2.9 ×
	/// 120 = 348 shorter. A null backColour gives white, and the mesh goes on the dialog's own
	/// GameObject.
	/// </summary>
	private void CreateBackground(Color? backColour)
	{
		float rows = 2.9f;
		Vector2 size = new Vector2(Help.ScreenSize.x - 90f, Help.ScreenSize.y - rows * TOP_BOTTON_MARGIN);
		Color color = (backColour == null) ? Color.white : backColour.Value;
		RectMesh rectMesh = base.gameObject.AddComponent<RectMesh>();
		rectMesh.Build(size, color);
		this._back = rectMesh.Mesh;
	}

	private void CreateLeftDaysDie(int leftDays)
	{
		Vector2 size = new Vector2(190f, 95f);
		RectMesh rectMesh = new GameObject("die").AddComponent<RectMesh>();
		rectMesh.transform.parent = base.transform;
		rectMesh.gameObject.layer = Help.UI_LAYER;
		rectMesh.Build(size, new Color(0.482f, 0.945f, 1f));
		Mesh mesh = rectMesh.Mesh;
		// Offsets are 190/2.8 ≈ 67.9 and 95/3.2 ≈ 29.7, measured from the background's
		// half-extents around the dialog origin, which puts the badge near the top-left of the
		// background.
		rectMesh.transform.localPosition = new Vector3(-this.Size.x / 2f + size.x / 2.8f, this.Size.y / 2f - size.y / 3.2f, -1f);
		KText daysText = new GameObject("days").AddComponent<KText>();
		daysText.FontPath = "Fonts/MACHIN-3";
		daysText.FontSize = 65;
		daysText.Color = Color.black;
		daysText.SpacingY = 30;
		daysText.MaxWidth = mesh.bounds.size.x - 10f;
		// leftDays is printed unchanged, so zero or negative counts appear as written.
		daysText.Text = leftDays.ToString();
		daysText.Load();
		daysText.gameObject.layer = Help.UI_LAYER;
		daysText.transform.parent = rectMesh.transform;
		// The number and its label are children of the badge and are placed in its local space at
		// y 0, the number in the left half and the label in the right half.
		daysText.Position = new Vector3(-size.x / 2f + daysText.Size.x / 1.2f, 0f, -10f);
		KText remainText = new GameObject("text").AddComponent<KText>();
		remainText.FontPath = "Fonts/MACHIN-3";
		remainText.FontSize = 28;
		remainText.Color = Color.black;
		remainText.SpacingX = 1;
		remainText.SpacingY = 30;
		remainText.MaxWidth = mesh.bounds.size.x - 10f;
		remainText.Text = "days \n remain";
		remainText.Load();
		remainText.gameObject.layer = Help.UI_LAYER;
		remainText.transform.parent = rectMesh.transform;
		remainText.Position = new Vector3(size.x / 2f - remainText.Size.x / 1.5f, 0f, -10f);
	}

	/// <summary>
	/// Used both to shorten the background and as the gap between the body text and the OK button.
	/// </summary>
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

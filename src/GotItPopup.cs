/*
 * Builds a full-screen, 80%-opaque pop-up that a tap anywhere on its background closes with
 * Cancel. CreateBackground makes a separate KMesh child sized to the tk2d camera's screen extents.
 * Load centres the rays and icon on that background and stacks the other elements around them: a
 * fixed "YOU GOT IT" heading 230 above, the title 200 below, and the body text 80 below the title.
 * Load must call CreateBackground first, because positions and Size read _back.
 */
using Alpha;
using System;
using TouchScript.Gestures;
using UnityEngine;

public class GotItPopup : BaseAnimationDialog
{
	public override Vector2 Size
	{
		get
		{
			return this._back.Size;
		}
	}

	/// <summary>
	/// Same handler order as AddonDialog: OnClosing, from Awake, runs before onClose.
	/// </summary>
	public static GotItPopup CreateDialog(string title, string text, string icon, DialogHandler onClose, Color? backColour = null)
	{
		GotItPopup gotItPopup = new GameObject(title).AddComponent<GotItPopup>();
		gotItPopup.Load(title, icon, text, backColour);
		if (onClose != null)
		{
			gotItPopup.OnCloseHandler += onClose;
		}
		return gotItPopup;
	}

	protected void Load(string title, string icon, string text, Color? backColour)
	{
		base.gameObject.layer = Help.UI_LAYER;
		this.CreateBackground(backColour);
		this._radialRays = new GameObject("Rays").AddComponent<KSprite>();
		this._radialRays.transform.parent = base.transform;
		this._radialRays.gameObject.layer = Help.UI_LAYER;
		this._radialRays.Load("Atlases/Dialogs Data/Dialogs", "RadialRays");
		// Centred on the background and 1 further forward in z.
		this._radialRays.Position = this._back.Position + new Vector3(0f, 0f, -1f);
		this._radialRays.RunAction(new ActionRepeatForever(new ActionRotateBy(new Vector3(0f, 0f, -10f), 1f)));
		this._art = new GameObject("Art").AddComponent<KSprite>();
		this._art.transform.parent = base.transform;
		this._art.gameObject.layer = Help.UI_LAYER;
		this._art.Load("Atlases/Dialogs Data/Dialogs", icon);
		this._art.Position = this._radialRays.Position + new Vector3(0f, 0f, -0.1f);
		this._gotItText = new GameObject().AddComponent<KText>();
		this._gotItText.FontPath = "Fonts/MACHIN-3";
		this._gotItText.FontSize = 55;
		this._gotItText.Color = Color.white;
		this._gotItText.Text = "YOU GOT IT";
		this._gotItText.Load();
		this._gotItText.transform.parent = base.transform;
		this._gotItText.gameObject.layer = Help.UI_LAYER;
		// The heading sits 10 right of and 230 above the icon.
		this._gotItText.Position = this._art.Position + new Vector3(10f, 230f, -0.1f);
		this.Title = new GameObject("Title").AddComponent<KText>();
		this.Title.FontPath = "Fonts/MACHIN-3";
		this.Title.FontSize = 65;
		this.Title.Color = new Color(0.96f, 1f, 0.52f);
		this.Title.Text = title;
		this.Title.Load();
		this.Title.transform.parent = base.transform;
		this.Title.gameObject.layer = Help.UI_LAYER;
		this.Title.Position = this._art.Position + new Vector3(0f, -200f, -0.1f);
		this._text = new GameObject("Text").AddComponent<KText>();
		this._text.FontPath = "Fonts/MACHIN-3";
		this._text.FontSize = 45;
		this._text.Color = Color.white;
		this._text.Text = text;
		// Wraps at the screen width less 20, which leaves 10 on each side.
		this._text.MaxWidth = SceneController.Instance.tk2dCamera.ScreenExtents.size.x - 20f;
		this._text.SpacingY = 40;
		this._text.Load();
		this._text.gameObject.layer = Help.UI_LAYER;
		this._text.transform.parent = base.transform;
		this._text.Position = this.Title.Position + new Vector3(0f, -80f, -0.1f);
	}

	protected void CreateBackground(Color? backColour)
	{
		Color color = (backColour == null) ? Color.white : backColour.Value;
		// Alpha is forced to 0.8 whatever alpha backColour carries.
		color.a = 0.8f;
		this._back = new GameObject("back").AddComponent<KMesh>();
		this._back.Load(SceneController.Instance.tk2dCamera.ScreenExtents.size, color);
		this._back.transform.parent = base.transform;
		this._back.Layer = Help.UI_LAYER;
		this._back.Position = new Vector3(0f, 0f, -10f);
		// The collider gives the TapGesture a hit area on the background. The tap closes with
		// Cancel rather than DefaultCloseAnswer.
		this._back.gameObject.AddComponent<BoxCollider2D>();
		TapGesture tapGesture = this._back.gameObject.AddComponent<TapGesture>();
		tapGesture.Tapped += delegate(object sender, EventArgs e)
		{
			this.OnCloseHandler(DialogResult.Cancel);
		};
	}

	public KText Title;

	protected KText _gotItText;

	protected KMesh _back;

	protected KSprite _art;

	protected KText _text;

	protected KSprite _radialRays;
}

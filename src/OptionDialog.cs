/*
 * Builds a settings dialog with sound and music toggles and one action button whose role depends
 * on the title. For "Options" the button restores in-app purchases; otherwise it resumes by
 * closing the dialog. CreateDialog adds the component to a new object and calls Load, which builds
 * the background first because every other widget is positioned from its bounds. During a restore,
 * touch is disabled and a waiting indicator replaces the button label until the store callback
 * runs, and the back button is blocked while the indicator exists.
 */
using System;
using UnityEngine;
using Alpha;

using ralnoBex;
using ralnoBex.InAppPurchases;

public class OptionDialog: BaseAnimationDialog {

	/// <summary>
	/// Derived from PurchaseDialog: 120 + 100 = 220 for the vertical gap, and 45 + 10 = 55, which
	/// is used here as the title font size.
	/// </summary>
	public const int TOP_BOTTON_MARGIN = PurchaseDialog.TOP_BOTTON_MARGIN + 100;
	public const int LEFT_RIGHT_MARGIN = PurchaseDialog.LEFT_RIGHT_MARGIN + 10;

	protected Mesh _back;
	
	public KText Title;
	public KSpriteButton CloseButton;
	
	private SettingButton _soundButton;
	private SettingButton _musicButton;
	
	public DialogButton ResumeButton;
	
	public UIWaitingIndicator _indicator;

	public override Vector2 Size {
		get { return _back.bounds.size; }
	}

	public static OptionDialog CreateDialog(string title, DialogHandler onClose = null) {
		OptionDialog dialog = (new GameObject(title)).AddComponent<OptionDialog>();
		dialog.Load(title);
		if (onClose != null) {
			dialog.OnCloseHandler += onClose;
		}
		return dialog;
	}

	private void Load(string title) {
	
		gameObject.layer = Help.UI_LAYER;
		
		CreateBackground();
		// left_x is the horizontal centre of the background: min.x plus half the width.
		float left_x = _back.bounds.min.x + _back.bounds.size.x / 2;
		
		Title = (new GameObject("Title")).AddComponent<KText>();
		Title.FontPath = "Fonts/MACHIN-3";
		Title.FontSize = LEFT_RIGHT_MARGIN;
		Title.Color = Palette.SoftGray;
		Title.Text = title;
		Title.Load();
		Title.transform.parent = transform;
		Title.gameObject.layer = Help.UI_LAYER;
		// The title sits two of its own heights below the background top.
		Title.Position = new Vector3(left_x, _back.bounds.max.y - Title.Size.y * 2, -1);
		
		CloseButton = (new GameObject("CloseButton")).AddComponent<KSpriteButton>();
		CloseButton.transform.parent = transform;
		CloseButton.gameObject.layer = Help.UI_LAYER;
		CloseButton.SortingOrder = 1;
		CloseButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
		CloseButton.NormalSpritePath = "CloseButton";
		CloseButton.NormalColor = Palette.SoftGray;
		CloseButton.Load();
		// The close button is inset from the top-right corner by its own size.
		CloseButton.Position = new Vector3(_back.bounds.max.x - CloseButton.Size.x, _back.bounds.max.y - CloseButton.Size.y, -1);
		CloseButton.OnPressed += (object sender, System.EventArgs e) => { OnCloseHandler(DefaultCloseAnswer); };
		
		_soundButton = (new GameObject("SoundButton")).AddComponent<SettingButton>();
		_soundButton.transform.parent = transform;
		_soundButton.gameObject.layer = Help.UI_LAYER;
		_soundButton.SortingOrder = 1;
		_soundButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
		_soundButton.NormalSpritePath = "button_on";
		_soundButton.Load("sound");
		// Sound and music buttons sit one button width left and right of centre, 150 below the
		// title.
		_soundButton.Position = new Vector3(left_x - _soundButton.Size.x, Title.Position.y - 150, -0.1f);
		// SettingButton flips its own look on press; this handler flips the mute flag and stores
		// the opposite value as the enabled preference.
		_soundButton.OnPressed += (object sender, System.EventArgs e) => { SoundManager.Instance.MuteSfx = !SoundManager.Instance.MuteSfx; GameData.Instance.SfxEnabled = !SoundManager.Instance.MuteSfx; };
		// A muted channel starts Checked, which shows the off sprite.
		if (SoundManager.Instance.MuteSfx) {
			_soundButton.State = SettingButton.SettingsButtonStates.Checked;
		}

		_musicButton = (new GameObject("MusicButton")).AddComponent<SettingButton>();
		_musicButton.transform.parent = transform;
		_musicButton.gameObject.layer = Help.UI_LAYER;
		_musicButton.SortingOrder = 1;
		_musicButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
		_musicButton.NormalSpritePath = "button_on";
		_musicButton.Load("music");
		_musicButton.Position = new Vector3(left_x + _musicButton.Size.x, _soundButton.Position.y, -0.1f);
		_musicButton.OnPressed += (object sender, System.EventArgs e) => { SoundManager.Instance.MuteMusic = !SoundManager.Instance.MuteMusic; GameData.Instance.MusicEnabled = !SoundManager.Instance.MuteMusic; };
		if (SoundManager.Instance.MuteMusic) {
			_musicButton.State = SettingButton.SettingsButtonStates.Checked;
		}
		
		// The title must equal "Options" exactly, including case, to get the restore button.
		bool isRestore = (title == "Options");

		ResumeButton = (new GameObject("ResumeButton")).AddComponent<DialogButton>();
		ResumeButton.transform.parent = transform;
		ResumeButton.gameObject.layer = Help.UI_LAYER;
		ResumeButton.SortingOrder = 1;
		ResumeButton.Load((isRestore ? "RESTORE PURCHASE" : "RESUME"), DialogButton.Type.Simple, "button_blue");
		ResumeButton.Position = new Vector3(left_x, _soundButton.Position.y - TOP_BOTTON_MARGIN, -1);

		if (isRestore) {
			ResumeButton.OnPressed += OnRestoreIapPressed;
		} else {
			ResumeButton.OnPressed += (object sender, System.EventArgs args) => {
				InvokeClosing(DefaultCloseAnswer);
			};
		}
	}

	private void CreateBackground() {
	
		Vector2 size = new Vector2(Help.ScreenSize.x - 110, Help.ScreenSize.y - 572);
		RectMesh rm = gameObject.AddComponent<RectMesh>();
		rm.Build(size, Color.white);
		_back = rm.Mesh;
	}

	private void OnRestoreIapPressed(object sender, System.EventArgs e) {

		// Touch input is switched off for the whole scene until the restore callback below turns
		// it back on.
		Alpha.SceneController.Instance.TouchEnabled = false;

		// create waiting indicator
		_indicator = (new GameObject("Waiting")).AddComponent<UIWaitingIndicator>();
		_indicator.LayerId = Help.UI_LAYER;
		_indicator.SortingOrder = 1;
		_indicator.transform.parent = ResumeButton.transform;
		_indicator.transform.localPosition = new Vector3(0, -8, -0.1f);
		_indicator.transform.localScale = new Vector3(1, 1, 1);
		_indicator.Color = new Color(0, 0, 0, 1);

		// hide button label
		ResumeButton.Label.gameObject.SetActive(false);

		uxIapManager.Instance.RestorePurchases((object sndr, IapEventArgs args) => {

            Alpha.SceneController.Instance.TouchEnabled = true;

			// remove waiting indicator and show button label
			GameObject.Destroy(_indicator.gameObject);
			// Clearing the field lets OnBackButtonPressed return the base action again.
			_indicator = null;
			ResumeButton.Label.gameObject.SetActive(true);

			// On success the button is disabled and shows "OK". If either the regular or the sale
			// piggy product is among the restored ones, the piggy is marked owned and ads are
			// turned off.
			if (args.IsSucceeded) {
				ResumeButton.Text = "OK";
				ResumeButton.State = KButton.States.Disabled;
				if (args.FindProduct(uxAssembly.Instance.IapPiggy) != null ||
					args.FindProduct(uxAssembly.Instance.IapPiggySale) != null) {
					GameData.Instance.HasPiggy = true;
                    Help.DisableAds();
				}
			} else {
				// On failure the button keeps its handler and is not disabled.
				ResumeButton.Text = "FAILED";
			}
		});
	}

	public override System.Action OnBackButtonPressed {
		// Returning null while the indicator exists takes away the back action during a restore.
		get { return (_indicator != null) ? null : base.OnBackButtonPressed; }
	}
	
}

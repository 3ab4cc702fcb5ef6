/*
 * A tutorial level that shows a full-screen translucent panel with a hint text and pauses gameplay
 * while the hint is visible. A tap on the panel fades it out, shifts it 30 units along z and
 * unpauses. The controls hint appears on load. The player's first counted step, reported through
 * PlayerMadeStep, brings back the panel with the goal hint and pauses again.
 */
using UnityEngine;

public class StartLevel : Level
{
    private KText _hintText;
    private bool _isHintVisible;
    private KMesh _background;
    private Vector3 _hintPosition;
    private int _playersStepsCount;
	
	public StartLevel() : base() {}
	
	/// <summary>
	/// Loads data and shows the first hint
	/// </summary>
    public override void Load(DataTreeNode _data)
    {
        base.Load(_data);
        _hintPosition = Help.ScreenCenter + new Vector3(0f, 0f, 5f);
        // The panel's BoxCollider2D lets its TapGesture receive taps; the panel is placed 40 units
        // along z from the hint position.
        _background = new GameObject().AddComponent<KMesh>();
        _background.transform.parent = transform;
        Color _bgColor = Palette.Background;
        _bgColor.a = 0.3f;
        _background.Load(Help.ScreenSize, _bgColor);
        _background.Position = _hintPosition + new Vector3(0f, 0f, -40);
        _background.gameObject.AddComponent<BoxCollider2D>();
        TouchScript.Gestures.TapGesture _gesture = _background.gameObject.AddComponent<TouchScript.Gestures.TapGesture>();
        _gesture.Tapped += tappedHandler;
        ShowMoveHint();
    }

    /// <summary>
    /// Shows movement instruction
    /// </summary>
    private void ShowMoveHint()
    {
        _hintText = new GameObject("_moveHint").AddComponent<KText>();
        _hintText.FontPath = "Fonts/MACHIN-3";
        _hintText.FontSize = 45;
        _hintText.Color = Color.white;
        _hintText.Text = "Make your moves by swiping or taping on the bottom part of the screen.";
        _hintText.SpacingY = 45;
        _hintText.MaxWidth = Help.ScreenSize.x - 30;
        _hintText.Load();
        // The text is a child of the panel, so it moves along with the panel when tappedHandler
        // shifts it.
        _hintText.transform.parent = _background.transform;
        _hintText.Position = new Vector3(0, Help.ScreenSize.y / 4, -0.1f);
        _isHintVisible = true;
        GamePlay.Instance.OnPause = true;	
    }

    /// <summary>
    /// Shows the aim of the level
    /// </summary>
    private void ShowAimHint()
    {
        _hintText.Text = "Repaint all tiles to go to the next level";
        _hintText.RunAction(new Alpha.ActionOpacityTo(1f, 0.1f));
        _background.RunAction(new Alpha.ActionOpacityTo(0.3f, 0.3f));
        // Puts the panel back to the position and opacity it had before tappedHandler faded and
        // shifted it.
        _background.Position = _hintPosition + new Vector3(0f, 0f, -40);
        _isHintVisible = true;
        GamePlay.Instance.OnPause = true;
    }

    /// <summary>
    /// Counts player's movements
    /// </summary>
    public void PlayerMadeStep() 
    {
        _playersStepsCount++;
        // The aim hint appears only on exactly the first step; later steps just increase the
        // count.
        if (_playersStepsCount == 1)
            ShowAimHint();
    }

    /// <summary>
    /// Hide hint when player tap on it
    /// </summary>
    private void tappedHandler(object sender, System.EventArgs e)
    {
        // Taps while no hint is visible are ignored, so gameplay stays unpaused.
        if (_isHintVisible)
        {
            _hintText.RunAction(new Alpha.ActionOpacityTo(0f, 0.3f));
            _background.RunAction(new Alpha.ActionOpacityTo(0f, 0.3f));
            _background.RunAction(new Alpha.ActionPositionBy(new Vector3(0,0,30), 0.3f));
            _isHintVisible = false;
            GamePlay.Instance.OnPause = false;
        }
    }
}

/*
 * Button drawn with a tk2d sprite. Load creates the sprite from CollectionPath and
 * NormalSpritePath, runs KButton.Load for the label and gestures, then applies NormalColor. The
 * State override tints the sprite with the pressed, disabled or normal color. It also swaps to an
 * "Inactive" variant of the sprite when the collection has one. Color access loads the button on
 * demand.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

[AddComponentMenu("K HUD/KSpriteButton")]
public class KSpriteButton : KButton
{    
    private const float COLOR_SHIFT = 0.1f;
    private Color _normalColor;
    private Color? _pressedColor;
	/// <summary>
	/// Tint used while Disabled; defaults to white.
	/// </summary>
	public Color DisabledColor;
    protected tk2dSpriteCollectionData _data;
    protected tk2dBaseSprite _sprite;
    public string NormalSpritePath = string.Empty;
    public string CollectionPath = string.Empty;

    public KSpriteButton()
    {
        _normalColor = Color.white;
		DisabledColor = Color.white;
    }
    
    public override int SortingOrder
    {
        get
        {
            return base.SortingOrder;
        }
        set
        {
            base.SortingOrder = value;
			if(_sprite != null)
			{
            	_sprite.SortingOrder = value;
			}
			if(Label != null)
			{
				Label.SortingOrder = value;
			}			
        }
    }

    public override int Layer
    {
        get
        {
            return base.Layer;
        }
        set
        {
            base.Layer = value;
			if(_sprite != null)
			{
            	_sprite.gameObject.layer = value;
			}
			if(Label != null)
			{
				Label.gameObject.layer = value;
			}			
        }
    }

    public Color NormalColor
    {
        get
        {
            return _normalColor;
        }
        set
        {
            _normalColor = value;
            // Clears the cached pressed color so it is derived again from the new normal color.
            _pressedColor = null;
        }
    }
    
    public Color PressedColor
    {
        get
        {
            if(_pressedColor == null)
            {
                // Each channel moves up by COLOR_SHIFT, or down when going up would pass 1, and
                // alpha is kept. White gives (0.9, 0.9, 0.9), and (0.5, 0.95, 0.2) gives (0.6,
                // 0.85, 0.3).
                _pressedColor = new Color(_normalColor.r + COLOR_SHIFT > 1 ? _normalColor.r - COLOR_SHIFT : _normalColor.r + COLOR_SHIFT, _normalColor.g + COLOR_SHIFT > 1 ? _normalColor.g - COLOR_SHIFT : _normalColor.g + COLOR_SHIFT, _normalColor.b + COLOR_SHIFT > 1 ? _normalColor.b - COLOR_SHIFT : _normalColor.b + COLOR_SHIFT, _normalColor.a);
            }
            return (Color)_pressedColor;
        }
        set
        {
            _pressedColor = value;
        }
    }
    
    public override States State
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
			// Color is assigned first; its setter loads an unloaded button, which creates _sprite
			// for the SetSprite on the next line.
			Color = _state == States.Pressed ? PressedColor : _state == States.Disabled ? DisabledColor : NormalColor;
            _sprite.SetSprite(_data, _state == States.Disabled ? DisabledSpritePath : NormalSpritePath);
        }
    }
	
	public string DisabledSpritePath
	{
		get 
		{
			// Looks for the normal sprite name with "Inactive" appended; an id of 0 is taken as
			// not found, and the normal sprite is used instead.
			var sprite = NormalSpritePath + "Inactive";
			if (_data.GetSpriteIdByName(sprite) == 0)
			{
				return NormalSpritePath;
			}
			return sprite;
		}
	}
    
    public override Vector2 Size 
    {
        get
        {
            // Taken from the sprite's bounds; it needs a loaded sprite and can't be set.
            return _sprite.GetBounds().size;
        }
        set
        {
			throw new NotImplementedException("You can not set a KSpriteButton size");
        }
    }
    
    public void SetInternalScale(float scale)
    {
        // Scales the sprite uniformly on all three axes.
        _sprite.scale = new Vector3(scale, scale, scale);
    }
    
    
    public override void Load()
    {
        // With no sprite path nothing is created and _isLoaded stays false, so KGUI.Start and each
        // Color access will call Load again.
        if (NormalSpritePath == string.Empty)
        {
            return;
        }
        // The sprite is created before base.Load so it exists when Color is applied.
        LoadSprite();
        base.Load();
        // Runs after base.Load has set _isLoaded, so the Color setter doesn't re-enter Load; it
        // also sets the label's alpha from NormalColor.
        Color = NormalColor;
    }
    
    protected virtual void LoadSprite()
    {
        // A collection that isn't found leaves _data null, since the result is cast with as.
        _data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(_data, NormalSpritePath);
        _sprite.SortingOrder = SortingOrder;
    }
    
    public override Color Color
    {
        get
        {
            if (!_isLoaded)
            {
                Load();
            }
            return _sprite.color;
        }
        set
        {
            if (!_isLoaded)
            {
                Load();
            }
            _sprite.color = value;
            if (Label != null)
            {
                // The label keeps its RGB and takes only the alpha.
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
            }
        }
    }
}

/*
 * Button drawn as a flat colored RectMesh. LoadMesh builds the mesh with Size and NormalColor
 * before KButton.Load adds the label and gestures. The State override tints the mesh with
 * PressedColor or NormalColor, and Size resizes the mesh, the label's wrap width and the collider
 * together. Reading or writing Color loads an unloaded button, so Color can be used before Start.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KSimpleButton")]
public class KSimpleButton : KButton
{    
    public static readonly Vector2 DEFAULT_SIZE = new Vector2(235f, 75f);
    private const float COLOR_SHIFT = 0.1f;

    private Color _normalColor;
    private Color? _pressedColor;
    protected RectMesh _mesh;
    
    public KSimpleButton()
    {
        _normalColor = Palette.Red;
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
            // Clears any cached or assigned pressed color so the next read derives it from the new
            // normal color.
            _pressedColor = null;
        }
    }
    
    public Color PressedColor
    {
        get
        {
            if(_pressedColor == null)
            {
                // Lightens each channel by COLOR_SHIFT and keeps alpha; for example, (0.5, 0.2,
                // 0.2, 1) gives (0.6, 0.3, 0.3, 1).
                _pressedColor = new Color(_normalColor.r + COLOR_SHIFT, _normalColor.g + COLOR_SHIFT, _normalColor.b + COLOR_SHIFT, _normalColor.a);
            }
            return (Color)_pressedColor;
        }
        set
        {
            _pressedColor = value;
        }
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
			// Before Load there is no renderer; Load reassigns SortingOrder at its end so the
			// stored value reaches it.
			if(_isLoaded)
			{
				GetComponent<Renderer>().sortingOrder = value;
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
            // _mesh exists only after loading; the label's object gets the layer as well.
            if(_isLoaded)
            {
               _mesh.gameObject.layer = value;
               if (Label != null)
               {
                   Label.gameObject.layer = value;
               }
            }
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
            // Only Pressed has its own tint; Normal and Disabled both show NormalColor, and the
            // KButton setter that fades Disabled is not called here.
            if (_state == States.Pressed)
            {
                if(_mesh != null)
                {
                    _mesh.Color = PressedColor;
                }
            }
            else
            {
                if (_mesh != null)
                {
                    _mesh.Color = NormalColor;
                }
            }
        }
    }
    
    public override Vector2 Size 
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
            if (Label != null)
            {
                // Label wraps at 90% of the button width, truncated; a 235-wide button gives 211.
                Label.MaxWidth = (int)(_size.x * 0.9f);
            }
            if (_mesh != null)
            {
                _mesh.Size = _size;
            }
            if (GetComponent<Collider2D>() != null) 
            {
                (GetComponent<Collider2D>() as BoxCollider2D).size = new Vector2(_size.x, _size.y);
            }            
        }
    }
    
    public override void Load()
    {
        // The mesh is built before the base load so it exists when the gestures and collider are
        // attached and when SortingOrder is applied.
        LoadMesh();
        base.Load();
        if (FontPath != string.Empty)
        {
            Label.MaxWidth = (int)(_size.x * 0.9f);
        }
		// Self-assignment re-runs the setter now that _isLoaded is true, pushing the stored order
		// to the renderer.
		SortingOrder = SortingOrder;
    }
    
    protected virtual void LoadMesh()
    {
        _mesh = base.gameObject.AddComponent<RectMesh>();
        _mesh.Build(Size, NormalColor);
    }
    
    public override Color Color
    {
        get
        {
            // Reading or writing Color loads the button on demand, so the mesh exists afterwards.
            if (!_isLoaded)
            {
                Load();
            }
            return _mesh.Color;
        }
        set
        {
            if (!_isLoaded)
            {
                Load();
            }
            if (_mesh != null)
            {
                _mesh.Color = value;
            }
            if (Label != null)
            {
                // The label keeps its own RGB and follows only the alpha.
                Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
            }
        }
    }
}

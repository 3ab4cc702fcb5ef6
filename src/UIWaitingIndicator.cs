/*
 * Draws a row of dots that hop one after another in a loop. Create attaches the component, Awake
 * prepares a centered copy of the dot sprite, and Start builds DotsCount child sprites, each
 * running its own repeating hop action. Color, SortingOrder and LayerId are kept in fields and,
 * once the dots exist, pushed to every dot. OnDestroy stops the actions and destroys the sprite
 * copy.
 */
using UnityEngine;
using Alpha;

/// <summary>
/// Represents waiting indicatior with dots.
/// </summary>
public class UIWaitingIndicator : UnityObject
{
    private Sprite _dotSprite;
    private ActionSpriteRendererTarget[] _dots;
    private Color _color = Color.white;
    private int _sortingOrder;

    /// <summary>
    /// Gets/sets the number of dots.
    /// </summary>
    public int DotsCount = 3;

    /// <summary>
    /// Creates waiting indicator object.
    /// </summary>
    /// <param name="owner">Owner for indicator.</param>
    /// <returns>Created object.</returns>
    public static UIWaitingIndicator Create(GameObject owner)
    {
        // With no owner, a new GameObject is created to hold the component.
        if (owner == null)
        {
            owner = new GameObject("WaitingIndicator");
        }

        return owner.AddComponent<UIWaitingIndicator>();
    }

    /// <summary>
    /// Initializes the object.
    /// </summary>
    protected void Awake()
    {
        // load dot sprite

        _dotSprite = Resources.Load<Sprite>("dot");
        if (_dotSprite == null)
        {
            Debug.LogError("Can't load dot sprite");
            return;
        }

        // Makes a copy with a centered pivot and 1 pixel per unit, so a dot's size in units equals
        // its pixel size; OnDestroy destroys this copy.
        _dotSprite = Sprite.Create(_dotSprite.texture, _dotSprite.textureRect, new Vector2(0.5f, 0.5f), 1f, 0, SpriteMeshType.FullRect);
    }

    /// <summary>
    /// Initializes the object.
    /// </summary>
    protected void Start()
    {
        const float DotDistance = 22;
        const float DotBounceHeight = 15;
        const float JumpInterval = 1f;

        // DotsCount is read only here, so it must be set before Start runs; zero or negative
        // values become 3.
        if (DotsCount <= 0)
        {
            DotsCount = 3;
        }
      
        _dots = new ActionSpriteRendererTarget[DotsCount];

        float delay = 0.1f;
        // Centers the row on the parent. For example, 3 dots start at x = -22 and sit at -22, 0
        // and 22.
        Vector3 pos = new Vector3(- DotDistance * (DotsCount - 1) / 2f, 0, 0);
        for (int i = 0; i < _dots.Length; i++)
        {
            SpriteRenderer dot = new GameObject("dot").AddComponent<SpriteRenderer>();
            dot.sprite = _dotSprite;
            dot.color = _color;
            dot.sortingOrder = _sortingOrder;
            // Each dot takes this object's layer, so a LayerId set before Start still applies.
            dot.gameObject.layer = gameObject.layer;
            dot.transform.parent = transform;
            dot.transform.localScale = new Vector3(1f, 1f, 1f);
            dot.transform.localPosition = pos;
            _dots[i] = new ActionSpriteRendererTarget(dot, true);
            pos.x += DotDistance;

            // Each cycle lasts delay + 0.3 + 0.5 + (1 - delay) = 1.8 seconds for every dot, so the
            // 0.1-second offsets between dots stay fixed as the loop repeats.
            _dots[i].RunAction(
                new ActionRepeatForever(
                    new ActionSequence(
                        new ActionDelay(delay),
                        new ActionEaseBackOut(
                            new ActionPositionBy(0, DotBounceHeight, 0, 0.3f), 
                            1.70158f),
                        new ActionEaseBounceOut(new ActionPositionBy(0, -DotBounceHeight, 0, 0.5f)),
                        new ActionDelay(JumpInterval - delay))));

            // Each next dot starts its hop 0.1 seconds later than the one before.
            delay += 0.1f;
        }
    }

    /// <summary>
    /// Sets/gets waiting indicator color.
    /// </summary>
    public Color Color
    {
        get
        {
            return _color;
        }

        set
        {
            _color = value;
            // Before Start the color is only stored; Start applies it to each new dot.
            if (_dots != null)
            {
                for (int i = 0; i < _dots.Length; i++)
                {
                    _dots[i].Target.color = _color;
                }
            }
        }
    }

    /// <summary>
    /// Sets/gets waiting indicator sprite sorting order.
    /// </summary>
    public int SortingOrder
    {
        get
        {
            return _sortingOrder;
        }

        set
        {
            _sortingOrder = value;
            // Before Start the order is only stored; Start applies it to each new dot.
            if (_dots != null)
            {
                for (int i = 0; i < _dots.Length; i++)
                {
                    _dots[i].Target.sortingOrder = _sortingOrder;
                }
            }
        }
    }

    /// <summary>
    /// Sets/gets waiting indicator layer.
    /// </summary>
    public int LayerId
    {
        get
        {
            return gameObject.layer;
        }

        set
        {
            gameObject.layer = value;
            if (_dots != null)
            {
                for (int i = 0; i < _dots.Length; i++)
                {
                    _dots[i].Target.gameObject.layer = value;
                }
            }
        }
    }

    /// <summary>
    /// Called when the object deleted.
    /// </summary>
    protected void OnDestroy()
    {
        if (_dots != null)
        {
            for (int i = 0; i < _dots.Length; i++)
            {
                // The repeating actions are stopped explicitly, since they never end by
                // themselves.
                _dots[i].StopAllActions();
            }
        }
        // Destroys the sprite copy made in Awake, not the loaded resource.
        Destroy(_dotSprite);
    }
}

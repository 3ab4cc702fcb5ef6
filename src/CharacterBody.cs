/*
 * Draws a character as four facing sprites held in children named _spriteUp, _spriteDown,
 * _spriteLeft and _spriteRight. Turn makes the sprite for one of the four straight directions
 * opaque and hides the others. The facing is stored in alpha alone: SetVisible writes white at
 * alpha 1 or 0, and the Color setter recolours only sprites whose alpha is not zero, so a tint
 * never reveals a hidden facing. MakeStep turns the body and plays a jump back to its local
 * origin, while the owning MovingObject moves the parent across the grid.
 */
using UnityEngine;

/// <summary>
/// Represents character body
/// </summary>
public class CharacterBody : ActionWrapper
{
    protected tk2dSprite _spriteUp;
    protected tk2dSprite _spriteDown;
    protected tk2dSprite _spriteLeft;
    protected tk2dSprite _spriteRight;

    /// <summary>
    /// Get sprite up  
    /// </summary>
    protected tk2dSprite SpriteUp
    {
        get
        {
            // A missing child leaves the field null, so the lookup runs again on the next access;
            // SetVisible and the Color setter both handle null.
            if (_spriteUp == null && transform != null)
            {
                Transform spriteTransform = transform.FindChild("_spriteUp");
                if (spriteTransform != null)
                    _spriteUp = spriteTransform.GetComponent<tk2dSprite>();
            }
            return _spriteUp;
        }
    }

    /// <summary>
    /// Get sprite down  
    /// </summary>
    protected tk2dSprite SpriteDown
    {
        get
        {
            if (_spriteDown == null && transform != null)
            {
                Transform spriteTransform = transform.FindChild("_spriteDown");
                if (spriteTransform != null)
                    _spriteDown = spriteTransform.GetComponent<tk2dSprite>();
            }
            return _spriteDown;
        }
    }

    /// <summary>
    /// Get sprite left  
    /// </summary>
    protected tk2dSprite SpriteLeft
    {
        get
        {
            if (_spriteLeft == null && transform != null)
            {
                Transform spriteTransform = transform.FindChild("_spriteLeft");
                if (spriteTransform != null)
                    _spriteLeft = spriteTransform.GetComponent<tk2dSprite>();
            }
            return _spriteLeft;
        }
    }

    /// <summary>
    /// Get sprite right 
    /// </summary>
    protected tk2dSprite SpriteRight
    {
        get
        {
            if (_spriteRight == null && transform != null)
            {
                Transform spriteTransform = transform.FindChild("_spriteRight");
                if (spriteTransform != null)
                    _spriteRight = spriteTransform.GetComponent<tk2dSprite>();
            }
            return _spriteRight;
        }
    }

    /// <summary>
    /// Initialize default values
    /// </summary>
    protected virtual void Awake()
    {
        // A new body starts facing Down.
        Turn(Direction.Down);
    }

    /// <summary>
    /// Turn to direction
    /// </summary>
    public virtual void Turn(Direction direction)
    {
        // The diagonal directions match no case, so a diagonal step keeps the previous facing.
        switch (direction)
        {
            case Direction.Left:
                {
                    SetVisible(SpriteDown, false);
                    SetVisible(SpriteUp, false);
                    SetVisible(SpriteLeft, true);
                    SetVisible(SpriteRight, false);
                } break;
            case Direction.Up:
                {
                    SetVisible(SpriteDown, false);
                    SetVisible(SpriteUp, true);
                    SetVisible(SpriteLeft, false);
                    SetVisible(SpriteRight, false);
                } break;
            case Direction.Right:
                {
                    SetVisible(SpriteDown, false);
                    SetVisible(SpriteUp, false);
                    SetVisible(SpriteLeft, false);
                    SetVisible(SpriteRight, true);
                } break;
            case Direction.Down:
                {
                    SetVisible(SpriteDown, true);
                    SetVisible(SpriteUp, false);
                    SetVisible(SpriteLeft, false);
                    SetVisible(SpriteRight, false);
                } break;
        }

    }

    protected void SetVisible(tk2dSprite sprite, bool visible = true)
    {
        if (sprite != null)
        {
            // The sprite's tint is reset to plain white, so a colour set earlier is lost on each
            // Turn.
            float alpha = visible ? 1 : 0;
            sprite.color = new Color(1, 1, 1, alpha); 
        }
    }

    /// <summary>
    /// Jump to the direction by speed
    /// </summary>
	public void MakeStep(Direction direction, float speed)
	{
        Turn(direction);
		// MovingObject.MakeStep passes AnimationTime here, so the jump lasts as long as the
		// parent's position move.
		RunAction(new Alpha.ActionJumpTo(Vector3.zero, 1, 35f, speed));
	}

    /// <summary>
    /// Set up color of character
    /// </summary>
    public override Color Color
    {
        get { return base.Color; }
        set 
        {
            base.Color = value;
            if (SpriteDown)
            {
                // Hidden facings have alpha 0 and are skipped, so only the visible sprite takes
                // the new colour.
                if (SpriteDown.color.a != 0)
                    SpriteDown.color = value;
            }
            if (SpriteUp)
            {
                if (SpriteUp.color.a != 0)
                    SpriteUp.color = value;
            }
            if (SpriteLeft)
            {
                if (SpriteLeft.color.a != 0)
                    SpriteLeft.color = value;
            }
            if (SpriteRight)
            {
                if (SpriteRight.color.a != 0)
                    SpriteRight.color = value;
            }
        }
    }
}

/*
 * Extends the character body with four diagonal-facing sprites, each found lazily under a named
 * child transform and cached once found. Turn keeps one facing visible: a cardinal direction hides
 * the diagonal sprites and hands off to the base class, while a diagonal one hides the cardinal
 * sprites and shows its match. The Color setter copies tints onto diagonal sprites that are not
 * fully transparent.
 */
using UnityEngine;

public class DiagonalBody : CharacterBody
{
	protected tk2dSprite _spriteUpLeft;
	protected tk2dSprite _spriteDownRight;
	protected tk2dSprite _spriteDownLeft;
	protected tk2dSprite _spriteUpRight;

	/// <summary>
	/// The field is cached only when the child exists and carries a tk2dSprite, so a missing child
	/// is searched for again on every access and the property returns null; the other three
	/// diagonal properties follow the same pattern.
	/// </summary>
	protected tk2dSprite SpriteUpLeft
	{
		get
		{
			if (_spriteUpLeft == null && transform != null)
			{

				Transform sprite = transform.FindChild("_spriteUpLeft");
				if (sprite != null)
					_spriteUpLeft = sprite.GetComponent<tk2dSprite>();			
			}
			return _spriteUpLeft;
		}
	}

	protected tk2dSprite SpriteDownRight
	{
		get
		{
			if (_spriteDownRight == null && transform != null)
			{
				Transform sprite = transform.FindChild("_spriteDownRight");
				if (sprite != null)
					_spriteDownRight = sprite.GetComponent<tk2dSprite>();
			}
			return _spriteDownRight;
		}
	}

	protected tk2dSprite SpriteDownLeft
	{
		get
		{
			if (_spriteDownLeft == null && transform != null)
			{
				Transform sprite = transform.FindChild("_spriteDownLeft");
				if (sprite != null)
					_spriteDownLeft = sprite.GetComponent<tk2dSprite>();
			}
			return _spriteDownLeft;
		}
	}

	protected tk2dSprite SpriteUpRight
	{
		get
		{
			if (_spriteUpRight == null && transform != null)
			{
				Transform sprite = transform.FindChild("_spriteUpRight");
				if (sprite != null)
					_spriteUpRight = sprite.GetComponent<tk2dSprite>();
			}
			return _spriteUpRight;
		}
	}

	public override void Turn(Direction direction)
	{
		// Cardinal facings are drawn by the base class sprites, so the diagonal ones are cleared
		// first or a previous diagonal facing would stay on screen beside the new one.
		if (direction == Direction.Left || 
		    direction == Direction.Up || 
		    direction == Direction.Right || 
		    direction == Direction.Down)
		{
			SetVisible(SpriteDownLeft, false);
			SetVisible(SpriteUpRight, false);
			SetVisible(SpriteUpLeft, false);
			SetVisible(SpriteDownRight, false);

			base.Turn(direction);
		}
		else
		{			
			// The switch has no default, so a direction outside its four cases hides the cardinal
			// sprites and leaves every diagonal sprite as it was.
			SetVisible(SpriteDown, false);
			SetVisible(SpriteUp, false);
			SetVisible(SpriteLeft, false);
			SetVisible(SpriteRight, false);
			
			switch (direction)
			{
			case Direction.DownLeft:
				SetVisible(SpriteDownLeft, true);
				SetVisible(SpriteUpRight, false);
				SetVisible(SpriteUpLeft, false);
				SetVisible(SpriteDownRight, false);
				break;
			case Direction.DownRight:
				SetVisible(SpriteDownLeft, false);
				SetVisible(SpriteUpRight, false);
				SetVisible(SpriteUpLeft, false);
				SetVisible(SpriteDownRight, true);
				break;
			case Direction.UpLeft:
				SetVisible(SpriteDownLeft, false);
				SetVisible(SpriteUpRight, false);
				SetVisible(SpriteUpLeft, true);
				SetVisible(SpriteDownRight, false);
				break;
			case Direction.UpRight:
				SetVisible(SpriteDownLeft, false);
				SetVisible(SpriteUpRight, true);
				SetVisible(SpriteUpLeft, false);
				SetVisible(SpriteDownRight, false);
				break;
			}
		}
	}

	public override Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			// After the base applies the tint, each existing diagonal sprite is recoloured only if
			// its alpha is not zero, so a sprite whose color is fully transparent keeps it; the
			// bool test also fails for a destroyed Unity object.
			base.Color = value;
			if (SpriteDownLeft) 
			{
				if (SpriteDownLeft.color.a != 0)
				{
					SpriteDownLeft.color = value;
				}
			}
			if (SpriteUpRight)
			{
				if (SpriteUpRight.color.a != 0)
				{
					SpriteUpRight.color = value;
				}
			}
			if (SpriteUpLeft)
			{
				if (SpriteUpLeft.color.a != 0)
				{
					SpriteUpLeft.color = value;
				}
			}
			if (SpriteDownRight)
			{
				if (SpriteDownRight.color.a != 0)
				{
					SpriteDownRight.color = value;
				}
			}
		}
	}
}

/*
 * Sprite-backed icon whose reported size and colour come from the tk2dSprite created in Load, so
 * Load must run before Size is read or Color is used.
 */
using UnityEngine;

public class BoosterIcon : ActionWrapper
{
	tk2dSprite _sprite;
	
	public void Load(tk2dSpriteCollectionData data, string spriteName)
	{
		_sprite = gameObject.AddComponent<tk2dSprite>();
		_sprite.SetSprite(data, spriteName);
	}
	
	public override Vector2 Size
	{
		get
		{
			return _sprite.GetBounds().size;
		}

		set
		{
			base.Size = value;
		}
	}
	
	public override Color Color
	{
		get
		{
			return _sprite.color;
		}

		set
		{
			_sprite.color = value;
		}
	}
	
	public void Move(Vector3 newPosition)
	{
		transform.localPosition = newPosition;
	}
}

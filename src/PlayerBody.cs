/*
 * Adds sword visuals to the character body. Awake finds four held-sword sprites and four slash
 * sprites among the children by name and hides them all. It also derives the slash animation base
 * names from their current frames. Turn shows only the sword facing the new direction while swords
 * remain in GameData. Attack plays a sound and runs Strike, which flashes the matching slash
 * through three frames. The Color override tints only the swords that are currently visible.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class PlayerBody : CharacterBody
{
	private tk2dSprite _swordLeft;
	private tk2dSprite _swordRight;
	private tk2dSprite _swordUp;
	private tk2dSprite _swordDown;

	private tk2dSprite _slashLeft;
	private tk2dSprite _slashRight;
	private tk2dSprite _slashUp;
	private tk2dSprite _slashDown;

	private string _swordLeftName;
	private string _swordRightName;
	private string _swordUpName;
	private string _swordDownName;

	public override void Turn(Direction direction)
	{
		base.Turn(direction);
		// With no swords left, all four are hidden whatever the direction.
		if (GameData.Instance.Swords > 0)
		{
			switch (direction)
			{
				case Direction.Left:
					SetVisible(_swordLeft);
					SetVisible(_swordUp, false);
					SetVisible(_swordRight, false);
					SetVisible(_swordDown, false);
					break;
				case Direction.Up:
					SetVisible(_swordLeft, false);
					SetVisible(_swordUp);
					SetVisible(_swordRight, false);
					SetVisible(_swordDown, false);
					break;
				case Direction.Right:
					SetVisible(_swordLeft, false);
					SetVisible(_swordUp, false);
					SetVisible(_swordRight);
					SetVisible(_swordDown, false);
					break;
				case Direction.Down:
					SetVisible(_swordLeft, false);
					SetVisible(_swordUp, false);
					SetVisible(_swordRight, false);
					SetVisible(_swordDown);
					break;
			}
		}
		else
		{
			SetVisible(_swordLeft, false);
			SetVisible(_swordUp, false);
			SetVisible(_swordRight, false);
			SetVisible(_swordDown, false);
		}
	}

	private void SetVisible(KSprite sprite, bool visible = true)
	{
		if (sprite != null)
		{
			// Visibility is set through alpha only. The sprite stays active and its RGB is set to
			// white.
			var opacity = visible ? 1f : 0f;
			sprite.Color = new Color(1, 1, 1, opacity);
		}
	}

    override protected void Awake()
    {
        base.Awake();

        var sprites = gameObject.GetComponentsInChildren<tk2dSprite>();
        // First throws if no child has this name, so the body's children must include all eight
        // named sprites.
        _swordLeft = sprites.First(_x => _x.name == "swordLeft");
        _swordRight = sprites.First(_x => _x.name == "swordRight");
        _swordUp = sprites.First(_x => _x.name == "swordUp");
        _swordDown = sprites.First(_x => _x.name == "swordDown");

        SetVisible(_swordLeft, false);
        SetVisible(_swordRight, false);
        SetVisible(_swordUp, false);
        SetVisible(_swordDown, false);

        _slashLeft = sprites.First(_x => _x.name == "splash_left");
        _slashRight = sprites.First(_x => _x.name == "splash_right");
        _slashUp = sprites.First(_x => _x.name == "splash_up");
        _slashDown = sprites.First(_x => _x.name == "splash_down");

        SetVisible(_slashLeft, false);
        SetVisible(_slashRight, false);
        SetVisible(_slashUp, false);
        SetVisible(_slashDown, false);

        _swordLeftName = _slashLeft.CurrentSprite.name;
        // This drops the last character of the current frame name. A name such as "x0" gives "x",
        // and Strike then appends 0, 1 and 2.
        _swordLeftName = _swordLeftName.Remove(_swordLeftName.Length - 1);
        _swordRightName = _slashRight.CurrentSprite.name;
        _swordRightName = _swordRightName.Remove(_swordRightName.Length - 1);
        _swordUpName = _slashUp.CurrentSprite.name;
        _swordUpName = _swordUpName.Remove(_swordUpName.Length - 1);
        _swordDownName = _slashDown.CurrentSprite.name;
        _swordDownName = _swordDownName.Remove(_swordDownName.Length - 1);
    }

	public void Attack(Direction direction)
	{
		SoundManager.Instance.PlaySfx("Audio/Sfx/sword_attack", false);
		StartCoroutine(Strike(direction));
	}

	private IEnumerator Strike(Direction direction)
	{
		tk2dSprite curSprite = null;
		string spriteName = string.Empty;
		switch (direction)
		{
			case Direction.Left:
				curSprite = _slashLeft;
				spriteName = _swordLeftName;
				break;
			case Direction.Up:
				curSprite = _slashUp;
				spriteName = _swordUpName;
				break;
			case Direction.Right:
				curSprite = _slashRight;
				spriteName = _swordRightName;
				break;
			case Direction.Down:
				curSprite = _slashDown;
				spriteName = _swordDownName;
				break;
		}
		SetVisible(curSprite);
		// Three frames at 0.1 s each make one strike last about 0.3 s.
		for (var i = 0; i < 3; i++)
		{
			curSprite.SetSprite(spriteName + i);
			yield return new WaitForSeconds(.1f);
		}
		SetVisible(curSprite, false);
		// After a strike, the held sword is hidden if no swords remain.
		if (GameData.Instance.Swords <= 0)
		{
			SetVisible(_swordLeft, false);
			SetVisible(_swordRight, false);
			SetVisible(_swordUp, false);
			SetVisible(_swordDown, false);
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
			base.Color = value;
			if (_swordLeft)
			{
				// Alpha 0 marks a sword hidden by SetVisible. Skipping those keeps a tint with
				// non-zero alpha from making hidden swords show again.
				if (_swordLeft.color.a != default(float))
				{
					_swordLeft.color = value;
				}
			}
			if (_swordRight)
			{
				if (_swordRight.color.a != default(float))
				{
					_swordRight.color = value;
				}
			}
			if (_swordUp)
			{
				if (_swordUp.color.a != default(float))
				{
					_swordUp.color = value;
				}
			}
			if (_swordDown)
			{
				if (_swordDown.color.a != default(float))
				{
					_swordDown.color = value;
				}
			}
		}
	}
}

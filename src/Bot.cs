/*
 * A grid enemy that steps toward the player's stored position once per Move call, can be hit by
 * the player, and plays a frame-by-frame death animation. Move tries directions in order of
 * preference and removes each one it tries, so it checks at most four cells. DropByPlayer costs a
 * life and knocks the bot along lastDirection. Die unregisters the bot at once and destroys its
 * GameObject after the animation.
 */
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;
using UnityEngine;
using System.Collections;
using Action = Alpha.Action;

/// <summary>
/// Represents Bot
/// </summary>
public class Bot : MovingObject 
{
    /// <summary>
    /// Color of harm state
    /// </summary>
    protected Color _harmColor;

    /// <summary>
    /// Life count
    /// </summary>
    protected int lifeCount = 2;

    /// <summary>
    /// Set by Freeze and by Die; while true, Move does nothing.
    /// </summary>
    protected bool _isFreezed;

    /// <summary>
    /// Sprite name of death animation
    /// </summary>
    protected string _deathSpriteName = "bot_death_";

    /// <summary>
    /// Sound name of death
    /// </summary>
    protected string _deathSound = "Audio/Sfx/bot_death";

    /// <summary>
    /// Frames count of death animation
    /// </summary>
    protected int _deathFrameCount = 4;

    public void Freeze(bool value)
    {
        _isFreezed = value;
    }
	
	/// <summary>
	/// Perform move logic: bot moves towards the player, or in a random free direction
	/// </summary>
    public override void Move()
    {
        if (_isFreezed)
            return;
        bool moved = false; // moved flag
        var _list = new List<Direction>() { Direction.Left, Direction.Up, Direction.Right, Direction.Down };
        // Each pass prefers vertical moves, then horizontal, then a random remaining direction.
        // For example, with the bot at (3,4) and the player at (5,1), Up is tried first. If Up is
        // blocked, the next pass picks Left because 1 < 4. After that the choice is random from
        // Right and Down.
        while (!moved && _list.Count > 0) // while not moved yet
        {
            var direction = Direction.Up;
            var playerRow = GameData.Instance.PlayerRow;
            var playerCol = GameData.Instance.PlayerCol;
            if (playerRow > Row && _list.Contains(Direction.Up))
            {
                direction = Direction.Up;
            }
			else if (playerRow < Row && _list.Contains(Direction.Down))
			{
				direction = Direction.Down;
			}
			else if (playerCol < Column && _list.Contains(Direction.Left))
            {
                direction = Direction.Left;
            }
			else if (playerCol > Column && _list.Contains(Direction.Right))
			{
				direction = Direction.Right;
			}
            else
            {
                direction = _list[Random.Range(0, _list.Count)];
            }
            
            // Removing each tried direction makes the loop end even when every neighbour is
            // blocked, in which case the bot stays put.
            _list.Remove(direction);
            var pair = GetCell(direction);
            var newRow = pair.Key;
            var newCol = pair.Value;

            if (CanMove(newRow, newCol))
            {
                moved = true;
                SoundManager.Instance.PlaySfx(Audio.EnemyJump, false);
                MakeStep(direction, newRow, newCol);
            }
        }
    }

    /// <summary>
    /// Called when this bot dropped by Player. Makes bot jump forward.
    /// </summary>
    public virtual void DropByPlayer()
    {
        // With the starting lifeCount of 2, the first drop flashes and knocks the bot away and the
        // second drop kills it.
        lifeCount--;
        if (lifeCount <= 0)
        {
            Die();
        }
        else
        {
            RunAction(new ActionSequence(new ActionColorTo(_harmColor, 0.2f), new ActionColorTo(Color.white, 0.3f)));
            var dropTo = GamePlay.Instance.Level.GetLastTile(lastDirection, Row, Column);
            var newRow = dropTo.Key;
            var newCol = dropTo.Value;

            // A -1 from GetLastTile means there is no target, so the bot moves one cell backward
            // instead while still animating in lastDirection.
            if (newRow == -1 || newCol == -1)
            {
                var pair = GetCell(GetBackwardDirection());
                newRow = pair.Key;
                newCol = pair.Value;
            }
            MakeStep(lastDirection, newRow, newCol);
        }
    }

public virtual void Die()
{
    // Unregisters the bot immediately so it no longer blocks cells or takes part in interactions
    // during the animation, then freezes it and hides it.
    StopAllActions();
    GamePlay.Instance.Level.ObjectsList.Remove(this);
    GamePlay.Instance.Level.RemoveObject(Row, Column, this);
    _isFreezed = true;
    Color = Palette.Transparent;
    StartCoroutine(DeathAnimation());
   }

    protected IEnumerator DeathAnimation()
    {
        SoundManager.Instance.PlaySfx(_deathSound, false);
        KSprite _poofSprite = new GameObject("poof").AddComponent<KSprite>();
        _poofSprite.Load("Atlases/Characters Data/Characters", _deathSpriteName + 0);
        _poofSprite.transform.parent = transform;
        _poofSprite.Position = new Vector3(0, 0, -0.01f);

        // The bound is inclusive, so the default _deathFrameCount of 4 shows five frames, 0 to 4,
        // at 0.1 s each.
        for (int i = 0; i <= _deathFrameCount; i++)
        {
            _poofSprite.SpriteName = _deathSpriteName + i;
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(_poofSprite.gameObject);
        // Destroying the bot's GameObject afterwards runs AbstractObject.OnDestroy, whose removals
        // repeat the ones Die already made.
        RunAction(new ActionSequence(
            new ActionDelay(0.1f),
            new ActionDestroy(_poofSprite.gameObject),
            new ActionDestroy(gameObject)));
    }

    public override bool CanMove(int row, int col)
    {
        Level level = GamePlay.Instance.Level;
        // A cell is open only when it is inside the grid, is a ColorTile or DoorTile, and holds no
        // bot of any kind and no activated safe zone or bomb.
        if (row >= 0 && row < level.RowCount && col >= 0 && col < level.ColCount)
        {
            if (level.Tiles[row, col] as ColorTile || level.Tiles[row, col] as DoorTile)
                if (level.GetObjByType(row, col, ObjectType.Bot).Count == 0 &&
                    level.GetObjByType(row, col, ObjectType.DiagonalBot).Count == 0 &&
                    level.GetObjByType(row, col, ObjectType.PainterBot).Count == 0 && 
                    level.GetObjByType(row, col, ObjectType.ActivatedSafeZone).Count == 0 &&
                    level.GetObjByType(row, col, ObjectType.ActivatedBomb).Count == 0)
                    return true;
        }
        return false;
    }

    public override void InteractWith(MovingObject obj)
    {
        // Contact with the player is handled by the player's own InteractWith.
        if (obj is Player)
        {
            ((Player)obj).InteractWith(this);
        }
    }
	
	/// <summary>
	/// Initializes type and light red color
	/// </summary>
    protected override void Awake()
    {
        base.Awake();
        Type = ObjectType.Bot;
        // A semi-transparent red tint that DropByPlayer fades in over 0.2 s and back to white over
        // 0.3 s.
        _harmColor = new Color(1, 0.112f, 0.36f, 0.8f);
    }

    /// <summary>
    /// Check for tile type
    /// </summary>
    public override void InteractWithTile()
    {
        Level level = GamePlay.Instance.Level;
        // Runs at the end of each step; landing on a PitfallTile kills the bot.
        if (level.Tiles[Row, Column] is PitfallTile)
        {
            Die();
        }
    }


}

/*
 * A projectile variant of Bot that flies straight, one cell per Move, in the direction given by
 * CanonType. It explodes with Bot's death animation when the next cell is off the grid or is not a
 * colour or door tile. It builds its own child sprites named Body and Shadow, which the inherited
 * lazy Body and Shadow properties then find by name. Its CanMove ignores other objects, and player
 * drops do not affect it.
 */
using UnityEngine;

/// <summary>
/// Represents Cannon ball
/// </summary>
public class CannonBall : Bot
{
	public AbstractTile.TileType CanonType;

    private tk2dSprite _objectSprite;

    private tk2dSprite _shadowSprite;

    /// <summary>
    /// Sets its own type, death visuals, sound and 0.45 s step. The Body child gets a CharacterBody
    /// so MakeStep can play the jump animation on it.
    /// </summary>
    protected void Awake()
    {
        Type = ObjectType.CannonBall;
        _deathSpriteName = "cannonball_death_";
        _deathSound = "Audio/Sfx/cannon_ball_explode";
        _deathFrameCount = 3;
        AnimationTime = 0.45f;
        tk2dSpriteCollectionData _objectsSpriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");
        _objectSprite = new GameObject("Body").AddComponent<tk2dSprite>();
        _objectSprite.transform.SetParent(transform);
        _objectSprite.transform.localPosition = new Vector3(0, 15, 0);
        _objectSprite.SetSprite(_objectsSpriteCollection, "cannonball");
        _objectSprite.gameObject.AddComponent<CharacterBody>();
        _shadowSprite = new GameObject("Shadow").AddComponent<tk2dSprite>();
        _shadowSprite.transform.SetParent(transform);
        _shadowSprite.transform.localPosition = new Vector3(0, -5, 0);
        _shadowSprite.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
        _shadowSprite.SetSprite(_objectsSpriteCollection, "shadow_round");
		deltaPosY = 0;
    }

	/// <summary>
	/// Performs move logic: makes defined steps and destroy when reach the wall
	/// </summary>
    public override void Move()
    {
        if (_isFreezed)
            return;
      
        int newRow = Row;
        int newCol = Column;
        Direction dir = Direction.Up;
        // For any other CanonType, the target stays the current cell and the direction stays Up.
        switch (CanonType)
        {
            case AbstractTile.TileType.CannonUp:
                newRow++;
                dir = Direction.Up;
                break;
            case AbstractTile.TileType.CannonRight:
                dir = Direction.Right;
                newCol++;
                break;
            case AbstractTile.TileType.CannonDown:
                dir = Direction.Down;
                newRow--;
                break;
            case AbstractTile.TileType.CannonLeft:
                dir = Direction.Left;
                newCol--;
                break;
        }

        if (CanMove(newRow, newCol))
        {
            SoundManager.Instance.PlaySfx("Audio/Sfx/cannon_ball_bounce", false);
            MakeStep(dir, newRow, newCol);
        }
        else
        {
            // A blocked or off-grid cell makes the ball explode where it is.
            Die();
        }
    }

    /// <summary>
    /// Only checks that the cell is inside the grid and is a ColorTile or DoorTile; objects in the
    /// cell do not block it.
    /// </summary>
    public override bool CanMove(int row, int col)
    {
        Level level = GamePlay.Instance.Level;
        if (row >= 0 && row < level.RowCount && col >= 0 && col < level.ColCount)
        {
            if (level.Tiles[row, col] as ColorTile || level.Tiles[row, col] as DoorTile)
                return true;
        }
        return false;
    }
	
	/// <summary>
	/// Sets color of death animation
	/// </summary>
    public override void Die()
    {
        // Clears the two sprites this class created directly before the shared Bot death sequence.
        _objectSprite.color = Palette.Transparent;
        _shadowSprite.color = Palette.Transparent;
        base.Die();
    }

	/// <summary>
	/// Prevent default logic of interacting with player
	/// </summary>
    public override void DropByPlayer()
    {
        // Cannon ball is not affected by the player
    }
}

/*
 * Defines the objects that live on the level grid. Each one stores its Row, Column and Type, and
 * when destroyed it removes itself from the level's flat object list and from its cell. Static
 * objects react through InteractWith when a mover reaches their cell. Moving objects step between
 * cells through MakeStep. MakeStep starts the jump and position animations and moves the object's
 * registration from the old cell to the new one at once. It then schedules object interactions for
 * halfway through the step and the tile interaction for the end. The direction helpers turn
 * lastDirection into neighbouring cells and relative turns.
 */
using TouchScript.Gestures;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Represents abstract object
/// </summary>
public abstract class AbstractObject : ActionWrapper
{
    /// <summary>
    /// Grid indexes of the cell this object is registered on; MakeStep updates them together with
    /// the level's per-cell registration.
    /// </summary>
    public int Row;
    public int Column;
    public ObjectType Type;
    /// <summary>
    /// Remove object from level when destroyed
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Skips cleanup when GamePlay or its level no longer exists, so destroying an object
        // without a level does not touch them.
        if (GamePlay.Instance != null && GamePlay.Instance.Level != null)
        {
			// Both the flat list and the cell list are updated, so neither lookup by type nor
			// lookup by cell returns the destroyed object.
			GamePlay.Instance.Level.ObjectsList.Remove(this);
            GamePlay.Instance.Level.RemoveObject(Row, Column, this);
        }
    }

    /// <summary>
    /// Types of objects
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Values are grouped in blocks starting at 0, 100 and 200.
        /// </summary>
        None = 0,
        Player = 1,
        Bot = 2,
        DiagonalBot = 3,
        PainterBot = 4,
        CannonBall = 5,
        Princess = 6,

        Coin = 100,
        Heart = 101,
        Sword = 102,
        Trap = 103,
        Bomb = 104,
        Rainbow = 105,
        SafeZone = 106,
        FreezBomb = 107,
        ActivatedTrap = 108,
        ActivatedBomb = 109,
        ActivatedSafeZone = 110,
        AddonCollectableObject = 111,

        Spikes = 200,
        Paint = 201,
        ButtonTrap = 202,
        Crack = 203,
        SteppedCrack = 204,
        Teleport = 205,
        Portal = 206,
        PortalActive = 207,
        PortalUsed = 208,
    }
}

/// <summary>
/// Represents static objects
/// </summary>
public abstract class StaticObject : AbstractObject
{
    /// <summary>
    /// Interact with objects
    /// </summary>
    public abstract void InteractWith(AbstractObject obj);
}

/// <summary>
/// Represents moving objects
/// </summary>
public abstract class MovingObject : AbstractObject 
{
    /// <summary>
    /// Duration of one step; MakeStep uses it for the move and splits it in two halves for the
    /// interaction timing.
    /// </summary>
    public float AnimationTime;
    public Direction lastDirection;

    /// <summary>
    /// Cached by the Body property after the first successful lookup.
    /// </summary>
    protected CharacterBody _body;
    /// <summary>
    /// Set by MakeStep to the cell the object has just left.
    /// </summary>
    protected int _prevRow;
    protected int _prevColumn;
	/// <summary>
	/// Vertical offset added to the tile centre so the object is drawn above its tile.
	/// </summary>
	protected float deltaPosY;
    private tk2dSprite _shadow;
    /// <summary>
    /// Holds the delayed interaction sequence started by the most recent MakeStep.
    /// </summary>
    protected Alpha.Action tileAction;

    /// <summary>
    /// Move object
    /// </summary>
    public abstract void Move();

    /// <summary>
    /// Check cell  
    /// </summary>
    public abstract bool CanMove(int row, int col);

    /// <summary>
    /// Interact with moving objects 
    /// </summary>
    public abstract void InteractWith(MovingObject obj);

    /// <summary>
    /// Interact with cell
    /// </summary>
    public abstract void InteractWithTile();

    /// <summary>
    /// Initialize default values
    /// </summary>
    protected virtual void Awake()
    {
        // Defaults are a 15 unit lift, a 0.4 s step and facing Down; subclass Awake overrides call
        // this first through base.Awake.
        deltaPosY = 15f;
        AnimationTime = 0.4f;
        lastDirection = Direction.Down;
    }

    /// <summary>
    /// Get body component
    /// </summary>
    public CharacterBody Body
    {
        get
        {
            // Looks up the child named Body once and caches its CharacterBody, so the object is
            // expected to have such a child.
            if (_body == null && transform != null)
                _body = transform.FindChild("Body").GetComponent<CharacterBody>();
            return _body;
        }
    }

    /// <summary>
    /// Get shadow component
    /// </summary>
    protected tk2dSprite Shadow
    {
        get
        {
            // Same lazy lookup as Body, for a child named Shadow holding a tk2dSprite.
            if (_shadow == null && transform != null)
                _shadow = transform.FindChild("Shadow").GetComponent<tk2dSprite>();
            return _shadow;
        }
    }

    /// <summary>
    /// Set object color
    /// </summary>
    public override Color Color
    {
        get { return base.Color; }
        set 
        { 
            // Passes the colour on to the body and shadow; Unity's bool conversion skips
            // components that are missing or destroyed.
            base.Color = value;
            if (Body)
                Body.Color = value;
            if (Shadow)
                Shadow.color = value;
        }
    }

    /// <summary>
    /// Perform move step
    /// </summary>
    protected virtual void MakeStep(Direction direction, int newRow, int newCol)
    {
        // Performs one grid step. The target cell is not validated here, so callers check it
        // first, for example with CanMove.
        Level level = GamePlay.Instance.Level;
        Vector3 pos = GamePlay.Instance.Level.Tiles[newRow, newCol].CenterPos();
		pos.y += deltaPosY;
		// The z value for the destination comes from the target row and column, not from the
		// current position.
		pos.z = Help.GetCharacterPositionZ(newRow, newCol);
        // Cells holding a Teleport raise the landing point by 20 more units. For example, a tile
        // centre at y 100 with deltaPosY 15 gives 135 instead of 115.
        if (level.GetObjByType(newRow, newCol, ObjectType.Teleport).Count != 0)
            pos.y += 20f;
        // The body's jump and the root's move both run for AnimationTime, so they finish together.
        Body.MakeStep(direction, AnimationTime);
        RunAction(new Alpha.ActionPositionTo(pos, AnimationTime));

        lastDirection = direction;
		
        // The object is removed using the old Row and Column, so this must run before they are
        // overwritten. The new registration is done at once, so later checks in the same turn see
        // the object on its new cell.
        level.RemoveObject(Row, Column, this);
        _prevRow = Row;
        _prevColumn = Column;
        Row = newRow;
        Column = newCol;

        // With the default 0.4 s step, objects on the new cell are handled at 0.2 s and the tile
        // at 0.4 s. The object step uses the captured newRow and newCol, while InteractWithTile
        // reads Row and Column when it fires.
        tileAction = new Alpha.ActionSequence(
            new Alpha.ActionDelay(AnimationTime / 2f),
            new Alpha.ActionCallFunc(_obj =>
            {
                InteractWithObjects(newRow, newCol);
            }),
            new Alpha.ActionDelay(AnimationTime / 2f),
            new Alpha.ActionCallFunc(_obj =>
            {
                InteractWithTile();
            }));
        RunAction(tileAction);

        // add it on the new tile 
        level.AddObject(Row, Column, this);
    }

    /// <summary>
    /// Interact with objects on current tile
    /// </summary>
    protected virtual void InteractWithObjects(int newRow, int newCol)
    {
        // Visits the cell's list by index and skips null entries. Each static object handles this
        // mover, and every other entry is passed to this object's own InteractWith.
        Level level = GamePlay.Instance.Level;
        var objects = level.GetObjectList(newRow, newCol);
        for (int i = 0; i < objects.Count; i++)
        {
            AbstractObject obj = objects[i];
            if (obj == null)
                continue;
            if (obj is StaticObject)
            {
                StaticObject _staticObject = (StaticObject)obj;
                _staticObject.InteractWith(this);
            }
            else
            {
                // Anything that is not a StaticObject is cast with as, which gives null when the
                // entry is not a MovingObject either.
                InteractWith(obj as MovingObject);
            }
        }
    }

    /// <summary>
    /// Return next cell in the direction
    /// </summary>
    protected KeyValuePair<int, int> GetCell(Direction direction)
    {
        // Up raises the row and Down lowers it; for example, at (3,4) UpLeft gives (4,3). Results
        // are not bounds-checked, so callers such as CanMove must reject cells outside the grid.
        switch (direction)
        {
            case Direction.Left:
                return new KeyValuePair<int, int>(Row, Column - 1);
            case Direction.Right:
                return new KeyValuePair<int, int>(Row, Column + 1);
            case Direction.Up:
                return new KeyValuePair<int, int>(Row + 1, Column);
            case Direction.Down:
                return new KeyValuePair<int, int>(Row - 1, Column);

            case Direction.UpRight:
                return new KeyValuePair<int, int>(Row + 1, Column + 1);
            case Direction.UpLeft:
                return new KeyValuePair<int, int>(Row + 1, Column - 1);
            case Direction.DownLeft:
                return new KeyValuePair<int, int>(Row - 1, Column - 1);
            case Direction.DownRight:
                return new KeyValuePair<int, int>(Row - 1, Column + 1);
        }
        // A value outside the eight handled directions yields (-1,-1), which the CanMove range
        // checks reject.
        return new KeyValuePair<int, int>(-1, -1);
    }

    /// <summary>
    /// Get front direction 
    /// </summary>
    protected Direction GetFrontDirection()
    {
        return lastDirection;
    }

    /// <summary>
    /// Get backward direction 
    /// </summary>
    protected Direction GetBackwardDirection()
    {
        // Returns the opposite of lastDirection, for example UpLeft gives DownRight; any unhandled
        // value is returned unchanged.
        switch (lastDirection)
        {
            case Direction.Left:
                return Direction.Right;
            case Direction.Right:
                return Direction.Left;
            case Direction.Up:
                return Direction.Down;
            case Direction.Down:
                return Direction.Up;
            case Direction.UpRight:
                return Direction.DownLeft;
            case Direction.UpLeft:
                return Direction.DownRight;
			case Direction.DownLeft:
				return Direction.UpRight;
			case Direction.DownRight:
				return Direction.UpLeft;
        }
        return lastDirection;
    }

    /// <summary>
    /// Get direction from left
    /// </summary>
    protected Direction GetLeftDirection()
    {
        // A quarter turn counterclockwise, with Up meaning a higher row: Up gives Left, Left gives
        // Down, and UpRight gives UpLeft.
        switch (lastDirection)
        {
            case Direction.Left:
                return Direction.Down;
            case Direction.Right:
                return Direction.Up;
            case Direction.Up:
                return Direction.Left;
            case Direction.Down:
                return Direction.Right;
            case Direction.UpRight:
                return Direction.UpLeft;
            case Direction.UpLeft:
                return Direction.DownLeft;
            case Direction.DownLeft:
                return Direction.DownRight;
            case Direction.DownRight:
                return Direction.UpRight;
        }
        return lastDirection;
    }

    /// <summary>
    /// Get direction from right
    /// </summary>
    protected Direction GetRightDirection()
    {
        // A quarter turn clockwise, the reverse of GetLeftDirection: Up gives Right, Right gives
        // Down, and UpLeft gives UpRight.
        switch (lastDirection)
        {
            case Direction.Left:
                return Direction.Up;
            case Direction.Right:
                return Direction.Down;
            case Direction.Up:
                return Direction.Right;
            case Direction.Down:
                return Direction.Left;
            case Direction.UpRight:
                return Direction.DownRight;
            case Direction.UpLeft:
                return Direction.UpRight;
            case Direction.DownLeft:
                return Direction.UpLeft;
            case Direction.DownRight:
                return Direction.DownLeft;
        }
        return lastDirection;
    }
}

/*
 * A board character that does nothing until IsActive is set. After that, each Move tries one step
 * down, and she ignores interactions with other movers and with tiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class Princess : MovingObject
{
	public bool IsActive;

	override protected void Awake()
	{
		base.Awake();
		Type = ObjectType.Princess;
		AnimationTime = .25f;
	}

	public override bool CanMove(int row, int col)
	{
		Level level = GamePlay.Instance.Level;
		// She is blocked off the grid, on empty or cannon tiles, or by an active bomb. Bots, traps
		// and pitfalls do not stop her.
		if (level == null || row < 0 || row >= level.RowCount || col < 0 || col >= level.ColCount || level.Tiles[row, col] is EmptyTile || level.Tiles[row, col] is CannonTile || level.GetObjByType(row, col, ObjectType.ActivatedBomb).Count > 0 )
		{
			return false;
		}
		return true;
	}

	public override void InteractWith(MovingObject obj)
	{

	}

	public override void InteractWithTile()
	{

	}

	public override void Move()
	{
		if (!IsActive)
			return;

		// The direction is always Down, and a blocked step just leaves her in place for that move.
		Direction direcrion = Direction.Down;
		KeyValuePair<int, int> cell = GetCell(direcrion);
		int rowNext = cell.Key;
		int colNext = cell.Value;

		if (CanMove(rowNext, colNext))
		{
			SoundManager.Instance.PlaySfx(Audio.EnemyJump, false);
			MakeStep(direcrion, rowNext, colNext);
		}
	}
}

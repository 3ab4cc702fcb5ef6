/*
 * Moves a bot one cell per call, preferring whichever of eight directions heads toward the
 * player's cell in GameData. Each tried candidate is removed from a local list, so a blocked move
 * is never retried and the loop ends after at most eight attempts; if none passes CanMove, the bot
 * stays put. Awake sets the death and harm settings, and Die freezes the bot and makes it
 * transparent before its death animation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Diagonal bot.
/// </summary>
public class DiagonalBot : Bot
{
	public override void Move()
	{
		bool isStep = false;
		List<Direction> copy = new List<Direction>(){Direction.UpLeft, Direction.UpRight, Direction.DownRight, Direction.DownLeft, Direction.Left, Direction.Right, Direction.Up, Direction.Down};
		// A player row greater than Row picks an Up variant. Example: player at column 5, row 3
		// and bot at column 2, row 1 gives UpRight; if that cell is blocked, the next pass finds
		// no exact match and picks randomly between DownRight and Right.
		while (isStep == false && copy.Count > 0)
		{
			Direction direction = Direction.UpRight;
			int row = GameData.Instance.PlayerRow;
			int col = GameData.Instance.PlayerCol;
			// This branch is entered only while at least one rightward direction remains untried,
			// so the dirs list built below is never empty; the leftward branch relies on the same
			// rule.
			if (col > Column && (copy.Contains(Direction.DownRight) || copy.Contains(Direction.Right) || copy.Contains(Direction.UpRight)))
			{
				if (row > Row && copy.Contains(Direction.UpRight))
				{
					direction = Direction.UpRight;
				}
				else if (row < Row && copy.Contains(Direction.DownRight))
				{
					direction = Direction.DownRight;
				}
				else if (row == Row && copy.Contains(Direction.Right)) 
				{
					direction = Direction.Right;
				}
				else
				{
					List<Direction> dirs = new List<Direction>();
					if (copy.Contains(Direction.DownRight))
					{
						dirs.Add(Direction.DownRight);
					}
					if (copy.Contains(Direction.Right))
					{
						dirs.Add(Direction.Right);
					}
					if (copy.Contains(Direction.UpRight))
					{
						dirs.Add(Direction.UpRight);
					}
					direction = dirs[Random.Range(0, dirs.Count)];
				}
			}
			else if (col < Column && (copy.Contains(Direction.DownLeft) || copy.Contains(Direction.Left) || copy.Contains(Direction.UpLeft)))
			{
				if (row > Row && copy.Contains(Direction.UpLeft))
				{
					direction = Direction.UpLeft;
				}
				else if (row < Row && copy.Contains(Direction.DownLeft))
				{
					direction = Direction.DownLeft;
				}
				else if (row == Row && copy.Contains(Direction.Left)) 
				{
					direction = Direction.Left;
				}
				else
				{
					List<Direction> dirs = new List<Direction>();
					if (copy.Contains(Direction.DownLeft))
					{
						dirs.Add(Direction.DownLeft);
					}
					if (copy.Contains(Direction.Left))
					{
						dirs.Add(Direction.Left);
					}
					if (copy.Contains(Direction.UpLeft))
					{
						dirs.Add(Direction.UpLeft);
					}
					direction = dirs[Random.Range(0, dirs.Count)];
				}
			}
			else
			{
				if (row > Row && copy.Contains(Direction.Up))
				{
					direction = Direction.Up;
				}
				else if (row < Row && copy.Contains(Direction.Down))
				{
					direction = Direction.Down;
				}
				else 
				{
					// Reached when the columns match or no direction toward the player is left;
					// any untried direction may be picked, and Random.Range with ints excludes its
					// upper bound.
					direction = copy[Random.Range(0, copy.Count)];
				}
			}
			
			
			copy.Remove(direction);
			KeyValuePair<int, int> param = GetCell(direction);
			int newRow = param.Key;
			int newCol = param.Value;
			
			
			if (CanMove(newRow, newCol))
			{
				isStep = true;
				MakeStep(direction, newRow, newCol);
			}
		}
	}
	protected void Awake()
	{
		base.Awake();
		Type = ObjectType.DiagonalBot;
		_deathSpriteName = "diagonal_death_";
		_deathSound = "Audio/Sfx/Animation_Diagonal";
		_harmColor = new Color(0.125f, 0.824f, 1f, 0.8f);
	}

	public override void Die()
	{
		StopAllActions();
		// Freezing and clearing both colors before starting the coroutine hides the bot while the
		// death animation plays.
		_isFreezed = true;
    	Body.Color = Palette.Transparent;
    	Color = Palette.Transparent;
    	StartCoroutine(DeathAnimation());
    }
}

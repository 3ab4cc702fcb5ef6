/*
 * Drives the player character on the tile grid. Direction inputs wait in a queue, and MakeStep
 * runs them one at a time. After each successful step a timed action sequence calls MakeStep
 * again, so the queue drains as a chain of animated steps. The isMakeStep flag marks that such a
 * chain is running. A booster prepared by PrepareBooster is placed on the cell the player leaves
 * on the next successful step. Bot collisions, lost lives, the revive offer, death and pitfall
 * falls all lead into animations that disable and later restore input or end the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Alpha;

public class Player : MovingObject {

	public delegate void MoveDelegate();

	/// <summary>
	/// Raised after each successful step, once the overridden MakeStep has moved the player.
	/// </summary>
	public event MoveDelegate MadeStep;
	/// <summary>
	/// When false, the step chain stops after the current step's delay. isMakeStep then stays true,
	/// so Move only enqueues until ResetDirectionQueue runs.
	/// </summary>
	public bool IsDoneAllActions = true;

	/// <summary>
	/// True while a step chain is in progress. Move starts MakeStep only when this is false.
	/// </summary>
	private bool isMakeStep;
	private Queue<Direction> _directionsQueue;
	/// <summary>
	/// Prefix for the blood frames; HarmAnimation appends 0 to 4.
	/// </summary>
	private string _bloodSpriteName = "blood_";
	/// <summary>
	/// Holds a Bomb or Trap built by PrepareBooster until the next successful step calls
	/// ActivateBooster. A non-null value blocks preparing another.
	/// </summary>
	private PutableBooster _boosterToPut;
	private KSprite _bloodSprite;

	/// <summary>
	/// At most four directions wait; for example, a fifth input while four are pending is dropped.
	/// Stepping starts only if no chain is running.
	/// </summary>
	public void Move(Direction direction) {
		if (_directionsQueue.Count < 4) {
			_directionsQueue.Enqueue (direction);
			if (!isMakeStep) {
				MakeStep();
			}
		}
	}


	/// <summary>
	/// Takes one direction per call. A blocked direction is discarded and the method recurses at
	/// once, so a run of blocked moves is skipped in a single call. An empty queue ends the chain
	/// by clearing isMakeStep.
	/// </summary>
	protected void MakeStep() {
		if (_directionsQueue.Count > 0) {
			isMakeStep = true;
            var direction = _directionsQueue.Dequeue();
			// Any queued step takes the game off pause.
			if (GamePlay.Instance.OnPause) {
				GamePlay.Instance.OnPause = false;
			}

			// Pressing up while standing on a door uses the lift instead of moving. The chain does
			// not continue from here; UseLift's final callback clears the queue.
			if (direction == Direction.Up && GamePlay.Instance.Level.Tiles[Row, Column] is DoorTile) {
				UseLift();
			} else {
				KeyValuePair<int, int> position = GetCell (direction);
				int newRow = position.Key, newCol = position.Value;
				if (CanMove(newRow, newCol) && GamePlay.Instance.Level != null) {
					SoundManager.Instance.PlaySfx(Audio.PlayerJumpSfx);

					MakeStep(direction, newRow, newCol);

					if (MadeStep != null) {
						MadeStep();
					}
						
					// The booster goes into the level lists at _prevRow/_prevColumn, the cell
					// stored as the one just left.
					if (_boosterToPut != null) {
						ActivateBooster();
					}

					// Waits AnimationTime (0.25 s, set in Awake) so the jump animation finishes.
					// It then checks whether the layer is passed and continues with the next
					// queued direction.
					RunAction(new ActionSequence(
						new ActionDelay(AnimationTime),
						new ActionCallFunc(_x => GamePlay.Instance.Level.CheckPassLayer()),
						new ActionCallFunc(_x => {if (IsDoneAllActions) MakeStep();})
					));
				} else {
					MakeStep();
				}
			}
		} else {
			isMakeStep = false;
		}
	}



	/// <summary>
	/// Clears pending inputs and marks the chain stopped, so the next Move starts stepping again.
	/// </summary>
	public void ResetDirectionQueue() {
		_directionsQueue.Clear();
		isMakeStep = false;
	}


	/// <summary>
	/// The parameterless move does nothing; the player moves only through the direction queue.
	/// </summary>
	public override void Move() {
		
	}


	/// <summary>
	/// Moves the player between cells without animation. It records the previous cell, updates the
	/// level's per-cell lists and ObjectsList, and mirrors the new cell into GameData.
	/// </summary>
	public void SetCell(int row, int col) {
		_prevRow = Row;
		_prevColumn = Column;
		Row = row;
		Column = col;
		GamePlay.Instance.Level.RemoveObject (_prevRow, _prevColumn, this);
		GamePlay.Instance.Level.AddObject (row, col, this);
		GamePlay.Instance.Level.ObjectsList.Add(this);
		GameData.Instance.PlayerRow = row;
		GameData.Instance.PlayerCol = col;
	}

	/// <summary>
	/// Returns false outside the grid, on empty or cannon tiles, and on cells holding an activated
	/// bomb or the princess. For example, row -1 or row == RowCount gives false.
	/// </summary>
	public override bool CanMove(int row, int col) {
		Level level = GamePlay.Instance.Level;
		if (level == null || row < 0 || row >= level.RowCount || col < 0 || col >= level.ColCount
	        || level.Tiles[row, col] is EmptyTile || level.Tiles[row, col] is CannonTile 
			|| level.GetObjByType(row, col, ObjectType.ActivatedBomb).Count != 0
			|| level.GetObjByType(row, col, ObjectType.Princess).Count != 0) {
			return false;
		}
	
		return true;
	}


	/// <summary>
	/// A color tile under the player is inverted. A pitfall plays its dust animation and makes the
	/// player fall.
	/// </summary>
	public override void InteractWithTile() {
		Level level = GamePlay.Instance.Level;
		if (level.Tiles [Row, Column] is ColorTile) {
			level.InvertTile (Row, Column);
		} else if (level.Tiles [Row, Column] is PitfallTile) {
			StartCoroutine((level.Tiles [Row, Column] as PitfallTile).DustAnimation());
			Fall ();
		}
	}


	/// <summary>
	/// The player leaves the level's lists and input is disabled. It then fades out while rising
	/// one tile over 0.5 s, waits another 0.5 s, and only then advances the level and clears queued
	/// inputs.
	/// </summary>
	private void UseLift() {
		GamePlay.Instance.Level.ObjectsList.Remove(this);
		GamePlay.Instance.Level.RemoveObject(Row, Column, this);
		GamePlay.Instance.Control.isEnabled = false;

		float time = 0.5f;
		TurnTo(Direction.Up);
		RunAction(new ActionOpacityTo(0, time));
		RunAction(new ActionSequence(
			new ActionPositionBy(new Vector3(GamePlay.Instance.DeltaX, GamePlay.Instance.TileHeight, 0), time),
			new ActionDelay(time),
			new ActionCallFunc(_x => {
				GamePlay.Instance.LevelUp();
				ResetDirectionQueue();
			})));
	}


	/// <summary>
	/// Only bots are handled. With at least one sword, a bot that is not a cannonball costs a sword
	/// and dies. Otherwise the bot is dropped and a life is lost. A cannonball is destroyed in
	/// either case.
	/// </summary>
	public override void InteractWith(MovingObject obj) {
        if (obj is Bot) {
			if (obj.Type != ObjectType.CannonBall && GameData.Instance.Swords > 0) {
				GameData.Instance.Swords--;
				(_body as PlayerBody).Attack(lastDirection);
				(obj as Bot).Die();
			} else {
				(obj as Bot).DropByPlayer();
				LostLife();
			}
			GamePlay.Instance.BoosterUpperPanel.UpdatePanel();
            if (obj is CannonBall) {
                (obj as CannonBall).Die();
            }
        }
    }


	/// <summary>
	/// When lives reach zero, a revive offer appears only from level 3 on and only if a revive was
	/// not used on this level or the one before. For example, at level 5 a revive used on level 4
	/// leads to Die, while one used on level 3, or none (0), leads to the offer.
	/// </summary>
	public void LostLife() {
		SoundManager.Instance.PlaySfx("Audio/Sfx/hero_hurt_v2");
		GameData.Instance.Lifes--;

		if (GameData.Instance.Lifes == 0) {
			int currentLevel = GameData.Instance.CurrentLevel;
			int usedLevel = GameData.Instance.ReviveUsedLevel;
			if (GameData.Instance.CurrentLevel >= 3 && usedLevel != currentLevel 
				&& (usedLevel == 0 || currentLevel - usedLevel > 1)) {
				Help.LifeOffer();
			} else {
				Die ();
			}
		} else {
			GamePlay.Instance.ShakeIt();
			StartCoroutine(HarmAnimation ());
		}
		GamePlay.Instance.BoosterUpperPanel.UpdatePanel();
	}


	/// <summary>
	/// isMakeStep is set after the reset so that later Move calls only enqueue and never start
	/// stepping. The player is made transparent while DeathAnimation runs, and that animation ends
	/// the game.
	/// </summary>
	public void Die() {
		GamePlay.Instance.Control.isEnabled = false;
		ResetDirectionQueue();
		isMakeStep = true;
        
        StopAllActions();
		Color = Palette.Transparent;

		StartCoroutine(DeathAnimation());
    }


	/// <summary>
	/// Flashes orange then back to white, and shows blood frames 0 to 4 at 0.1 s each (0.5 s)
	/// before fading the blood out.
	/// </summary>
	public IEnumerator HarmAnimation() {
		RunAction(new ActionSequence(
			new ActionColorTo(new Color(1f, 0.282f, 0f), 0.1f),
			new ActionColorTo(Color.white, 0.3f)
		));
		_bloodSprite.RunAction(new ActionOpacityTo(1f, 0.1f));
		for (int i = 0; i < 5; i++) {
			_bloodSprite.SpriteName = _bloodSpriteName + i;
			yield return new WaitForSeconds(0.1f);
		}
		_bloodSprite.RunAction(new ActionOpacityTo(0f, 0.1f));
	}


	/// <summary>
	/// Plays the death poof frames in reverse (4 to 0, 0.16 s each, 0.8 s total). Meanwhile a
	/// spirit sprite starts 90 units higher, descends onto the player over 0.9 s and fades in. Both
	/// sprites are then destroyed and queued inputs cleared.
	/// </summary>
	public IEnumerator ResurrectAnimation() {
		string _deathSpriteName = "player_death_";
		KSprite _poofSprite = new GameObject("poof").AddComponent<KSprite>();
		_poofSprite.Load("Atlases/Characters Data/Characters", _deathSpriteName + 0);
		_poofSprite.transform.parent = transform;
		_poofSprite.Position = new Vector3(0, 0, -0.01f);

		KSprite _spiritSprite = new GameObject ("spirit").AddComponent<KSprite>();
		_spiritSprite.Load ("Atlases/Characters Data/Characters", "spirit");
		_spiritSprite.transform.parent = transform;
		_spiritSprite.Position = new Vector3 (0, Position.y + 90, -1.02f);
		_spiritSprite.Color = Palette.Transparent;
		_spiritSprite.RunAction(new ActionPositionTo(new Vector3 (0, 0, -0.02f), 0.9f));
		_spiritSprite.RunAction(new ActionOpacityTo(1f, 0.5f));

		for (int i = 4; i >= 0; i--) {
			_poofSprite.SpriteName = _deathSpriteName + i;
			yield return new WaitForSeconds(0.16f);
		}
		Destroy(_poofSprite.gameObject);
		Destroy(_spiritSprite.gameObject);
		ResetDirectionQueue();
	}


	/// <summary>
	/// The spirit rises by the screen height minus the player's y over 2.5 s while fading in 1.5 s.
	/// The poof plays frames 0 to 4 at 0.1 s each, and the game ends 0.1 s later.
	/// </summary>
	protected IEnumerator DeathAnimation() {
        string _deathSpriteName = "player_death_";
        KSprite _poofSprite = new GameObject("poof").AddComponent<KSprite>();
        _poofSprite.Load("Atlases/Characters Data/Characters", _deathSpriteName + 0);
        _poofSprite.transform.parent = transform;
        _poofSprite.Position = new Vector3(0, 0, -0.01f);

        KSprite _spiritSprite = new GameObject("spirit").AddComponent<KSprite>();
        _spiritSprite.Load("Atlases/Characters Data/Characters", "spirit");
        _spiritSprite.transform.parent = transform;
        _spiritSprite.Position = new Vector3(0, 0, -0.02f);

        _spiritSprite.RunAction(new ActionSequence(
            new ActionPositionBy(new Vector3(0, Help.ScreenSize.y - Position.y, 0), 2.5f),
            new ActionDestroy(_spiritSprite.gameObject)
        ));
        _spiritSprite.RunAction(new ActionOpacityTo(0, 1.5f));

        for (int i = 0; i <= 4; i++) {
            _poofSprite.SpriteName = _deathSpriteName + i;
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(_poofSprite.gameObject);
		RunAction(new ActionSequence(new ActionDelay(0.1f),
			new ActionDestroy (_poofSprite.gameObject),
			new ActionCallFunc(_x => GamePlay.Instance.EndGame())
		));
    }


    /// <summary>
    /// Picks the landing cell first and builds its world position, adding the character offset and
    /// depth order. The player drops 40 units and fades, then reappears 800 units above the target
    /// and falls onto it. The target tile is inverted and input restored. SetCell runs at once, so
    /// the logical cell changes before the animation ends. isMakeStep stays true until the final
    /// queue reset, which blocks stepping.
    /// </summary>
    public void FallAnimation() {
		KeyValuePair<int, int> cell = GamePlay.Instance.Level.GetRandomEmptyTile();
		Vector3 newPosition = GamePlay.Instance.Level.Tiles[cell.Key, cell.Value].CenterPos();
		newPosition.y += deltaPosY;
		newPosition.z = Help.GetCharacterPositionZ(cell.Key, cell.Value);

		float _outTime = 0.15f;
		float _inTime = 0.25f;

		StopAllActions();
		ResetDirectionQueue();
		isMakeStep = true;

		SoundManager.Instance.PlaySfx("Audio/Sfx/hero_revive");

		RunAction(new ActionSequence(
			new ActionPositionBy(new Vector3(0, -40f, 0.1f), _outTime),
			new ActionOpacityTo(0, _outTime),
			new ActionDelay(_outTime),
			new ActionCallFunc(_x => {
				Position = new Vector3(newPosition.x, newPosition.y + 800f, newPosition.z);
				Body.Turn(lastDirection);
			}),
			new ActionOpacityTo(1, _inTime),
			new ActionPositionTo(newPosition, _inTime),
			new ActionCallFunc(_x => {
				Body.Turn(lastDirection);
				GamePlay.Instance.Level.InvertTile(cell.Key, cell.Value);
				ResetDirectionQueue();
				GamePlay.Instance.Control.isEnabled = true;
			})
		));

		SetCell(cell.Key, cell.Value);
	}


	/// <summary>
	/// Input is disabled before the life is taken. The fall animation runs only if lives remain; at
	/// zero, LostLife has already chosen the revive offer or death.
	/// </summary>
	public void Fall() {
		GamePlay.Instance.Control.isEnabled = false;
		LostLife ();
		if (GameData.Instance.Lifes > 0) {
			FallAnimation ();
		}
	}


	/// <summary>
	/// In a store level, any object on the target cell is interacted with instead of the player
	/// moving onto it. Otherwise the base step runs and GameData gets the new cell.
	/// </summary>
	protected override void MakeStep (Direction direction, int newRow, int newCol) {
		Level level = GamePlay.Instance.Level;
		if (level.isStore) {
            List<AbstractObject> objects = level.GetObjectList (newRow, newCol);
			if (objects.Count != 0) {
				InteractWithObjects (newRow, newCol);
				return;
			}
		}
		
		base.MakeStep (direction, newRow, newCol);
		GameData.Instance.PlayerRow = newRow;
		GameData.Instance.PlayerCol = newCol;
	}


	/// <summary>
	/// The blood sprite is created transparent, 25 units above the player, with z -0.01 so it draws
	/// in front.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		Type = AbstractObject.ObjectType.Player;

		AnimationTime = 0.25f;

		_directionsQueue = new Queue<Direction>();

		_bloodSprite = new GameObject("blood").AddComponent<KSprite>();
		_bloodSprite.Load("Atlases/Characters Data/Characters", _bloodSpriteName + 0);
		_bloodSprite.transform.parent = transform;
		_bloodSprite.Position = new Vector3(0, 25, -0.01f);
		_bloodSprite.Color = Palette.Transparent;
	}


	/// <summary>
	/// Returns false in the store. Bomb and Trap are only prepared here. Rainbow always reports
	/// true. Freeze and safe zone report whether they could be applied, and unknown types report
	/// true.
	/// </summary>
	public bool BoosterUsed (ObjectType type) {
		if (GamePlay.Instance.isStore) {
			return false;
		}

		switch (type) {
		case ObjectType.Bomb:
		case ObjectType.Trap:
			return PrepareBooster(type);
		case ObjectType.Rainbow:
			UseColorBomb();
			break;
		case ObjectType.FreezBomb:
			return UseFreezBomb();
		case ObjectType.SafeZone:
			return UseSafeZone();
		default: break;
		}

		return true;
	}


	private void UseColorBomb() {
		Level level = GamePlay.Instance.Level;
		SoundManager.Instance.PlaySfx("Audio/Sfx/rainbow");

		// Covers the 5x5 square around the player without its four corners (21 cells), clipped to
		// the grid. For example, at (0,0) it covers rows and columns 0 to 2 except (2,2), giving 8
		// cells. Base tiles become target tiles and fade to the target color.
		for (int i = Row - 2; i <= Row + 2 && i < level.RowCount; i++) {
			for (int j = Column - 2; j <= Column + 2 && j < level.ColCount; j++) {
				if (i >= 0 && j >= 0 && (i != Row - 2 || j != Column - 2 && j != Column + 2) &&
					(i != Row + 2 || j != Column - 2 && j != Column + 2)) {
					AbstractTile tile = GamePlay.Instance.Level.Tiles [i, j];
					if (tile.Type == AbstractTile.TileType.Base) {
						tile.Type = AbstractTile.TileType.Target;
						tile.RunAction (new ActionColorTo (GamePlay.Instance.Level.TargetColor, 1f));
					}
					// The bubble animation plays only on the player's own cell.
					if (i == Row && j == Column) {
						Vector3 pos = GamePlay.Instance.Level.Tiles [i, j].CenterPos ();
						StartCoroutine (PaintAnimation (pos));
					}
				}
			}
		}
        GamePlay.Instance.Level.CheckPassLayer();
    }


	/// <summary>
	/// Shows ten rainbow frames at 0.1 s each, 80 units above the tile and parented to the level,
	/// then destroys the sprite.
	/// </summary>
	private IEnumerator PaintAnimation (Vector3 _pos) {
		KSprite _bubbles = new GameObject("bubbles").AddComponent<KSprite>();
        _bubbles.Load("Atlases/Animation Data/Animation", "rainbow_1");
        _bubbles.Position = _pos + new Vector3(0, 80, -10);
        _bubbles.transform.parent = GamePlay.Instance.Level.transform;
        _bubbles.Scale = new Vector3(1.2f, 1.2f, 1);
		for (int i = 1; i <= 10; i++) {
			_bubbles.SpriteName = "rainbow_" + i;
			yield return new WaitForSeconds(0.1f);
		}

		Destroy(_bubbles.gameObject);
    }


	/// <summary>
	/// Returns false without effect while the game is already frozen.
	/// </summary>
	private bool UseFreezBomb() {
		if (!GamePlay.Instance.IsFreezed) {
			SoundManager.Instance.PlaySfx("Audio/Sfx/bonus_cold");
			GamePlay.Instance.Freeze (true);
			return true;
		}
		return false;
	}


	/// <summary>
	/// Refused on a cell with a teleport or an active safe zone. The zone sits half a DeltaX left
	/// of the tile center, just behind the player in z. Cracks, spikes and traps on the cell are
	/// destroyed before the zone is registered.
	/// </summary>
	private bool UseSafeZone() {
		Level level = GamePlay.Instance.Level;
		if (level.GetObjByType(Row, Column, ObjectType.Teleport).Count == 0 &&
			level.GetObjByType(Row, Column, ObjectType.ActivatedSafeZone).Count == 0)
		{
			GameObject _safeZoneGO = new GameObject("safe_zone");
			AbstractObject _safeZone = _safeZoneGO.AddComponent<SafeZone>();
			_safeZone.transform.parent = level.transform;
			Vector3 pos = level.Tiles[Row, Column].CenterPos() - new Vector2(GamePlay.Instance.DeltaX / 2, 0);
			pos.z = Help.GetCharacterPositionZ(Row, Column) + 0.001f;
			_safeZone.Position = pos;
			_safeZone.Row = Row;
			_safeZone.Column = Column;

			var objList = level.GetObjectList (Row, Column);
			for (int i = 0; i < objList.Count; i++) {
				var type = objList [i].Type;
				if (type == ObjectType.Crack || type == ObjectType.SteppedCrack || type == ObjectType.Spikes ||
					type == ObjectType.ButtonTrap || type == ObjectType.ActivatedTrap) {
					Destroy (objList [i].gameObject);
				}
			}
			level.AddObject(Row, Column, _safeZone);
			level.ObjectsList.Add (_safeZone);
			return true;
		}
		return false;
	}


	/// <summary>
	/// Only one booster can wait at a time. The object is created on the player's cell; bomb z
	/// -0.01 draws in front, trap z +0.02 behind. It is not added to the level lists here, but only
	/// in ActivateBooster once the player steps away.
	/// </summary>
	private bool PrepareBooster (ObjectType type) {
		if (_boosterToPut != null) {
			GamePlay.Instance.ShowWarning("Already trying to put booster");
			return false;
		}

		Level level = GamePlay.Instance.Level;
		if (type == ObjectType.Bomb && Bomb.CanBePutOn(Row, Column) || 
            type == ObjectType.Trap && Trap.CanBePutOn(Row, Column)) {
			GameObject go = new GameObject (type.ToString());
			AbstractObject _obj = null;
			
			Vector2 cell = level.Tiles[Row, Column].CenterPos();
			Vector3 _pos = new Vector3(cell.x, cell.y, Help.GetCharacterPositionZ(Row, Column));

			switch (type) {
			case ObjectType.Bomb:
				_obj = go.AddComponent<Bomb>();
				_pos += new Vector3 (0f, 0f, -0.01f);
				break;
			case ObjectType.Trap:
				_obj = go.AddComponent<Trap>();
				_pos += new Vector3 (0f, 0f, 0.02f);
				break;
			default:
				break;
			}
			_obj.transform.parent = level.transform;
            _obj.Position = _pos;
			_obj.Row = Row;
			_obj.Column = Column;

			_boosterToPut = (_obj as PutableBooster);
			return true;
		} else {
			GamePlay.Instance.ShowWarning("Try another place");
			return false;
		}
	}


	/// <summary>
	/// Activates the pending booster, registers it on the cell just left, and clears the slot so
	/// another can be prepared.
	/// </summary>
	private void ActivateBooster() {
		_boosterToPut.Activate ();
		Level level = GamePlay.Instance.Level;
		level.AddObject (_prevRow, _prevColumn, _boosterToPut);
		level.ObjectsList.Add(_boosterToPut);
		_boosterToPut = null;
	}


	/// <summary>
	/// lastDirection is also used by the sword attack and when the body turns after a fall.
	/// </summary>
	public void TurnTo(Direction direction) {
		Body.Turn(direction);
		lastDirection = direction;
	}
    
}

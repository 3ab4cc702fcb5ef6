/*
 * A bomb that is placed on the board, burns for a while and then blows up the area around it. Once
 * activated, Update counts time in 0.15 s ticks. Each tick calls Burn or Explode and then shows
 * the current frame. Burn loops frames 1 to 3 and starts a floating countdown label on its first
 * wrap. It switches to exploding after about 2.7 s, and a CannonBall hit switches at once. Explode
 * plays the blast at frame 5, kills at frame 7, and fades and destroys the object after the last
 * frame; OnDestroy then takes it off the level. CanBePutOn is the static placement check.
 */
using UnityEngine;
using Alpha;

public class Bomb : PutableBooster 
{
    private float _time;
    private float _burnTime;
    /// <summary>
    /// This is one animation tick in seconds. Burning and exploding each advance one frame per
    /// tick.
    /// </summary>
    private float _timeUnit = .15f;
	private bool isExploding = false;
	/// <summary>
	/// This is the number the countdown label shows: 3, then 2, then 1.
	/// </summary>
	private int _timer = 3;

    private KText _timerLabel;
    private readonly string[] _frames = new string[]
    {
        "bomb_0", "bomb_1", "bomb_2", "bomb_3", "bomb_4", "bomb_5", "bomb_6",
        "bomb_7", "bomb_8", "bomb_9", "bomb_10", "bomb_11", "bomb_12", "bomb_13"
    };

    private int _currentFrame;

    override public void InteractWith(AbstractObject obj)
    {
        if (obj is CannonBall)
        {
            isExploding = true;
        }
    }

    override public void Activate()
    {
        base.Activate();
        SoundManager.Instance.PlaySfx("Audio/Sfx/bomb_setup", false);
    }

	virtual protected void Awake()
	{
        Type = ObjectType.ActivatedBomb;
	    // The sprite starts 40 units above this resting position and slightly in front of it in z.
	    _objectActivePosition = new Vector3(-5.5f, 149, -.05f);
        _object = new GameObject("_bomb").AddComponent<KSprite>();
		_object.transform.parent = transform;
		_object.Position = _objectActivePosition + new Vector3(0f, 40f, -.1f);
		_object.Load("Atlases/Animation Data/Animation", "bomb_0");

        _shadow = new GameObject("_shadow").AddComponent<KSprite>();
        _shadow.transform.parent = transform;
        _shadow.Position = new Vector3(0, 0, .01f);
        _shadow.Load("Atlases/Objects Data/Objects", "shadow_round");
	}

	protected void Update()
	{
		if (!isActivated)
		{
			return;
		}
		
		_time += Time.deltaTime;
		if (_time > _timeUnit)
		{
			// Subtracting one unit instead of resetting to zero keeps the leftover time, so ticks
			// stay on a 0.15 s grid even when frame times are uneven.
			_time -= _timeUnit;
			if (isExploding)
			{
                Explode();
			}
			else
			{
				Burn();
			}
		    // Explode keeps incrementing past the last index (14 frames, indices 0 to 13) while
		    // the fade runs, so this guard stops an out-of-range read.
		    if (_currentFrame < _frames.Length)
		    {
                _object.SpriteName = _frames[_currentFrame];
		    }
		}
	}

	void Burn()
	{
		++_currentFrame;
		// Burning shows frames 1, 2, 3 and then back to 1. The first wrap comes on the fourth
		// tick, about 0.6 s after activation, and that is when the countdown label appears.
		if (_currentFrame > 3)
		{
			_currentFrame = 1;
            if (_timerLabel == null)
            {
                StartTimer();
            }
		}
		_burnTime += _timeUnit;
		// Burn time grows by 0.15 per tick, so the limit is passed after about 18 or 19 ticks,
		// depending on float rounding.
		if (_burnTime > 2.7f)
		{
			isExploding = true;
		}
	}

    void Explode()
    {
        ++_currentFrame;
        // After frame 13, every further tick starts the fade, delay and destroy sequence.
        if (_currentFrame >= _frames.Length)
        {
            _object.RunAction(new ActionSequence(new ActionOpacityTo(0f, _timeUnit),
                new ActionDelay(_timeUnit),
                new ActionDestroy(gameObject)
                )
            );
        }

        // Frame 5 is the blast. Sound, shake and flash all happen on it.
        if (_currentFrame == 5)
        {
            SoundManager.Instance.PlaySfx("Audio/Sfx/bomb_explode", false);
        }
		if (_currentFrame == 5)
        {
			// Moving the sprite 30 units forward in z brings the blast in front. The fire overlay
			// goes to full opacity in 0.1 s and then fades out over 1 s.
			_object.Position += new Vector3(0, 0, -30);
			GamePlay.Instance.ShakeIt();
			GamePlay.Instance._fire_screen.RunAction
			(
				new ActionSequence(new ActionOpacityTo(1f, .1f), new ActionOpacityTo(0f, 1f))
			);
		}
		// Damage lands two ticks after the blast, at frame 7. The shadow becomes a scorch mark and
		// any countdown label is removed.
		if (_currentFrame == 7)
        {
            _shadow.Position = _object.Position + new Vector3(0, 0, 3.01f);
            _shadow.Load("Atlases/Animation Data/Animation", "bomb_mark");
            KillAll();
            if (_timerLabel != null)
            {
                _timerLabel.StopAllActions();
                Destroy(_timerLabel.gameObject);
            }
        }
    }

    void StartTimer()
    {
        _timerLabel = new GameObject("_timer").AddComponent<KText>();
        _timerLabel.transform.parent = transform;
        _timerLabel.transform.localPosition = new Vector3(0, 30, -.1f);
        _timerLabel.FontPath = "Fonts/MACHIN-3"; 
        _timerLabel.FontSize = 35;
        _timerLabel.SpacingX = -1;
        _timerLabel.Color = Color.white;
		_timerLabel.Text = _timer.ToString();
        _timerLabel.Load();
		
        // The label rises from y 30 to 130 while fading over 0.8 s, three times. After each rise,
        // the callback goes 3 to 2 to 1 with a tick sound, and on the third pass it hides the
        // label, so the countdown lasts about 2.4 s.
        _timerLabel.RunAction
        (new ActionRepeat
            (new ActionSequence
                (new ActionUnion
                    (new ActionPositionTo(new Vector3(0, 130, -.1f), .8f), 
                    new ActionOpacityTo(0, .8f)
                    ),
                new ActionCallFunc((_x) =>
                    {
                        if (_timer > 1)
                        {
                            _timer--;
                            _timerLabel.Position = new Vector3(0, 30, -.1f);
                            _timerLabel.Color = Color.white;
                            _timerLabel.Text = _timer.ToString();
							SoundManager.Instance.PlaySfx("Audio/Sfx/bomb_timer", false); 
                        }
                        else
                        {
                            _timerLabel.Color = Palette.Transparent;
                        }
                    }
                    )
                ),
            3)
        );
    }

    void KillAll()
    {
        Level level = GamePlay.Instance.Level;

        // This scans the 5×5 square around the bomb. The loop bounds stop at RowCount and
        // ColCount, and the check below skips negative indices.
        for (int r = Row - 2; r <= Row + 2 && r < level.RowCount; r++)
            for (int c = Column - 2; c <= Column + 2 && c < level.ColCount; c++)
            {
                // The four corners of the 5×5 square are excluded, which leaves up to 21 cells
                // where bots die.
                if ((r >= 0 && c >= 0) && 
                    !(r == Row - 2 && (c == Column - 2 || c == Column + 2))
                    && !(r == Row + 2 && (c == Column - 2 || c == Column + 2))
                    )
                {
                    var Bots = level.GetBotList(r, c);
                    foreach (var bot in Bots)
                        (bot as Bot).Die();
                    // The player loses a life only inside the inner 3×3, where the distance is
                    // under 2 on both axes. That is a smaller reach than the one for bots.
                    if (Mathf.Abs(Row - r) < 2 && Mathf.Abs(Column - c) < 2 && GamePlay.Instance.Player.Row == r && GamePlay.Instance.Player.Column == c)
                    {
                        GamePlay.Instance.Player.LostLife();
                    }
                }
            }
    }

    override protected void OnDestroy()
    {
        base.OnDestroy();
        // When no GamePlay instance exists, the level cleanup is skipped. Otherwise the bomb is
        // removed from both the object list and its grid cell.
        if (GamePlay.Instance != null)
        {
            GamePlay.Instance.Level.ObjectsList.Remove(this);
            GamePlay.Instance.Level.RemoveObject(Row, Column, this);
        }
    }

    static public bool CanBePutOn(int row, int col)
    {
        Level level = GamePlay.Instance.Level;
        // Placement is refused off the grid, on empty, cannon or pitfall tiles, or on a cell that
        // already holds an active bomb or trap, a teleport, any bot, a freeze bomb or a crack.
        if (level == null || row < 0 || row >= level.RowCount || col < 0 || col >= level.ColCount || level.Tiles[row, col] is EmptyTile || level.Tiles[row, col] is CannonTile || level.Tiles[row, col] is PitfallTile || level.GetObjByType(row, col, ObjectType.ActivatedBomb).Count > 0 || level.GetObjByType(row, col, ObjectType.ActivatedTrap).Count > 0 || level.GetObjByType(row, col, ObjectType.Teleport).Count > 0 || level.GetObjByType(row, col, ObjectType.Bot).Count > 0 || level.GetObjByType(row, col, ObjectType.DiagonalBot).Count > 0 || level.GetObjByType(row, col, ObjectType.FreezBomb).Count > 0 || level.GetObjByType(row, col, ObjectType.Crack).Count > 0)
        {
            return false;
        }
        return true;
    }
}

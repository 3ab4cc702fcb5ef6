/*
 * A scripted rescue level. After loading, it disables player control and waits 0.3 s. Update then
 * moves the princess and the player one step each every _jumpTime seconds, twice. On the third
 * tick it starts LoveAnimation, which brings the two characters together, animates a heart sprite,
 * places Heart pickups, returns the characters, re-enables control and turns a fixed tile into a
 * door. The step counter keeps rising after that, so only ticks 0, 1 and 2 have any effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Represents princess level
/// </summary>
internal class PrincessLevel : Level
{
    private Princess _princess;
    private Player _player;
    private bool isLoaded;
    private float _jumpTime = 0.45f;
    private int _stepCount;
	
	public PrincessLevel() : base()
	{
	
	}
	
	/// <summary>
	/// Load data and animates princess and player
	/// </summary>
    public override void Load(DataTreeNode _data)
    {
        base.Load(_data);
        // The level data must contain a Princess object, because the next line uses the result of
        // Find directly.
        _princess = (Princess)ObjectsList.Find(x => x.Type == AbstractObject.ObjectType.Princess);
        _player = GamePlay.Instance.Player;
        _princess.IsActive = true;
        GamePlay.Instance.Control.isEnabled = false;
        // Update does nothing until this delayed callback sets isLoaded.
        RunAction(new Alpha.ActionSequence(new Alpha.ActionDelay(0.3f), new Alpha.ActionCallFunc(x => { isLoaded = true; } )));
    }

    /// <summary>
    /// Animation of getting princess from the castle
    /// </summary>
    public override void Update()
    {
        if (!isLoaded)
            return;
        // Subtracting _jumpTime instead of resetting the timer keeps the remainder. For example,
        // after 1.0 s in total two ticks have fired, at 0.45 s and 0.9 s, and 0.1 s carries over.
        _stepTime += Time.deltaTime;
        if (_stepTime >= _jumpTime)
        {
            _stepTime -= _jumpTime;
            if (_stepCount < 2)
            {
                _princess.Move();
                _player.Move(Direction.Up);
            }
            if (_stepCount == 2)
            {
                StartCoroutine(LoveAnimation());
                _princess.IsActive = false;
            }
            _stepCount++;
        }
    }

    /// <summary>
    /// Load love animation
    /// </summary>
    private IEnumerator LoveAnimation()
    {
        Vector3 _playersPos = _player.Position;
        Vector3 _princesssPos = _princess.Position;
        // The characters meet 5 units right of and 50 units above the player, placed on opposite
        // sides by _delta. For a player at (100,200,z), the player goes to (100,245,z-0.01) and
        // the princess to (110,255,z+0.01).
        Vector3 _reunionPos = _playersPos + new Vector3(5, 50, 0);
        Vector3 _delta = new Vector3(5, 5, 0.01f);
        _player.Body.MakeStep(Direction.Up, _jumpTime);
        _player.RunAction(new Alpha.ActionPositionTo(_reunionPos - _delta, _jumpTime));
        _princess.Body.MakeStep(Direction.Down, _jumpTime);
        _princess.RunAction(new Alpha.ActionPositionTo(_reunionPos + _delta, _jumpTime));
        yield return new WaitForSeconds(_jumpTime);
        SoundManager.Instance.PlaySfx("Audio/Sfx/princess", false);
        KSprite _love = new GameObject("_love").AddComponent<KSprite>();
        _love.transform.parent = this.transform;
        _love.Load("Atlases/Dialogs Data/Dialogs", "LIFE");
        _love.Position = _reunionPos + new Vector3(0, 0, -5);
        _love.Scale = new Vector3(0.3f, 0.3f, 1);
        _love.RunAction(new Alpha.ActionSequence(
            new Alpha.ActionScaleTo(1f, 0.5f),
            new Alpha.ActionRepeat(
                new Alpha.ActionSequence(
                    new Alpha.ActionRotateTo(new Vector3(0, 0, 20), 0.2f),
                    new Alpha.ActionRotateTo(new Vector3(0, 0, -20), 0.2f)),
                3),
            new Alpha.ActionRotateTo(new Vector3(0, 0, 0), 0.2f)));
        // The heart's scale and wobble take 0.5 + 3 × 0.4 + 0.2 = 1.9 s, which ends inside this 2
        // s wait.
        yield return new WaitForSeconds(2f);
        _love.Load("Atlases/Animation Data/Animation", "hearts_0");
        // Steps through hearts_0 to hearts_5 at 0.1 s per frame.
        for (int i = 0; i < 6; i ++)
        {
            _love.SpriteName = "hearts_" + i;
            yield return new WaitForSeconds(0.1f);
        }

        CreateHarts();
        _love.RunAction(new Alpha.ActionSequence(new Alpha.ActionOpacityTo(0, 0.2f), new Alpha.ActionDestroy(_love.gameObject)));
        // Both characters return to the positions saved before the reunion in half a jump time.
        _player.RunAction(new Alpha.ActionPositionTo(_playersPos, _jumpTime / 2));
        _princess.RunAction(new Alpha.ActionPositionTo(_princesssPos, _jumpTime / 2));
        GamePlay.Instance.Control.isEnabled = true;
        ActivateLift();
    }

    /// <summary>
    /// Activates lift (from level to the main map)
    /// </summary>
    protected override void ActivateLift()
    {
        // Replaces the tile at row 5, column 3 with a door at the same position and stores it back
        // in Tiles, so later lookups see the door.
        int _rowIndex = 5;
        int _colIndex = 3;
        Vector3 _pos = Tiles[_rowIndex, _colIndex].Position;
        Destroy(Tiles[_rowIndex, _colIndex].gameObject);
        Tiles[_rowIndex, _colIndex] = CreateDoorTile(_rowIndex, _colIndex, true);
        Tiles[_rowIndex, _colIndex].Position = _pos;
        StartCoroutine((Tiles[_rowIndex, _colIndex] as DoorTile).AppearAnimation());
    }

    /// <summary>
    /// Create collectable objects
    /// </summary>
    private void CreateHarts()
    {
        // Six fixed cells, one in each row from 0 to 5.
        var _heartsPositions = new List<KeyValuePair<int, int>>();
        _heartsPositions.Add(new KeyValuePair<int, int>(0, 2));
        _heartsPositions.Add(new KeyValuePair<int, int>(1, 6));
        _heartsPositions.Add(new KeyValuePair<int, int>(2, 1));
        _heartsPositions.Add(new KeyValuePair<int, int>(3, 5));
        _heartsPositions.Add(new KeyValuePair<int, int>(4, 0));
        _heartsPositions.Add(new KeyValuePair<int, int>(5, 4));
        foreach (var _value in _heartsPositions)
            CreateObject(AbstractObject.ObjectType.Heart, _value.Key, _value.Value);
    }
}

/*
 * Spikes that cycle up and down on their own and cost the player a life while raised. Update steps
 * through the frame table every 0.12 s, holds the down and up frames longer, and sets isDangerous.
 * InteractWith checks isDangerous for players who step on while the spikes are up.
 */
using UnityEngine;

public class Spikes : StaticObject
{
    private readonly string[] _frames = new string[] {
        "spike_0",
        "spike_1",
        "spike_2",
        "spike_1"
    };

    private float _frameTime = 0.0f;
    private float _animationTime = 0.12f;
    private int _currentFrame = 0;
    private int standFrameCount = 0;

    private bool isDangerous;

    private tk2dSprite sprite;
    private tk2dSpriteCollectionData spriteCollection;

    void Awake()
    {
        Type = ObjectType.Spikes;

        spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");

        sprite = gameObject.AddComponent<tk2dSprite>();
        sprite.SetSprite(spriteCollection, _frames[_currentFrame]);
    }

    void Update()
    {
        // While the game is frozen, the spikes stop only once they are down, so a cycle already
        // under way finishes.
        if (GamePlay.Instance.IsFreezed && _currentFrame == 0)
        {
            return;
        }

        if (GamePlay.Instance.OnPause == false)
        {
            _frameTime += Time.deltaTime;
            if (_frameTime >= _animationTime)
            {
                _frameTime -= _animationTime;

                // Frames 0 and 2 are held for nine ticks (about 1.08 s) and frames 1 and 3 for one
                // tick, so a full cycle is 20 ticks, or 2.4 s.
                if (_currentFrame == 0 || _currentFrame == 2)
                {
                    standFrameCount++;

                    if (standFrameCount < 9)
                    {
                        return;
                    }

                    standFrameCount = 0;
                }


                if (++_currentFrame >= _frames.Length)
                {
                    _currentFrame = 0;
                }
                sprite.SetSprite(_frames[_currentFrame]);

                switch (_currentFrame)
                {
                    case 0:
                        isDangerous = false;
                        break;
                    case 1:
                        SoundManager.Instance.PlaySfx("Audio/Sfx/spikes_show");
                        break;
                    case 2:
                        // A player already on the tile when the spikes rise is hit once and
                        // isDangerous stays false, so it is not hit again. Otherwise the tile
                        // stays dangerous through frame 3 until the spikes are down.
                        var objs = GamePlay.Instance.Level.GetObjByType(Row, Column, ObjectType.Player);
                        if (objs.Count == 1)
                        {
                            (objs[0] as Player).LostLife();
                            isDangerous = false;
                        }
                        else
                        {
                            isDangerous = true;
                        }
                        break;
                    case 3:
                        SoundManager.Instance.PlaySfx("Audio/Sfx/spikes_hide");
                        break;
                }
            }
        }
    }

    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Player && isDangerous)
        {
            (obj as Player).LostLife();
        }
    }
}

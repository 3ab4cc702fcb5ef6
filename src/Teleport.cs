/*
 * A teleport pad linked to a target pad through SetTargetTeleport. A player or bot that touches a
 * linked pad loses control, fades out with a light flash and is removed from the level here. It is
 * then placed, faded in and added to the level at the target, where control returns after the
 * appear delay. Cannon balls and unlinked pads are ignored.
 */
using Alpha;
using UnityEngine;

public class Teleport : StaticObject
{
    private float _disappearTime = 0.5f;
    private float _appearTime = 0.5f;
    private tk2dSpriteCollectionData data;
    private tk2dSprite _sprite;
    private KSprite _light;
    private Teleport _targetTeleport;

    /// <summary>
    /// The light sprite is created on first use, as a child 35 units above the pad.
    /// </summary>
    private KSprite Light
    {
        get
        {
            if (_light == null)
            {
                _light = new GameObject("light").AddComponent<KSprite>();
                _light.Load("Atlases/Objects Data/Objects", "light");
                _light.transform.parent = transform;
                _light.transform.localPosition = new Vector3(0, 35f, -0.1f);
            }
            return _light;
        }
    }

    void Awake()
    {
        Type = ObjectType.Teleport;
        data = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(data, "teleport");
        _sprite.scale = new Vector3(1.3f, 1.3f, 0.0f);
    }
  
    public void SetTargetTeleport(Teleport target)
    {
        _targetTeleport = target;
    }

    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Player || (obj is Bot && !(obj is CannonBall)))
        {
            if (_targetTeleport != null)
            {
                // Control stays off for a player, and a bot stays frozen, until the target pad's
                // Appear finishes.
                if (obj is Player)
                {
                    GamePlay.Instance.Control.isEnabled = false;
                    (obj as Player).IsDoneAllActions = false;
                }
                if (obj is Bot)
                {
                    (obj as Bot).Freeze(true);
                }
                Disappear(obj);
            }
        }
    }

    void Disappear(AbstractObject obj)
    {
        if (obj == null)
        {
            return;
        }
        SoundManager.Instance.PlaySfx("Audio/Sfx/teleport_out");
        var disappearTime = _disappearTime;
        // Timeline with the 0.5 s default: wait for the mover's animation, remove it from its
        // cell, fade the light in over 0.25 s, fade light and object out over 0.25 s, then hand
        // the object to the target.
        RunAction(new ActionSequence(
            new ActionDelay(((MovingObject)obj).AnimationTime),
            new ActionCallFunc(delegate(IActionTarget _x)
            {
                if (obj == null)
                {
                    return;
                }
                Light.Color = Palette.Transparent;
                // The object is off the level from this removal until the target's Appear adds it
                // back.
                GamePlay.Instance.Level.RemoveObject(obj.Row, obj.Column, obj);
            }),
            new ActionCallFunc(delegate(IActionTarget _x)
            {
                Light.RunAction(new ActionOpacityTo(1, disappearTime / 2));
            }),
            new ActionDelay(disappearTime / 2),
            new ActionCallFunc(delegate(IActionTarget _x)
            {
                if (obj == null)
                {
                    return;
                }
                Light.RunAction(new ActionOpacityTo(0, disappearTime / 2));
                obj.RunAction(new ActionOpacityTo(0, disappearTime / 2));
            }),
             new ActionDelay(disappearTime / 2),
            new ActionCallFunc(delegate(IActionTarget _x)
            {
                _targetTeleport.Appear(obj);
            })));
    }

    void Appear(AbstractObject obj)
    {
        if (obj == null)
        {
            return;
        }
        SoundManager.Instance.PlaySfx("Audio/Sfx/teleport_in");

        // Appear runs on the target pad, so Position, Row and Column here are the target's, and
        // the player's stored row and column are updated to match.
        obj.Position = Position + new Vector3(0f, 30f, -0.1f);
        obj.Row = Row;
        obj.Column = Column;
        if (obj is Player)
        {
            GameData.Instance.PlayerRow = Row;
            GameData.Instance.PlayerCol = Column;
        }
        Light.Color = Palette.Transparent;
        Light.RunAction(new ActionOpacityTo(1, 0.5f));
        obj.RunAction(new ActionOpacityTo(1, 0.5f));
        GamePlay.Instance.Level.AddObject(Row, Column, obj);
        // After _appearTime the light fades out and the mover is released. A player also interacts
        // with the landing tile and has its direction queue cleared before control returns.
        RunAction(new ActionSequence(
            new ActionDelay(_appearTime),
            new ActionCallFunc(delegate(IActionTarget _x)
                {
                    Light.RunAction(new ActionOpacityTo(0, _appearTime));
                    if (obj is Bot)
                    {
                        (obj as Bot).Freeze(false);
                    }
                    else
                    {
                        (obj as Player).InteractWithTile();
                        (obj as Player).IsDoneAllActions = true;
                        (obj as Player).ResetDirectionQueue();

                        GamePlay.Instance.Level.CheckPassLayer();
                        GamePlay.Instance.Control.isEnabled = true;
                    }
                })));        
    }
}

/*
 * A base for placeable boosters. Activate marks the booster active, drops its sprite to
 * _objectActivePosition, hops it 8 units up and settles it back, so subclasses must create _object
 * first.
 */
using Alpha;
using UnityEngine;

public abstract class PutableBooster : StaticObject
{
    protected bool isActivated;

    protected KSprite _object;
    protected KSprite _shadow;

    protected Vector3 _objectActivePosition = new Vector3();

    public virtual void Activate()
    {
        isActivated = true;
        _object.RunAction(new ActionSequence(
                    new ActionPositionTo(_objectActivePosition, 0.2f),
                    new ActionPositionBy(new Vector3(0, 8, 0), 0.2f),
                    new ActionPositionTo(_objectActivePosition, 0.15f)
                ));
    }
}

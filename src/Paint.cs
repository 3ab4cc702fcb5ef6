/*
 * A slug trail left on a tile that costs the player a life on contact and removes itself over
 * time. 2.5 s after it appears, it fades to 0.1 opacity over 2 s and is then destroyed.
 */
using Alpha;
using UnityEngine;

public class Paint : StaticObject
{
    private float _lifeTime = 0;
    private KSprite _sprite;

    protected virtual void Awake()
    {
        Type = ObjectType.Paint;
        _sprite = new GameObject("_paint").AddComponent<KSprite>();
        _sprite.transform.parent = transform;
        _sprite.Load("Atlases/Characters Data/Characters", "slug_trace");
        _sprite.Position = new Vector3(0, 5, -0.1f);
    }

    protected virtual void Update()
    {
        _lifeTime += Time.deltaTime;
        if (_lifeTime >= 2.5f)
        {
            _lifeTime -= 2.5f;
            _sprite.RunAction(new ActionSequence(new ActionOpacityTo(0.1f, 2.0f), new ActionDestroy(gameObject)));
        }
    }

    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Player)
        {
            (obj as Player).LostLife();
        }
    }

    public override Color Color 
    { 
        get
        {
            return _color;
        }
        set
        {
            // Tints go to the child sprite built in Awake, so this setter needs Awake to have run.
            _color = value;
            _sprite.Color = value;
        }
    }
}

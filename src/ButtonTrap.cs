/*
 * A floor button that drops a block onto its own tile. A player stepping on it arms it after the
 * player's move animation, and Update then runs a timed cycle: one second armed, then the fall,
 * then a reset to idle. _isTriggered and _isRefractaire together hold that cycle's state, and
 * while either is set further presses are ignored.
 */
using Alpha;
using UnityEngine;

public class ButtonTrap : StaticObject
{
    private tk2dSpriteCollectionData _spriteCollection;
    private tk2dSprite _sprite;

    private bool _isTriggered;
    private float _triggerTime;
    private bool _isRefractaire;
    private Block _block;

    private float _fallTime = 0.35f;
    private string _activeSprite = "trigger_active";
    private string _inactiveSprite = "trigger_inactive";

    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Player && !_isTriggered && !_isRefractaire && !GamePlay.Instance.IsFreezed)
        {
            // The state change waits for the mover's AnimationTime, so the button shows as pressed
            // only once the player's move animation has run.
            RunAction(new ActionSequence(
                new ActionDelay(((MovingObject)obj).AnimationTime),
                new ActionCallFunc(delegate(IActionTarget _x) { _isTriggered = true; _sprite.SetSprite(_spriteCollection, _activeSprite); _sprite.color = Palette.Gray; })));
        }
    }

    void Awake()
    {
        Type = ObjectType.ButtonTrap;
        _spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");
        _sprite = gameObject.AddComponent<tk2dSprite>();
        _sprite.SetSprite(_spriteCollection, _inactiveSprite);
        _sprite.scale = new Vector3(1.3f, 1.3f, 0.0f);

        // The block is a child placed slightly nearer the camera (z -0.001), so it draws over the
        // button.
        _block = new GameObject("block").AddComponent<Block>();
        _block.transform.parent = transform;
        _block.Position = new Vector3(0, 0, -0.001f);
    }

    protected void Update()
    {
        if (_isTriggered)
        {
            _triggerTime += Time.deltaTime;
            // Example: when _triggerTime reaches 1.02 the block falls over 0.35 s and 0.02 carries
            // over. Once the count passes 0.35, the button turns white and idle again.
            if (_triggerTime > 1.0f && !_isRefractaire)
            {
                _block.Fall(Row, Column, _fallTime);
                _isRefractaire = true;
                _triggerTime -= 1.0f;
            }
            else if (_isRefractaire && _triggerTime > _fallTime)
            {
                _sprite.color = Color.white;
                _isTriggered = false;
                _sprite.SetSprite(_spriteCollection, _inactiveSprite);
                _isRefractaire = false;
                _triggerTime -= _fallTime;
            }
        }
    }
}

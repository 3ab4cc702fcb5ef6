/*
 * A placed trap that catches bots. Awake builds the trap sprite above its resting spot, a hidden
 * bang sprite and a shadow, and Activate drops the trap into place with a sound. Once active, any
 * bot that touches it is killed during a jump animation. CanBePutOn decides where a trap may be
 * placed.
 */
using Alpha;
using UnityEngine;

public class Trap : PutableBooster
{
    private KSprite _bang;

    private float _catchTime = 0.4f;
    private float _jumpHeight = 70;
    private float _smallJumpHeight = 5;
    private string _openedTrap = "trap_0";
    private string _closedTrap = "trap_1";

    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Bot)
        {

            // An inactive trap lets bots pass.
            if (isActivated)
            {
                // Three sequences run together over a 0.4 s catch. The trap jumps 70 units up,
                // kills the bot at the top, lands after 0.2 s, then makes a 5-unit hop of about
                // 0.11 s each way.
                var position = _objectActivePosition;
                _object.RunAction(new ActionSequence(
                    new ActionPositionTo(position + new Vector3(0.0f, _jumpHeight, -1) , _catchTime / 2),
                    new ActionCallFunc(delegate(IActionTarget _x)
                        {
                            if (obj != null)
                            {
                                (obj as Bot).Die();
                            }
                        }),
                    new ActionPositionTo(position, _catchTime / 2),
                    new ActionPositionTo(position + new Vector3(0.0f, _smallJumpHeight, 0), _catchTime / 3.5f),
                    new ActionPositionTo(position, _catchTime / 3.5f)
                    ));

                // The jaws close after about 0.067 s with a sound, the bang shows and fades over
                // 0.1 s, and the jaws reopen about 0.27 s in.
                _object.RunAction(new ActionSequence(
                    new ActionDelay(_catchTime / 6),
                    new ActionCallFunc(delegate(IActionTarget _x) {
                        _object.SpriteName = _closedTrap;
                        SoundManager.Instance.PlaySfx("Audio/Sfx/trap_trigger");
                    }),
                    new ActionDelay(_catchTime / 4),
                    new ActionCallFunc(delegate(IActionTarget _x) 
                        { 
                            _bang.Color = Color.white; 
                            _bang.RunAction(new ActionOpacityTo(0.0f, _catchTime / 4));
                        }),
                    new ActionDelay(_catchTime / 4),
                    new ActionCallFunc(delegate(IActionTarget _x) { _object.SpriteName = _openedTrap; })
                    ));

                // The shadow shrinks to 0.7 while the trap rises and grows back as it lands.
                _shadow.RunAction(new ActionSequence(
                    new ActionScaleTo(0.7f, _catchTime / 2),
                    new ActionScaleTo(1, _catchTime / 2)));
            }
        }
    }

    public override void Activate()
    {
        base.Activate();
        SoundManager.Instance.PlaySfx("Audio/Sfx/trap_set");
    }

    void Awake()
    {
        Type = AbstractObject.ObjectType.ActivatedTrap;
        _objectActivePosition = new Vector3(0, 8, -0.001f);

        _object = new GameObject("_trap").AddComponent<KSprite>();
        _object.transform.SetParent(transform);
        // Starting 40 units above and 0.1 nearer than the active position gives Activate a drop to
        // animate.
        _object.transform.localPosition = _objectActivePosition + new Vector3(0.0f, 40, -0.1f);
        _object.Load("Atlases/Objects Data/Objects", _openedTrap);

        _bang = new GameObject("_bang").AddComponent<KSprite>();
        _bang.transform.SetParent(transform);
        _bang.transform.localPosition = _object.Position + new Vector3(20.0f, _jumpHeight + _object.Size.y, -0.001f);
        _bang.Load("Atlases/Objects Data/Objects", "trap_bang");
        // The bang stays transparent until a catch. It sits 20 units right and the jump height
        // plus the trap's height up.
        _bang.Color = Palette.Transparent;

        _shadow = new GameObject("_shadow").AddComponent<KSprite>();
        _shadow.transform.SetParent(transform);
        _shadow.transform.localPosition = new Vector3(0, 0, 0.01f);
        _shadow.Load("Atlases/Objects Data/Objects", "shadow");
    }

    static public bool CanBePutOn(int row, int col)
    {
        Level level = GamePlay.Instance.Level;
        // Bounds are checked before indexing Tiles, so out-of-range cells return false, and the
        // cell must be a ColorTile.
        if (level != null && row >= 0 && row < level.RowCount && col >= 0 && col < level.ColCount && level.Tiles[row, col] is ColorTile)
        {
            // The cell must also hold none of the nine listed object types, which stops a trap
            // being placed on another trap, a bomb, a safe zone or a hazard.
            if (level.GetObjByType(row, col, AbstractObject.ObjectType.Bot).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.Crack).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.SteppedCrack).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.Teleport).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.Spikes).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.ButtonTrap).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.ActivatedTrap).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.ActivatedBomb).Count == 0 &&
                level.GetObjByType(row, col, AbstractObject.ObjectType.ActivatedSafeZone).Count == 0)
            {
                return true;
            }
        }
        return false;
    }
}

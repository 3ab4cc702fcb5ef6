/*
 * A falling-block hazard. Awake builds a block sprite parked at the top edge of the camera's
 * screen extents, with a shadow sprite under it. Fall plays a sound and drops the block while the
 * shadow grows over the same time. When the drop ends, it starts the crumble animation and then
 * hits whatever stands on the given cell. Cramble plays the remaining frames and then restores the
 * block's position, its first frame and the shadow's scale, so the same Block can fall again.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class Block : ActionWrapper
{
    private KSprite _blockSprite;
    private KSprite _shadowSprite;

    private readonly string[] _frames = new string[]
    {
        "block_0", "block_1", "block_2", "block_3", "block_4", "block_5", "block_6", "block_7"
    };

    void Awake()
    {
        var spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");
        _blockSprite = new GameObject("_block").AddComponent<KSprite>();
        _blockSprite.Load("Atlases/Objects Data/Objects", "block_0");
        _blockSprite.transform.parent = transform;
        // Placing the block at yMax keeps it at the top of the screen until Fall moves it down.
        _blockSprite.Position = new Vector3(0, SceneController.Instance.tk2dCamera.ScreenExtents.yMax, -.01f);

        _shadowSprite = new GameObject("_shadow").AddComponent<KSprite>();
        _shadowSprite.transform.parent = transform;
        _shadowSprite.Load("Atlases/Objects Data/Objects", "shadow");
    }

    public void Fall(int row, int col, float fallTime)
    {
        SoundManager.Instance.PlaySfx("Audio/Sfx/cube_destroy_v2", false);
        _blockSprite.RunAction
            (new ActionSequence
                (new ActionPositionDropTo(new Vector3(-10, -20, -0.1f), fallTime, fallTime, false),
                new ActionCallFunc((_x) =>
                    {
                        StartCoroutine(Cramble());
                        // The cell is checked only after the drop finishes, so a bot or player
                        // that left the cell during fallTime is not hit.
                        InteractWithObjects(row, col);
                    }
                    )
                )
            );
        _shadowSprite.RunAction(new ActionScaleTo(1.3f, fallTime, Axes.All));
    }

    private IEnumerator Cramble()
    {
        // The loop starts at 1 because frame 0 is the intact block already shown; seven frames at
        // 0.1 s each make the crumble last about 0.7 s.
        for (int i = 1; i < _frames.Length; i++)
        {
            _blockSprite.SpriteName = _frames[i];
            yield return new WaitForSeconds(.1f);
        }
        // Restoring the position, frame and shadow scale here lets a later Fall start from the
        // same state as Awake left it.
        _blockSprite.Position = new Vector3(0, SceneController.Instance.tk2dCamera.ScreenExtents.yMax, -.01f);
        _blockSprite.SpriteName = _frames[0];

        _shadowSprite.Scale = Vector3.one;
    }

    private void InteractWithObjects(int row, int col)
    {
        GamePlay.Instance.ShakeIt();
        Level level = GamePlay.Instance.Level;
        var bots = level.GetBotList(row, col);
        for (int i = 0; i < bots.Count; i++)
        {
            (bots[i] as Bot).Die();
        }
        var players = level.GetObjByType(row, col, AbstractObject.ObjectType.Player);
        // A life is lost only when exactly one player object is found on the cell.
        if (players.Count == 1)
        {
            (players[0] as Player).LostLife();
        }
    }
}

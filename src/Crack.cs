/*
 * A cracked floor tile that collapses after the player walks off it. Touching it starts a poll
 * that waits until the player's row or column differs from the crack's. It then turns the cell
 * into a pitfall and plays a dust-and-fade animation before the object destroys itself.
 */
using Alpha;
using UnityEngine;
using System.Collections;

public class Crack : StaticObject
{
    private KSprite _sprite;
    private string _inactiveSpriteName = "crack_0";

    protected void Awake()
    {
        Type = ObjectType.Crack;
        _sprite = gameObject.AddComponent<KSprite>();
        _sprite.Load("Atlases/Animation Data/Animation", _inactiveSpriteName);
    }

    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Player)
        {
            StartCoroutine(WaitPlayerLeaveTile());
        }
    }

    private IEnumerator WaitPlayerLeaveTile()
    {
        var player = GamePlay.Instance.Player;
        // The check runs every 0.1 s, so the pitfall can appear up to 0.1 s after the player
        // leaves.
        while(player.Row == Row && player.Column == Column)
        {
            yield return new WaitForSeconds(0.1f);
        }
        GamePlay.Instance.Level.SetPitfall(Row, Column);
        StartCoroutine(FallAnimation());
    }

    private IEnumerator FallAnimation()
    {
		SoundManager.Instance.PlaySfx("Audio/Sfx/crack_fall");
        KSprite _dust = new GameObject("_dust").AddComponent<KSprite>();
        _dust.transform.parent = transform;
        _dust.Position = new Vector3(0, 0, -0.1f);
        _dust.Load("Atlases/Objects Data/Objects", "dust_0");

        _sprite.RunAction(new ActionOpacityTo(0, 0.3f));
        // Four dust frames at 0.1 s each outlast the 0.3 s fade, so the object is destroyed about
        // 0.4 s after the fall starts.
        for (int i = 0; i < 4; ++i)
        {
            _dust.SpriteName = "dust_" + i;
            yield return new WaitForSeconds(0.1f);
        }
        Destroy(gameObject);
    }
}

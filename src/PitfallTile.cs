/*
 * Pitfall tile. Load places a pitfall sprite child, with no base mesh, and a hidden dust sprite
 * two units toward negative z from it. DustAnimation, run after Load, fades the dust in, plays
 * four dust frames at 0.1 s each and fades it out.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class PitfallTile : AbstractTile
{
	KSprite _dust;

	public PitfallTile() {}

	public override void Load()
	{
		Type = TileType.Pitfall;
		var atlas = Resources.Load<tk2dSpriteCollectionData> ("Atlases/Objects Data/Objects");

		var _tmp = new GameObject ("Object");
		_tmp.transform.SetParent (transform);
		var d = _deltax;
		_tmp.transform.localPosition = new Vector3 ((width + d) / 2 + gap, 2 * height / 3 - 8 - gap, 0);
		var _sprite = _tmp.AddComponent<tk2dSprite> ();
		_sprite.SetSprite (atlas, "pitfall");

		_dust = new GameObject ("_dust").AddComponent<KSprite> ();
		_dust.transform.parent = transform;
		_dust.Position = _sprite.transform.position + new Vector3 (0, 0, -2);
		_dust.Load ("Atlases/Objects Data/Objects", "dust_0");
		// The dust starts transparent, so it stays hidden until DustAnimation fades it in.
		_dust.Color = Palette.Transparent;
	}

	public IEnumerator DustAnimation()
	{
		_dust.RunAction (new Alpha.ActionOpacityTo (1f, 0.1f));
		for (int i = 0; i < 4; ++i) {
			_dust.SpriteName = "dust_" + i;
			yield return new WaitForSeconds (0.1f);
		}
		_dust.RunAction (new Alpha.ActionOpacityTo (0.0f, 0.1f));
	}
}

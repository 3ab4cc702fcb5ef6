/*
 * Draws a slanted cannon tile and fires cannonballs on a repeating timer. Load builds the inset
 * parallelogram mesh and a child cannon sprite, and Update does nothing until Load sets _isLoaded.
 * Each 0.45 s tick in Update either starts Shoot or advances the ball already fired. Shoot steps
 * four sprite frames and spawns the ball on frame 1, and it shares _time, _currentFrame and _ball
 * with Update.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class CannonTile : AbstractTile
{
	tk2dSprite _sprite;
	string _spriteName;

	int _frameCount = 4;
	int _currentFrame = 0;
	float _time = 0;
	float _shootTime = 0.45f;
	bool _isLoaded = false;

	CannonBall _ball;

	public CannonTile(){}

	public override void Load()
	{
		var _renderer = gameObject.AddComponent<MeshRenderer>();
		_renderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		var _filter = gameObject.AddComponent<MeshFilter>();
		_mesh = new Mesh(); 
		var d = _deltax;
		// Corners are inset by gap and the top pair is shifted right by d, giving a parallelogram
		// drawn as two triangles.
		_mesh.vertices = new Vector3[]{
			new Vector3(gap, gap),
			new Vector3(gap + d, height - gap),				
			new Vector3(width + d - gap, height - gap),
			new Vector3(width - gap, gap)
		};
		_mesh.colors = new Color[]{
			color,
			color,
			color,
			color
		};
		_mesh.triangles = new int[]{
			0,1,2,
			0,2,3
		};
		_filter.mesh = _mesh;

		var atlas = Resources.Load<tk2dSpriteCollectionData> ("Atlases/Objects Data/Objects");
		var _cannon = new GameObject ("Cannon");
		_cannon.transform.SetParent (transform);
		// The cannon sits at the middle of the slanted span, two thirds up and slightly toward
		// negative z, and each direction then adds its own offset.
		_cannon.transform.localPosition = new Vector3 ((width + d) / 2, 2 * height / 3, -0.1f);
		_sprite = _cannon.AddComponent<tk2dSprite> ();
		switch(Type)
		{
		case TileType.CannonUp:
			_spriteName = "cannon_up_";
			_cannon.transform.localPosition += new Vector3 (5, 20, 0);
			break;

		case TileType.CannonRight:
			_spriteName = "cannon_right_";
			_cannon.transform.localPosition += new Vector3 (5, 20, 0);
			break;

		case TileType.CannonDown:
			_spriteName = "cannon_down_";
			_cannon.transform.localPosition += new Vector3 (-10, 25, 0);
			break;

		case TileType.CannonLeft:
			_spriteName = "cannon_left_";
			_cannon.transform.localPosition += new Vector3 (-15, 25, 0);
			break;
		}
		_sprite.SetSprite (atlas, _spriteName + 0);

		_isLoaded = true;
	}

	protected void Update()
	{
		if (!_isLoaded || GamePlay.Instance.OnPause || GamePlay.Instance.IsFreezed)
			return;

		_time += Time.deltaTime;
		if (_time > _shootTime) {
			// Subtracting rather than zeroing keeps the leftover time, so ticks stay on a 0.45 s
			// grid.
			_time -= _shootTime;

			// A new shot starts only when _ball compares equal to null. Otherwise later ticks move
			// the existing ball.
			if (_ball == null) {
				StartCoroutine (Shoot ());
				SoundManager.Instance.PlaySfx ("Audio/Sfx/cannon_fire");
			} else if (_currentFrame != 1) {
				_ball.Move ();
			}
		}
	}

	IEnumerator Shoot()
	{
		_currentFrame = 0;
		while (_currentFrame < _frameCount) {
			_sprite.SetSprite (_spriteName + _currentFrame);
			if (_currentFrame == 1) {
				_ball = new GameObject ("cannonball").AddComponent<CannonBall> ();
				_ball.Row = Row;
				_ball.Column = Column;
				_ball.CanonType = Type;
				Vector3 delta = new Vector3 ();
				switch (Type) {
				case TileType.CannonUp:
					delta = new Vector3 (75, 55, _sprite.transform.localPosition.z + 0.01f);
					break;

				case TileType.CannonRight:
					delta = new Vector3 (95, 55, _sprite.transform.localPosition.z - 0.01f);
					break;

				case TileType.CannonDown:
					delta = new Vector3 (40, 55, _sprite.transform.localPosition.z - 0.01f);
					break;

				case TileType.CannonLeft:
					delta = new Vector3 (40, 55, _sprite.transform.localPosition.z + 0.01f);
					break;
				}
				// The ball is placed in world space from the tile origin plus a per-direction
				// offset, then parented to the tile's parent rather than to the cannon.
				_ball.Position = transform.position + delta;
				_ball.transform.parent = transform.parent;
				_ball.Move ();
				// This pushes the next tick back by one frame time. E.g. _time near 0.15 drops to
				// near 0, so the ball's next move comes about 0.45 s after it spawns.
				_time -= 0.15f;
			}
			yield return new WaitForSeconds (0.15f);
			_currentFrame++;
		}
		// After frames 0 to 3 at 0.15 s each, about 0.6 s, the sprite returns to the idle frame 0.
		_currentFrame = 0;
		_sprite.SetSprite (_spriteName + _currentFrame);
	}
}

/*
 * Door tile. Load draws the slanted base quad and a door sprite scaled to sit on top, showing the
 * last frame. AppearAnimation must run after Load: it plays a sound and then steps frames 1 to 6
 * at 0.1 s each.
 */
using UnityEngine;
using System.Collections;

class DoorTile : AbstractTile
{
	public bool isDarkDoor = false;
	string doorSpriteName;
	KSprite _doorway;
		
	public DoorTile(){}

	public override void Load()
	{	
		Type = TileType.Door;

		var _renderer = gameObject.AddComponent<MeshRenderer>();
		_renderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		var _filter = gameObject.AddComponent<MeshFilter>();
		_mesh = new Mesh(); 
		var d = _deltax;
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

		float doorOffset = -0.001f;
		// isDarkDoor must be set before Load, because the frame prefix is fixed here and reused by
		// AppearAnimation.
		doorSpriteName = isDarkDoor ? "door_dark_" : "door_light_";
		_doorway = new GameObject ("door").AddComponent<KSprite>();
		_doorway.Load("Atlases/Objects Data/Objects", doorSpriteName + 6);
		_doorway.transform.SetParent (transform);

		// Scales the sprite so its width is the tile width less 2.5 gaps; e.g. width 100 and gap
		// 0.6 give 98.5 / Size.x.
		var k2 = (width - 2.5f * gap) / _doorway.Size.x;
		_doorway.Scale = new Vector3 (k2, k2);

		// x = d + width/2 is the midpoint of the slanted top edge, and y lifts the sprite by half
		// its scaled height above the tile top.
		_doorway.Position = new Vector3 (d + width / 2, height + _doorway.Size.y * k2 / 2 + gap / 2, doorOffset);
	}

	public IEnumerator AppearAnimation()
	{
		SoundManager.Instance.PlaySfx ("Audio/Sfx/round_win");
		for (int i = 1; i < 7; ++i) {
			_doorway.SpriteName = doorSpriteName + i;
			yield return new WaitForSeconds (0.1f);
		}
	}
}

/*
 * Plain coloured tile. Load builds the inset slanted quad with one vertex colour, and SetColor or
 * the Color setter recolour it by replacing all four vertex colours.
 */
using UnityEngine;
using Alpha;

public class ColorTile : AbstractTile
{
	public ColorTile(){}

	public override void Load()
	{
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
	}
	public void SetColor(Color newColor, bool animate = false)
	{
		if (Mesh)
			Mesh.colors = new [] { newColor, newColor, newColor, newColor };
	}
	public override Color Color
	{
		get
		{
			// Load and both setters write one colour to all four vertices, so the first vertex
			// stands for the whole tile.
			return _mesh.colors[0];
		}
		set
		{
			if (Mesh)
				Mesh.colors = new [] { value, value, value, value};
		}
	}
}

/*
 * Shared base for board tiles. It holds colour, size, slant angle, inset gap and grid cell, and
 * derives the slant offset each subclass uses when it builds its shape in Load.
 */
using UnityEngine;
using Alpha;

public abstract class AbstractTile : ActionWrapper
{
	public Color color;
	public float width;
	public float height;
	public double angle;
	public float gap = 0.6f;

	public int Row;
	public int Column;

	public enum TileType
	{
		Empty = 0,
		Door = 2,
		Base = 3,
		Target = 4,
		Pitfall = 5,
		CannonUp = 6,
		CannonLeft = 7,
		CannonDown = 8,
		CannonRight = 9
	}

	public TileType Type;

	protected Mesh _mesh;
	public Mesh Mesh
	{
		get
		{
			return _mesh = _mesh == null ? GetComponent<MeshFilter>().mesh : _mesh;
		}
	}

	public Vector2 CenterPos()
	{
		var pos = transform.position;
		// Centres on the slanted shape's full horizontal span, width plus the slant offset.
		return new Vector2 (pos.x + (width + _deltax) / 2, pos.y + height / 2);
	}

	protected float _deltax
	{
		get
		{
			// Tan takes radians; e.g. height 60 and angle π/4 give an offset of 60.
			return (float) (height / System.Math.Tan (angle));
		}
	}

	public abstract void Load();
}

/*
 * Tile with nothing to build: Load does nothing, so it has no mesh or sprite.
 */
using UnityEngine;
using Alpha;
public class EmptyTile : AbstractTile
{
	public EmptyTile(){}

	public override void Load()
	{
	}
}

/*
 * KSprite variant that draws a tk2dSlicedSprite whose size and borders can be set. Its
 * Load(collection, sprite) builds the sliced sprite itself and marks the widget loaded directly.
 * The Sprite override returns the sliced sprite without KSprite's lazy loading.
 */
using UnityEngine;
using TouchScript.Gestures;

public class KSlicedSprite : KSprite
{
    private tk2dSlicedSprite _sprite;

    public override tk2dBaseSprite Sprite
    {
        get
        {
            // Nothing is loaded here on demand; this returns null until Load(collection, sprite)
            // has run.
            return _sprite;
        }
    }
    
    public override Vector2 Size
    {
        get
        {
            return _sprite.dimensions;
        }
        set
        {
            _sprite.dimensions = value;
        }
    }
    
    public void SetBorder(float left, float bottom, float right, float top)
    {
        _sprite.SetBorder(left, bottom, right, top);
    }
    
    public override void Load(string collection, string sprite)
	{
        CollectionPath = collection;
        // _isLoaded is still false here, so the SpriteName setter only stores the name.
        SpriteName = sprite;
        var data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        _sprite = gameObject.AddComponent<tk2dSlicedSprite>();
        _sprite.SetSprite(data, SpriteName);
        _sprite.SortingOrder = SortingOrder;
        _sprite.gameObject.layer = Layer;
        _sprite.color = Color;
        _sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		if(CalculateNormals)
		{
			Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
			mesh.RecalculateNormals();
		}
		if(MakeBoxCollider)
        {
            gameObject.AddComponent<BoxCollider2D>();
        }
        // Sets the flag directly instead of calling KSprite.Load, so KSprite's own private sprite
        // field stays unset.
        _isLoaded = true;
	}

}

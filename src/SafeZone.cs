/*
 * A tile overlay drawn as a colored quad mesh with a light sprite on top; it does nothing when
 * objects touch it. Setting Color rewrites the four vertex colors, which is how the tint reaches
 * the mesh.
 */
using UnityEngine;

public class SafeZone : StaticObject 
{
    private Mesh _mesh;
    private KSprite _light;

    void Awake()
    {
        Type = ObjectType.ActivatedSafeZone;
        MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
        _mesh = new Mesh();
        float dx = GamePlay.Instance.DeltaX;
        float tw = GamePlay.Instance.TileWidth/2f;
        float th = GamePlay.Instance.TileHeight / 2f;
        float pixelSize = 0.5f;
        // The quad follows the tile's slanted outline, with the top edge shifted by DeltaX and
        // each corner inset half a unit. For width 100, height 60 and DeltaX 20, the corners are
        // (-49.5,-29.5), (-29.5,29.5), (69.5,29.5) and (49.5,-29.5).
        _mesh.vertices = new Vector3[]
        {
            new Vector3(pixelSize-tw, pixelSize-th),
            new Vector3(pixelSize-tw+dx, th-pixelSize),
            new Vector3(tw+dx-pixelSize, th-pixelSize),
            new Vector3(tw-pixelSize, pixelSize-th)
        };
        Color color = Palette.SecurityYellow;
        color.a = 1.0f;
        _mesh.colors = new Color[]
        {
            color,color,color,color
        };
        _mesh.triangles = new int[]{0,1,2,0,2,3};
        meshFilter.mesh = _mesh;

        _light = new GameObject("light").AddComponent<KSprite>();
        _light.transform.parent = this.transform;
        _light.Load("Atlases/Objects Data/Objects", "safe_light");
        _light.Position = new Vector3(25,16,-0.01f);
    }

    public override void InteractWith(AbstractObject obj)
    {
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            _mesh.colors = new Color[]
            {
                value,value,value,value
            };            
        }
    }
}

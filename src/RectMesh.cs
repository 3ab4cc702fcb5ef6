/*
 * Builds a flat colored rectangle as a four-vertex mesh centred on its GameObject. Build adds a
 * MeshFilter holding the mesh and a MeshRenderer with the given material and color. After Build,
 * Size rewrites the vertex positions in place and Color tints the material. Size and Color need
 * Build to have run first, while SortingOrder may be set earlier and is applied by Build.
 */
using UnityEngine;

public class RectMesh : UnityObject
{
    private MeshRenderer _meshRenderer;

    private Mesh _mesh;
    private Vector3[] _vertices;

    private int _sortingOrder;

    private Vector2 _size;

    public RectMesh()
    {
    }

    public Mesh Mesh
    {
        get
        {
            return _mesh;
        }
    }

    public virtual int SortingOrder
    {
        get
        {
            return _sortingOrder;
        }

        set
        {
            // Before Build there is no renderer, so the value is only stored and later copied onto
            // the renderer in Build.
            if (gameObject.GetComponent<Renderer>() != null)
            {
                gameObject.GetComponent<Renderer>().sortingOrder = value;
            }
            _sortingOrder = value;
        }
    }


    public Vector2 Size
    {
        get
        {
            return _size;
        }

        set
        {
            _size = value;

            // Only positions change. UVs, colors and triangles from CreateMesh still match because
            // the vertex order is the same.
            _mesh.vertices = GenerateVertices();
            _mesh.RecalculateBounds();
        }
    }

    public Color Color
    {
        get
        {
            return _meshRenderer.material.color;
        }

        set
        {
            _meshRenderer.material.color = value;
        }
    }


    private Mesh CreateMesh(float width, float height)
    {
        _size.x = width;
        _size.y = height;

        _mesh = new Mesh();
        _mesh.name = "Mesh";

        _vertices = GenerateVertices();
        _mesh.vertices = _vertices;

        var colors = new Color[4];
        // White vertex colors leave the tint entirely to the material color.
        colors[0] = Color.white;
        colors[1] = Color.white;
        colors[2] = Color.white;
        colors[3] = Color.white;
        _mesh.colors = colors;

        var uvs = new Vector2[4];
        uvs[0] = new Vector2(-1, -1);
        uvs[1] = new Vector2(-1, 1);
        uvs[2] = new Vector2(1, 1);
        uvs[3] = new Vector2(1, -1);
        _mesh.uv = uvs;

        var triangles = new int[6];
        // The triangles (0,1,2) and (0,2,3) split the quad along its bottom-left to top-right
        // diagonal.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 0;
        triangles[4] = 2;
        triangles[5] = 3;
        _mesh.triangles = triangles;

        _mesh.RecalculateBounds();
        _mesh.RecalculateNormals();

        return _mesh;
    }

    private Vector3[] GenerateVertices()
    {
        var vertices = new Vector3[4];

        // bottom left
        vertices[0] = new Vector3(-Size.x / 2, -Size.y / 2);
        // top left
        vertices[1] = new Vector3(-Size.x / 2, Size.y / 2);
        // top right
        vertices[2] = new Vector3(Size.x / 2, Size.y / 2);
        // bottom right
        vertices[3] = new Vector3(Size.x / 2, -Size.y / 2);

        return vertices;
    }

    public virtual void Build(Vector2 size, Color color)
    {
        Build(new Material(Shader.Find("Sprites/Default")), size, color);
    }

    public virtual void Build(Material material, Vector2 size, Color? color = null)
    {
        MeshFilter filter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        filter.mesh = CreateMesh(size.x, size.y);

        _meshRenderer = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        _meshRenderer.material = material;
        // A null color keeps whatever color the material already has.
        if (color != null)
        {
            _meshRenderer.material.color = color.Value;
        }

        _meshRenderer.sortingOrder = SortingOrder;
    }
}

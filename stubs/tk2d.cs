// Stands in for 2D Toolkit (tk2d), the sprite and camera library the game draws with: the camera
// with its native resolution, sprites that keep what they would draw, and sprite collections
// that are blank placeholders (each name its own id and a blank definition of fixed size).
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class tk2dCameraSettings {
    public float orthographicPixelsPerMeter = 1f;
}

// The camera of the game's screen: one world unit a pixel, the screen's bottom-left at its position.
public class tk2dCamera : MonoBehaviour {
    public int nativeResolutionWidth = 640;
    public int nativeResolutionHeight = 1136;
    readonly tk2dCameraSettings _settings = new tk2dCameraSettings();

    public tk2dCameraSettings CameraSettings { get { return _settings; } }

    // The visible world rect relative to the camera.
    public Rect ScreenExtents { get { return new Rect(0f, 0f, nativeResolutionWidth, nativeResolutionHeight); } }

    void Awake() {
        GetComponent<Camera>().originBottomLeft = true;
    }
}

public class tk2dSpriteDefinition {
    public string name;
    internal Vector2 size = new Vector2(64f, 64f);   // blank placeholder art: fixed size in pixels
}

// A blank placeholder collection: any name resolves to its own id (from 1; 0 means missing in
// tk2d) and a blank definition of fixed size.
public class tk2dSpriteCollectionData : MonoBehaviour {
    readonly List<tk2dSpriteDefinition> _definitions = new List<tk2dSpriteDefinition> { null };

    public int GetSpriteIdByName(string name) {
        for (int i = 1; i < _definitions.Count; i++)
            if (_definitions[i].name == name)
                return i;
        _definitions.Add(new tk2dSpriteDefinition { name = name });
        return _definitions.Count - 1;
    }

    internal tk2dSpriteDefinition Definition(string name) {
        return _definitions[GetSpriteIdByName(name)];
    }
}

public class tk2dBaseSprite : MonoBehaviour, IScreenDrawable {
    public enum Anchor { MiddleCenter }

    // Set by prefabs (a Resources path and a sprite name) or by SetSprite.
    public tk2dSpriteCollectionData collection;
    public string spriteName;
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] int _sortingOrder;

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public int SortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

    public tk2dSpriteDefinition CurrentSprite {
        get { return collection.Definition(spriteName); }
    }

    public void SetSprite(string spriteName) {
        this.spriteName = spriteName;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) {
        collection = newCollection;
        this.spriteName = spriteName;
    }

    // Local bounds centred on the pivot.
    public virtual Bounds GetBounds() {
        var size = CurrentSprite.size;
        return new Bounds(Vector3.zero, new Vector3(size.x * _scale.x, size.y * _scale.y, 0f));
    }

    public string Describe() {
        return string.Format(CultureInfo.InvariantCulture, "sprite {0} ({1:0.##},{2:0.##},{3:0.##},{4:0.##})",
            spriteName, _color.r, _color.g, _color.b, _color.a);
    }
}

public class tk2dSprite : tk2dBaseSprite {
}

// A nine-slice sprite stretched to its dimensions (pixels).
public class tk2dSlicedSprite : tk2dBaseSprite {
    public Anchor anchor;
    public float borderLeft, borderBottom, borderRight, borderTop;
    public Vector2 dimensions = new Vector2(64f, 64f);

    public void SetBorder(float left, float bottom, float right, float top) {
        borderLeft = left;
        borderBottom = bottom;
        borderRight = right;
        borderTop = top;
    }

    public override Bounds GetBounds() {
        return new Bounds(Vector3.zero, new Vector3(dimensions.x * scale.x, dimensions.y * scale.y, 0f));
    }
}

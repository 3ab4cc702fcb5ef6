/*
 * Draws a text label over a white backing rectangle with a red bar across it, and resizes both
 * whenever the text changes through this class.
 */
using UnityEngine;

public class OldPriceLabel : KText
{
    private RectMesh _line;
    private RectMesh _back;

    public OldPriceLabel() { }

    // we redefined the object
    public override void Load()
    {
        base.Load();

        // label
        _back = new GameObject("back").AddComponent<RectMesh>();
        _back.transform.parent = transform;
        _back.transform.localPosition = new Vector3(0, 0, 0.1f);
        // The backing sits behind the text at z 0.1 and the bar in front at z -0.1.
        _back.Build(new Vector2(Size.x*1.3f,Size.y*1.5f), Color.white);

        // line
        _line = new GameObject("Line").AddComponent<RectMesh>();
        _line.transform.parent = transform;
        _line.transform.localPosition = new Vector3(0, 0, -0.1f);
        _line.Build(new Vector2(Size.x * 1.05f, 6), Color.red);

        UpdateLineSize();
    }


    /// <summary>
    /// Declared with new, not override, so the resize runs only when Text is set through an
    /// OldPriceLabel reference. Through a KText reference, only the base setter runs.
    /// </summary>
    public new string Text
    {
        get
        {
            return base.Text;
        }

        set
        {
            base.Text = value;
            UpdateLineSize();
        }
    }


    /// <summary>
    /// Updates the sizes of the background and of the line across the label
    /// </summary>
    public void UpdateLineSize()
    {
        // Also true before Load has built the rectangles.
        if (_line == null)
        { // we already destroyed
            return;
        }

        if (_back != null)
        {
            // For text measuring 100 by 30, the backing becomes 130 by 45 and the bar 105 by 6.
            _back.Size = new Vector2(Size.x * 1.3f, Size.y * 1.5f);
        }
        if (_line != null)
        {
            _line.Size = new Vector2(Size.x * 1.05f, 6);
        }
    }
}

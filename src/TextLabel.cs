/*
 * Text component that KText adds. Lays its text out in lines with TextLabelInfo: every character
 * advances by a fixed width taken from FontSize (plus SpacingX), lines are FontSize (plus
 * SpacingY) apart, and when MaxWidth is above 0 words wrap to it (a word longer than MaxWidth
 * keeps a line of its own). The lines are drawn by the TextMesh on the same GameObject.
 * Setting any property marks the layout dirty; Update (or reading Size) lays it out again.
 */
using System.Text;
using UnityEngine;

public class TextLabel : MonoBehaviour
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    private Font _font;
    private int _fontSize = 30;
    private string _text = string.Empty;
    private Color _color = Color.white;
    private int _spacingX;
    private int _spacingY;
    private HorizontalAlignment _horizontal;
    private VerticalAlignment _vertical;
    private int _sortingOrder;
    private int _maxWidth;

    private TextMesh _mesh;
    private Vector2 _size;
    private bool _dirty = true;

    #region Properties

    public Font Font
    {
        set { _font = value; _dirty = true; }
    }

    public int FontSize
    {
        set { _fontSize = value; _dirty = true; }
    }

    public string Text
    {
        set { _text = value ?? string.Empty; _dirty = true; }
    }

    public Color Color
    {
        set { _color = value; _dirty = true; }
    }

    public int SpacingX
    {
        set { _spacingX = value; _dirty = true; }
    }

    public int SpacingY
    {
        set { _spacingY = value; _dirty = true; }
    }

    public HorizontalAlignment Horizontal
    {
        set { _horizontal = value; _dirty = true; }
    }

    public VerticalAlignment Vertical
    {
        set { _vertical = value; _dirty = true; }
    }

    public int SortingOrder
    {
        set { _sortingOrder = value; _dirty = true; }
    }

    /// <summary>
    /// Width in pixels that lines wrap to; 0 or less means no wrapping.
    /// </summary>
    public int MaxWidth
    {
        set { _maxWidth = value; _dirty = true; }
    }

    /// <summary>
    /// Size of the laid-out text: the widest line by all lines.
    /// </summary>
    public Vector2 Size
    {
        get
        {
            if (_dirty)
            {
                Update();
            }
            return _size;
        }
    }

    #endregion

    protected void Awake()
    {
        _mesh = gameObject.AddComponent<TextMesh>();
    }

    public void Update()
    {
        if (!_dirty)
        {
            return;
        }
        _dirty = false;

        TextLabelInfo info = Layout();
        _size = new Vector2(info.MaxLength, LineHeight * info.String.Count - _spacingY);

        _mesh.text = string.Join("\n", info.String.ToArray());
        _mesh.color = _color;
        _mesh.fontSize = _fontSize;
        _mesh.font = _font;
    }

    #region Layout

    private float Advance
    {
        // A glyph is 0.6 of the font size wide (as 3/5, exact for sizes that are multiples of 5).
        get { return _fontSize * 3 / 5f + _spacingX; }
    }

    private float LineHeight
    {
        get { return _fontSize + _spacingY; }
    }

    // Width of a line of count characters: no spacing after the last one.
    private float Width(int count)
    {
        return count > 0 ? count * Advance - _spacingX : 0;
    }

    private TextLabelInfo Layout()
    {
        TextLabelInfo info = new TextLabelInfo();
        string[] paragraphs = _text.Replace("\r\n", "\n").Split('\n');

        foreach (string paragraph in paragraphs)
        {
            if (_maxWidth <= 0)
            {
                info.Append(paragraph, Width(paragraph.Length));
                continue;
            }

            StringBuilder line = new StringBuilder();
            foreach (string word in paragraph.Split(' '))
            {
                if (word.Length == 0)
                {
                    continue;
                }
                if (line.Length > 0 && Width(line.Length + 1 + word.Length) > _maxWidth)
                {
                    info.Append(line.ToString(), Width(line.Length));
                    line.Length = 0;
                }
                if (line.Length > 0)
                {
                    line.Append(' ');
                }
                line.Append(word);
            }
            info.Append(line.ToString(), Width(line.Length));
        }
        return info;
    }

    #endregion
}

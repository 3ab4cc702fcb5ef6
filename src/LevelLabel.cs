/*
 * Shows a level number on a tinted circle. Awake builds the background sprite and the counter
 * text, then shows CurrentLevel + 1. SetLevel updates the text, the tint and the horizontal
 * offset, and the Color override tints both parts together.
 */
using UnityEngine;

public class LevelLabel : ActionWrapper
{
    protected KCounterText _levelText;
    protected tk2dSprite _levelBkg;
    protected void Awake()
    {
        var assetCube = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");

        GameObject bkg = new GameObject("Background");
        bkg.transform.parent = transform;
        _levelBkg = bkg.AddComponent<tk2dSprite>();
        _levelBkg.SetSprite(assetCube, "circle");
        _levelBkg.color = CrystallizationGenerator.Instanse.TargetColor;
        _levelBkg.scale = new Vector3(0.5f, 0.5f);


        GameObject titleObj = new GameObject("Label");
        titleObj.transform.parent = transform;
        _levelText = titleObj.AddComponent<KCounterText>();
        _levelText.FontPath = "Fonts/MACHIN-3";
        _levelText.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _levelText.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _levelText.FontSize = 45;
        _levelText.Color = Color.white;
        _levelText.Load();
        titleObj.transform.position = new Vector3(-10, 0, -1);
        SetLevel(GameData.Instance.CurrentLevel + 1);
    }

    /// <summary>
    /// A level of -1 shows S on gold. Other values use the target color, and the text offset
    /// depends on digit count: level 12 gives 12 / 10 = 1, so the text moves to -20; level 7 gives
    /// 0, so it stays at -10.
    /// </summary>
    public void SetLevel(int level)
    {
        if(level == -1)
        {
            _levelText.Text = "S";
            _levelBkg.color = Palette.Gold;
            _levelText.Position = new Vector3(-12, _levelText.Position.y, _levelText.Position.z);
        }
        else
        {
            _levelText.Number = level;
            _levelBkg.color = CrystallizationGenerator.Instanse.TargetColor;
            if (level / 10 > 0)
            {
                _levelText.Position = new Vector3(-20, _levelText.Position.y, _levelText.Position.z);
            }
            else
            {
                _levelText.Position = new Vector3(-10, _levelText.Position.y, _levelText.Position.z);
            }
        }
    }

    /// <summary>
    /// Reading returns the background tint. Setting applies the value to the base, the text and the
    /// background.
    /// </summary>
    public override Color Color
    {
        get
        {
            return _levelBkg.color;
        }
        set
        {
            base.Color = value;
            _levelText.Color = value;
            _levelBkg.color = value;
        }
    }
}

/*
 * Builds the medals page: a header, a back button to the main page, the best score, and a grid
 * with one sprite per entry in the medal counts. Each medal shows as earned or as a trace
 * depending on its count, with a number when it was earned more than once.
 */
using UnityEngine;

class MenuMedalsPage : MenuPage
{
    private KButton _backButton;

    private void Awake()
    {
        // CreateHeader must run before CreateBackButton, which positions itself from the header's
        // left edge.
        CreateHeader(Help.GetText("UI.Medals"));

        _backButton = CreateBackButton();
        _backButton.OnPressed += delegate { _menuController.SwithToPage(MenuPageType.Main); };

        var scoreText = new GameObject("Text").AddComponent<KText>();
        scoreText.transform.parent = transform;
        scoreText.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiHeaderLevel - 50.0f, 0.0f);
        scoreText.FontPath = "Fonts/MACHIN-3";
        scoreText.FontSize = 40;
        scoreText.SpacingX = -1;
        scoreText.Color = Palette.BlueGrey;
        scoreText.Text = "Best score ";
        scoreText.Load();

        var scoreLabel = new GameObject("_scoreLabel").AddComponent<KText>();
        scoreLabel.transform.parent = transform;
        // Places the number 20 units past the right edge of the "Best score" text, whose position
        // is its centre.
        scoreLabel.transform.localPosition = scoreText.Position + new Vector3(scoreText.Size.x / 2.0f + 20.0f, 2.0f, 0.0f);
        scoreLabel.FontPath = "Fonts/MACHIN-3";
        scoreLabel.FontSize = 45;
        scoreLabel.SpacingX = -1;
        scoreLabel.Color = Palette.BrightBlue;
        // Shows BestLevel plus one, so a stored 3 displays as 4.
        scoreLabel.Text = (GameData.Instance.BestLevel + 1).ToString();
        scoreLabel.Load();


        var medals = Medals.Instance().Items;
        float startX = 150.0f;
        float startY = scoreText.Position.y - 100.0f;
        float posX = startX;
        float stepX = (Help.ScreenSize.x - startX) / 3.0f;
        float stepY = Help.ScreenSize.y / 3 - 90;

        // Three columns over the width right of the 150 margin; after every third medal (i % 3 ==
        // 2), x returns to startX and the row drops by stepY.
        for (int i = 0; i < medals.Length; i++)
        {
            var medal = CreateMedal(i + 1, medals[i]);
            medal.Position = new Vector3(posX, startY, -1.0f);
            posX += stepX;
            if (i % 3 == 2)
            {
                posX = startX;
                startY -= stepY;
            }
        }

    }

    private KSprite CreateMedal(int rang, int count)
    {
        var medal = new GameObject("medal_" + rang.ToString()).AddComponent<KSprite>();
        // rang is the 1-based medal number; a count of zero or less selects the trace sprite.
        var spritePath = count > 0 ? "medal_" + rang.ToString() : "medal_trace_" + rang.ToString();
        medal.Load("Atlases/Medals Data/Medals", spritePath);
        medal.transform.parent = transform;


        // The count label appears only for medals earned twice or more.
        if (count > 1)
        {
            var countLabel = new GameObject("countLabel").AddComponent<KText>();
            countLabel.transform.parent = medal.transform;
            countLabel.transform.position = new Vector3(medal.Size.x / 2.0f - 15, -10.0f, -0.1f);
            countLabel.FontPath = "Fonts/MACHIN-3";
            countLabel.FontSize = 55;
            countLabel.Color = Color.white;
            countLabel.Text = count.ToString();
            countLabel.Load();
        }

        return medal;
    }
}

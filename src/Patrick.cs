/*
 * Defines the hooks for a time-limited seasonal event and one event that runs between two fixed
 * dates. While active, the event swaps the player skin, names the collectible sprite, shows an
 * info popup with the days left, and builds an on-screen counter of collected items against a
 * target. Reaching the target pauses play and offers a reward popup, whose response deducts the
 * target and adds coins. CreateCounter must run before AddCounter or SetOpacityToUI, since those
 * use the labels and sprite it creates.
 */
using System;
using UnityEngine;
using Alpha;

public abstract class Addon {
    public abstract string PlayerPrefabPath();
    public abstract string ObjectSprite();
    public abstract void ShowInfoPopup();
    public abstract GameObject CreateCounter();
    public abstract void AddCounter();
    public abstract void SetOpacityToUI(float opacity);
}

public class AddonPatrick : Addon {
    protected static DateTime _beginDate = new DateTime(2016, 2, 28);
    protected static DateTime _endDate = new DateTime(2016, 4, 1);

    /// <summary>
    /// Compares local time with both bounds inclusively; the end bound is midnight at the start of
    /// its day.
    /// </summary>
    public static bool IsActive() {
        var date = DateTime.Now;
        if(date >= _beginDate && date <= _endDate)
            return true;
        return false;
    }

    public override string PlayerPrefabPath() {
        return "Prefabs/Skins/Lepricon";
    }

    //Show info for player about Addon   
    public override void ShowInfoPopup() {
        // Adds one so the current partial day counts, for example 2.5 days remaining gives Days =
        // 2 and shows 3.
        int leftDays = (_endDate - DateTime.Now).Days + 1;
        var dialog = AddonDialog.CreateDialog("St. Patrick's Day"                                                                     , 
                                              "collect clovers and  get the pot full of gold"                   , 
                                              "Patrick"                                                       , 
                                              leftDays, null, new Color(1, 0.333f, 0.204f));
        SceneController.Instance.DialogsPool.ShowDialog(dialog);
    }

    KSprite clover;
    int _requiredCount = 55;
    KText _curCountLabel;
    KText _requiredCountLabel;

    //Returns Sprite name for crushySprite
    public override string ObjectSprite() {
        return "clover";
    }

    //Create specific Counter for Addon
    public override GameObject CreateCounter() {

        var go = new GameObject("clover counter");

        clover = new GameObject().AddComponent<KSprite>();
        clover.Load("Atlases/Objects Data/Objects", "clover");
        clover.transform.parent = go.transform;
        clover.Position = new Vector3();
        clover.Scale = new Vector3(0.7f, 0.7f);

        _curCountLabel = new GameObject("curCount").AddComponent<KText>();
        _curCountLabel.FontPath = "Fonts/MACHIN-3";
        _curCountLabel.FontSize = 30;
        _curCountLabel.Color = Color.white;
        // The count comes from persistent game data, so progress carries over between sessions.
        _curCountLabel.Text = GameData.Instance.AddonsObjects.ToString();
        _curCountLabel.Load();
        _curCountLabel.transform.parent = go.transform;
        // The current count sits left and the " / 55" label right, both slightly in front of the
        // sprite on z.
        _curCountLabel.Position = new Vector3(-20, -40, -0.1f);


        _requiredCountLabel = new GameObject("requiredCount").AddComponent<KText>();
        _requiredCountLabel.FontPath = "Fonts/MACHIN-3";
        _requiredCountLabel.FontSize = 30;
        _requiredCountLabel.Color = Palette.Green;
        _requiredCountLabel.Text = " / " + _requiredCount.ToString();
        _requiredCountLabel.Load();
        _requiredCountLabel.transform.parent = go.transform;
        _requiredCountLabel.Position = new Vector3(20, -40, -0.1f);

        return go;
    }

    //Increase counter by one 
    public override void AddCounter() {
        GameData.Instance.AddonsObjects++;
        _curCountLabel.Text = GameData.Instance.AddonsObjects.ToString();
        // Only the target is deducted in the reward response, so any surplus is kept, for example
        // 56 leaves 1.
        if(GameData.Instance.AddonsObjects  >= _requiredCount) {
            GamePlay.Instance.OnPause = true;
            var gotIt = GotItPopup.CreateDialog("pot of gold", "100 gold coins", "PotOfGold",
                response => {
                                GameData.Instance.AddonsObjects -= _requiredCount;
                                _curCountLabel.Text = GameData.Instance.AddonsObjects.ToString();
                                GameData.Instance.Coins += 100;
                            }
                , Palette.Violet);
            SceneController.Instance.DialogsPool.ShowDialog(gotIt);
        }
    }

    public override void SetOpacityToUI(float opacity) {
        // All three counter parts fade to the same opacity over half a second.
        clover.RunAction(new ActionOpacityTo(opacity, 0.5f));
        _curCountLabel.RunAction(new ActionOpacityTo(opacity, 0.5f));
        _requiredCountLabel.RunAction(new ActionOpacityTo(opacity, 0.5f));
    }
}

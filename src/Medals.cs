/*
 * Lazily created single instance that holds a count for each medal rank. It reads the counts from
 * GameData on the first call to Instance and writes them back as a DataTree keyed by index
 * strings.
 */
using System;

public class Medals
{
    public int[] Items;
    private static Medals instance = null;

    private Medals()
    {
        Load(GameData.Instance.GetMedals());
    }

    public static Medals Instance()
    {
        if (instance == null) {
            instance = new Medals();             
        }
        return instance;
    }
    
    public void Load(DataTreeNode data)
    {
        // Without saved data, the array is zeroed at the default length.
        if (data == null) {
            Items = new int[Help.MEDALS_COUNT];
            return;
        }
        var dataCount = data.Count();
        // The length is the larger of the constant and the number of saved entries, so saved data
        // can extend the array but never shrink it below Help.MEDALS_COUNT; missing keys read as
        // 0.
        int count = Math.Max(Help.MEDALS_COUNT, dataCount);
        Items = new int[count];	

        for (int i = 0; i < count; i++)
        {
            Items[i] = data.GetInt32(i.ToString(), 0);
        }
    }

    public DataTreeNode Save()
    {
        var res = new DataTree();
        for (var i = 0; i < Items.Length; i++) {
            // Keys are the indices as strings, matching what Load reads.
            res.SetInt32(i.ToString(), Items[i], true);            
        }
        return res;
    }

    public void AddMedal(int rang)
    {
        // Ranks outside the array are ignored.
        if (rang >= 0 && rang < Items.Length) {
            Items[rang]++;
        }
    }
}

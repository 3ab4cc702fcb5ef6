/*
 * Data for one selectable player skin: name, icon, prefab path, required level and a list of
 * starting bonuses. The constructor reads its arguments as type and count pairs, and GiveBonus
 * applies them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSkin
{
	public SkinType Type;
	public string Name;
	public string IconName;
	public string PrefabPath;
	public List<KeyValuePair<AbstractObject.ObjectType, int>> Bonus;
	public int RequiredLevel;

	public enum SkinType
	{
		Default,
		ColorMage,
		Bomberman,
		Monk,
		BountyHunter,
		Barbarian,
		StormDruid,
		GoldeKnight
	}

	/// <summary>
	/// For example, (Heart, 3, Bomb, 2) gives two pairs. A trailing type with no count is dropped,
	/// and an argument of the wrong type throws on the cast.
	/// </summary>
	public PlayerSkin(params object[] bonuslist)
	{
		Bonus = new List<KeyValuePair<AbstractObject.ObjectType, int>>();
		AbstractObject.ObjectType type = AbstractObject.ObjectType.Heart;
		int count = 0;
		for (int i = 0; i < bonuslist.Length; i++)
		{
			if (i % 2 == 0)
				type = (AbstractObject.ObjectType)bonuslist[i];
			else
			{
				count = (int)bonuslist[i];
				Bonus.Add(new KeyValuePair<AbstractObject.ObjectType, int>(type, count));
			}
		}
	}

	public bool Locked
	{
		get
		{
			// The skin unlocks once best level + 1 reaches RequiredLevel. For example, BestLevel 4
			// unlocks any RequiredLevel of 5 or less.
			return GameData.Instance.BestLevel + 1 < RequiredLevel;
		}
	}

	public void GiveBonus()
	{
		foreach (KeyValuePair<AbstractObject.ObjectType, int> pair in Bonus)
		{
			if (pair.Key == AbstractObject.ObjectType.Heart)
			{
				// Hearts and swords replace the current counts instead of adding to them. Other
				// types add that many boosters to the bar.
				GameData.Instance.Lifes = pair.Value;
			}
			else if (pair.Key == AbstractObject.ObjectType.Sword)
			{
				GameData.Instance.Swords = pair.Value;
			}
			else
			{
				for (int i = 0; i < pair.Value; i++)
					GamePlay.Instance.BoosterLoverBar.AddBooster(pair.Key);
			}
		}
	}
}

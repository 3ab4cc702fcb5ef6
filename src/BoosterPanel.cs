/*
 * Mirrors the player's lives and swords from GameData as heart and sword icons. Equalize caps the
 * shown total at twelve by scaling both counts. It then adds or removes icons until lifeCount and
 * swordCount match. Rearrange spaces the list centred on zero. Hearts fill the first lifeCount
 * slots of _boosterList and swords the next swordCount.
 */
using UnityEngine;
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;

public class BoosterPanel : ActionWrapper
{
	List<BoosterIcon> _boosterList;

	public int lifeCount;
	public int swordCount;

	tk2dSpriteCollectionData spriteCollection;
	
	float iconWidth = 50;

	int _maxVisibleBoosterCount = 12;

	#region Init

	protected void Awake()
	{
		spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");
		
		_boosterList = new List<BoosterIcon>();
		
		UpdatePanel();
	}
	
	public void UpdatePanel()
	{
		Equalize();
		Rearrange();
	}
	
	void Rearrange()
	{
		float delta = iconWidth;

		
		
		// Above nine icons the spacing shrinks to keep the row about nine widths wide: twelve
		// icons get 50 / (12 / 9) = 37.5.
		if(_boosterList.Count > 9)
		{
			delta = iconWidth / (((float)_boosterList.Count) / 9);
		}
		
		int even = _boosterList.Count % 2 == 1 ? 0 : 1;
		for(int i = 0; i < _boosterList.Count; i++)
		{
			float pos = (i - _boosterList.Count/2 + even * 0.5f);
			
			_boosterList[i].Move(new Vector3(pos * delta, _boosterList[i].Position.y, -i));
		}
	}
	
	void Equalize()
	{
		Player player = GamePlay.Instance.Player;
		
		int lifes = GameData.Instance.Lifes;
		int swords = GameData.Instance.Swords;
		int totalBoosters = lifes + swords;
		
		if(totalBoosters > _maxVisibleBoosterCount)
		{
			// Scales both counts toward twelve in proportion, truncating, but a non-zero count
			// keeps at least one icon: 30 lives and 1 sword give 11 and 1.
			int newLifeCount = (int)(((float)lifes * _maxVisibleBoosterCount) / totalBoosters);
			lifes = lifes > 0 && newLifeCount == 0 ? 1 : newLifeCount;

			int newSwordCount = (int)(((float)swords * _maxVisibleBoosterCount) / totalBoosters);
			swords = swords > 0 && newSwordCount == 0 ? 1 : newSwordCount;
		}

		// A negative count leaves that kind's icons untouched.
		while(	lifes != lifeCount 
			&& 	lifes > -1)
		{
			if(lifeCount < lifes)
			{
				BoosterIcon heart = CreateHeart();
				heart.Position = Vector3.zero;
				// New hearts go right after the existing hearts, ahead of the swords.
				_boosterList.Insert(lifeCount, heart);
				lifeCount++;
			}
			else
			{
				Destroy(_boosterList[lifeCount-1].gameObject);
				_boosterList.RemoveAt(lifeCount-1);
				lifeCount--;
			}
		}
		
		while(	swords != swordCount
			&& 	swords > -1)
		{
			if(swordCount < swords)
			{
				BoosterIcon sword = CreateSword();
				sword.Position = Vector3.zero;
				_boosterList.Insert(lifeCount + swordCount, sword);
				swordCount++;
			}
			else
			{
				Destroy(_boosterList[lifeCount + swordCount - 1].gameObject);
				_boosterList.RemoveAt(lifeCount + swordCount - 1);
				swordCount--;
			}
		}
	}
	
	BoosterIcon CreateHeart()
	{
		GameObject go = new GameObject("HeartIcon");
		go.transform.parent = transform;
		
		BoosterIcon icon = go.AddComponent<BoosterIcon>();
		icon.Load(spriteCollection, "heart");
		// Hearts are drawn at 0.8 scale; swords keep scale 1.
		icon.Scale = new Vector3(0.8f, 0.8f, 0.8f);
		
		return icon;
	}
	
	BoosterIcon CreateSword()
	{
		GameObject go = new GameObject("SwordIcon");
		go.transform.parent = transform;
		
		BoosterIcon icon = go.AddComponent<BoosterIcon>();
		icon.Load(spriteCollection, "sword");
		
		return icon;
	}

	#endregion
	
	public override Color Color
	{
		get
		{
			return base.Color;
		}

		set
		{
			base.Color = value;
			foreach(var icon in _boosterList)
			{
				icon.Color = value;
			}
		}
	}
}

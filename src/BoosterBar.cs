/*
 * Keeps the player's collected boosters as a carousel of BoosterUnit icons, one unit per type with
 * a counter. AddBooster stacks a repeat onto the matching unit or adds a new one. A tap that the
 * player accepts lowers the count, and the unit is removed once the count falls below one. Save
 * and Load store each unit's type and count.
 */
using UnityEngine;
using System;

public class BoosterBar : CarrouselListBox
{
	protected override void Awake()
	{
		base.Awake();
		
		ColliderSize    = new Vector2(Help.TargetScreenSize.x, 100);
		DistanceStep    = 120;
		// Zero ScaleStep makes CarrouselListBox.UpdateChilds keep every child at scale 1 and full
		// alpha, since the clamped edge ratio never exceeds 1 - 0.
		ScaleStep       = 0;
		ScaleToAlpha    = 0;
		MaxScale        = 0.8f;
		ChildsZOffset   = -1.1f;
	}
	
	public void AddBoosterBundle()
	{
		foreach(var type in Help.Boosters)
		{
			// Hearts and swords are left out; every other type gains two boosters.
			if(type == AbstractObject.ObjectType.Heart)  continue;
			if(type == AbstractObject.ObjectType.Sword)  continue;

			AddBooster(type);
			AddBooster(type);
		}
	}
	
	public BoosterUnit AddBooster(AbstractObject.ObjectType type)
	{
		// Every child is cast to BoosterUnit, so the bar must hold only BoosterUnit children.
		KGUI unit = _childs.Find(x => ((BoosterUnit)x).Type == type);
		
		if(unit != null)
		{
			((BoosterUnit)unit).AddCounter(1);
		}
		else
		{
			unit = CreateBoosterIcon(type);
			AddChilds(unit);
		}
		

		((BoosterUnit)unit).PickAnimation();
		
		return (BoosterUnit)unit;
	}
	
	BoosterUnit CreateBoosterIcon(AbstractObject.ObjectType type)
	{
		var unit = new GameObject(Count.ToString()).AddComponent<BoosterUnit>();
		unit.Type = type;
		unit.OnTap += OnBoosterTapped;
		
		return unit;
	}
	
	void OnBoosterTapped(BoosterUnit unit)
	{
		if(GamePlay.Instance.Player.BoosterUsed(unit.Type))
		{
			unit.AddCounter(-1);
			if(unit.Counter() < 1)
			{
				RemoveChilds(unit);
				Destroy(unit.gameObject);
			}
		}
	}
	
	public DataTree Save()
	{
		DataTree dataTree = new DataTree();
		
		for(int i = 0; i < _childs.Count; i++)
		{
			DataTreeNode node = new DataTreeNode();
			node.SetInt32("Type", (int)((BoosterUnit)_childs[i]).Type, true);
			node.SetInt32("Count", ((BoosterUnit)_childs[i]).Counter(), true);
			dataTree.SetNode(i.ToString(), node, true);
		}
		
		return dataTree;
	}
	
	public void Load(DataTreeNode data)
	{
		if(data == null)
		{
			return;
		}
		
		int dataCount = data.Count();
		for(int i = 0; i < dataCount; i++)
		{
			// Reads the index-named child nodes Save writes; entries without a Type are skipped
			// and a missing Count means one.
			int type = data.GetInt32(i + ".Type", -1);
			
			if(type != -1)
			{
				BoosterUnit bu = AddBooster((AbstractObject.ObjectType)type);
				int count = data.GetInt32(i + ".Count", 1);
				// AddBooster already counted one, so a stored Count of 3 adds 2.
				bu.AddCounter(count - 1);
			}
		}
	}
	
	public override Color Color
	{
		get
		{
			return base.Color;
		}

		set
		{
			base.Color = value;
		}
	}

	protected override bool CanScroll ()
	{
		if(_childs.Count < 2) return false;

		if(Mathf.Abs(_positions[0]) <= _limit - DistanceStep
			&& Mathf.Abs(_positions[_positions.Count-1]) <= _limit - DistanceStep) return false;

		return true;
	}
	
	/// <summary>
	/// Left empty so the selection stays at the middle slot SetPositions assigns, and scrolling
	/// never raises SelectedChanged.
	/// </summary>
	protected override void CheckSelectedIndex ()
	{
	}

	protected override void SetPositions ()
	{
		if (_selectedIndex < 0 || _selectedIndex >= _childs.Count)
			_selectedIndex = 0;
		
		float offset = Mathf.Floor(ColliderSize.y * 0.5f / DistanceStep) * DistanceStep;
		
		int mid = _positions.Count / 2;
		
		int even = _positions.Count % 2 == 1 ? 0 : 1;
		
		for (int i = 0, index = -_selectedIndex; i < _positions.Count; i++, index = i-_selectedIndex)
		{
			// Centres the row on zero (offset is 0 for the 100-high collider): three children give
			// -120, 0, 120; an even count shifts by half a step, so four give -180, -60, 60, 180.
			_positions[i] = ((i - _positions.Count/2) ) * DistanceStep + even * DistanceStep * 0.5f + offset;
		}
		
		_selectedIndex = mid;
	}
}

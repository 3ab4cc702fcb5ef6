/*
 * Non-looping, tap-free variant of CarrouselMenu laid out as a list. Positions descend from the
 * selected child, scrolling is clamped to the list's ends, and children near the edges shrink in
 * height and fade.
 */
using UnityEngine;

public class CarrouselListBox : CarrouselMenu 
{
	protected override void Awake ()
	{
		base.Awake ();
		TapEnabled = false;
	}

	protected override void UpdateChilds()
	{
		
		float min = 1 - ScaleStep;
		float gradientConst  = 1/(ScaleStep*ScaleStep);
		
		for(int i = 0; i < _childs.Count; i++)
		{
			KGUI unit = _childs[i];
			float relative = Mathf.Abs(_positions[i] * 2) / ColliderSize.y;
			relative = Mathf.Clamp01(relative);
			float scale = 1;
			if(relative > min)
			{
				float offset = relative - min;
				// Scale falls quadratically over the outer ScaleStep part of the half-height:
				// ScaleStep 0.1, height 100 and position 47.5 give relative 0.95 and scale 0.75,
				// which is also used as alpha.
				scale = 1 - offset * offset * gradientConst;
			}
			float toffset = _positions[i];
			if(scale < 1)
			{
				if(toffset > 0)
				{
					toffset -= DistanceStep * 0.5f * (1-scale);	
				}
				else
				{
					toffset += DistanceStep * 0.5f * (1-scale);
				}
			}
			
			if(Orientation == ScrollOrientation.Horizontal )
			{
				unit.transform.localPosition = new Vector3(toffset, 0, ChildsZOffset);
			}
			else
			{
				unit.transform.localPosition = new Vector3(0, toffset, ChildsZOffset);
			}
			
			unit.transform.localScale = new Vector3(1, scale, scale);
			
			unit.Color = new Color(unit.Color.r, unit.Color.g, unit.Color.b, scale);
		}
	}
	
	protected override float CorrectDelta (float delta)
	{
		if(_positions.Count == 0) return delta;
		// Ends are kept inside offset: with extent 600 and step 100, offset is 270, so the last
		// position can't rise above -270 nor the first fall below 270.
		float offset = Mathf.Floor(((Orientation == CarrouselMenu.ScrollOrientation.Vertical)? ColliderSize.y : ColliderSize.x) * 0.5f / DistanceStep) * DistanceStep - DistanceStep * 0.3f;
		
		float t = _positions[_positions.Count-1] + delta;
		if(t > -offset)
		{
			delta += -offset - t;
		}

		t = _positions[0] + delta;
		if(t < offset)
		{
			delta += offset - t;
		}
		
		return delta;
	}

	protected override void Sort ()
	{
		CheckSelectedIndex();
	}
	
	protected override void SetPositions()
	{
		if (_selectedIndex < 0 || _selectedIndex >= _childs.Count)
			_selectedIndex = 0;

		float offset = Mathf.Floor(ColliderSize.y * 0.5f / DistanceStep) * DistanceStep;
		
		for (int i = 0, index = -_selectedIndex; i < _positions.Count; i++, index = i-_selectedIndex)
		{
			_positions[i] = -index * DistanceStep + offset;
		}
	}
}

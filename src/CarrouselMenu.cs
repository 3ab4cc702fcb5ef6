/*
 * Scrolls a set of KGUI children along one axis by dragging, with momentum, snapping and
 * wrap-around. _positions holds one offset per child, and drags and snaps shift it through Scroll.
 * Sort then moves items that pass _limit to the opposite end and picks the child nearest zero as
 * selected. UpdateChilds turns positions into transform, scale and alpha. Taps on the right or
 * left half of the area snap to the next or previous child. Awake must run before ColliderSize or
 * Orientation is set, since it creates the side colliders they resize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;

public class CarrouselMenu : KGUI 
{
	public delegate void ListHandler(KGUI choise);
	public event ListHandler SelectedChanged;
	
	/// <summary>
	/// Parallel lists: _positions[i] is the scroll offset of _childs[i], and the two are added and
	/// removed together.
	/// </summary>
	protected List<KGUI> _childs = new List<KGUI>();
	protected List<float> _positions = new List<float>();

	[SerializeField]
	Vector2 _colliderSize = Help.TargetScreenSize;

	public Vector2 ColliderSize
	{
		get{return _colliderSize;}
		set
		{
			_colliderSize = value;
			UpdateCollider();
		}
	}
	
	[SerializeField]
	float _distanceStep = 100;
	
	public float DistanceStep
	{
		get
		{
			return _distanceStep;
		}
		
		set
		{
			_distanceStep = value;
			UpdateLimit();
			// Changing the step re-lays positions around the selected child.
			SetPositions();
		}
	}
	
	[SerializeField]
	ScrollOrientation _scrollOrientation;
	
	public ScrollStyle Style = ScrollStyle.Linear;
	public float MomentumForce = 4f;
	public float SnapPerSecond = 100f;
	public float TapSwitchSpeed = 500f;
	public float DeadZone = 1f;
	
	public float ScaleStep = 0.1f;
	public float ScaleToAlpha = 3;
	public float MaxScale = 1f;
	
	public bool TapEnabled = true;
	
	public float ChildsZOffset = 0.1f;
	
	protected int _selectedIndex;
	
	public ScrollOrientation Orientation
	{
		get{return _scrollOrientation;}
		set
		{
			_scrollOrientation = value;
			UpdateCollider();
		}
	}
	
	public KGUI Selected
	{
		get
		{
			if(_childs != null && _childs.Count > 0)
			return _childs[_selectedIndex];
			
			return null;
		}
	}
	
	public void SetSelection(int value)
	{
		_selectedIndex = value;
	}
	
	public int Count
	{
		get
		{
			return _childs.Count;
		}
	}
	
	public KGUI this[int i]
	{
		get
		{
			return _childs[i];
		}
	}

	BoxCollider2D _rCollider;
	BoxCollider2D _lCollider;
	
	int _max;
	int _min;
	protected float _limit;
	
	#region Mono

	/// <summary>
	/// Editor callback after an inspector change; redoes the whole layout.
	/// </summary>
	void OnValidate()
	{
		UpdateLimit();
		SetPositions();
		Sort();
		UpdateChilds();
		UpdateCollider();
	}
	
	protected virtual void Awake()
	{
		_rCollider = new GameObject("Right").AddComponent<BoxCollider2D>();
		_rCollider.transform.parent = transform;
		_rCollider.transform.Translate(0, 0, -0.2f);
		
		_lCollider = new GameObject("Left").AddComponent<BoxCollider2D>();
		_lCollider.transform.parent = transform;
		_lCollider.transform.Translate(0, 0, -0.2f);
		
		PanGesture pan = gameObject.AddComponent<PanGesture>();
		
		// The pan axis is fixed here, so changing Orientation later does not change which drags
		// are tracked.
		if(Orientation == ScrollOrientation.Horizontal )
		{
			pan.ThresholdAxis = TouchScript.Gestures.Simple.SimplePanGesture.Axis.OnlyX;
		}
		else
		{
			pan.ThresholdAxis = TouchScript.Gestures.Simple.SimplePanGesture.Axis.OnlyY;
		}
		
		pan.StateChanged += (object sender, GestureStateChangeEventArgs args) => 
		{
			if(!CanScroll()) return;

			float delta = (Orientation == ScrollOrientation.Horizontal )? pan.LocalDeltaPosition.x : pan.LocalDeltaPosition.y;

			switch(args.State)
			{
			case Gesture.GestureState.Began:
				if(_momentum != null) StopCoroutine(_momentum);
				if(_snaping != null) StopCoroutine(_snaping);
				break;
			case Gesture.GestureState.Changed:
				Scroll(CorrectDelta(delta));
				break;
			case Gesture.GestureState.Ended:
				if(_momentum != null) StopCoroutine(_momentum);
				if(_snaping != null) StopCoroutine(_snaping);
				// Release velocity is the last frame's corrected delta per second, e.g. 12 units
				// in a 0.02 s frame gives 600.
				_momentum = StartCoroutine(Momentum(CorrectDelta(delta) / Time.deltaTime));
				break;
			}
		};

		// RIGHT TAP
		TapGesture rTap = _rCollider.gameObject.AddComponent<TapGesture>();
		rTap.StateChanged += (object sender, GestureStateChangeEventArgs args) => 
		{
			if(TapEnabled && rTap.State == Gesture.GestureState.Ended && _snaping == null)
			{
				// Right half steps forward, wrapping from the last child to the first; ignored
				// while a snap runs.
				_snaping = StartCoroutine(Snap(_selectedIndex == _childs.Count - 1? 0 : _selectedIndex + 1, TapSwitchSpeed));
			}
		};

		// LEFT TAP
		TapGesture lTap = _lCollider.gameObject.AddComponent<TapGesture>();
		lTap.StateChanged += (object sender, GestureStateChangeEventArgs args) => 
		{
			if(TapEnabled && lTap.State == Gesture.GestureState.Ended && _snaping == null)
			{
				// Left half steps back, wrapping from the first child to the last.
				_snaping = StartCoroutine(Snap(_selectedIndex == 0? _childs.Count - 1 : _selectedIndex - 1, TapSwitchSpeed));
			}
		};
	}
	
	protected virtual bool CanScroll()
	{
		return true;
	}
	
	protected override void Start ()
	{
		if(!_isLoaded)
		{
			SetPositions();
			Sort();
			UpdateChilds();
			UpdateCollider();
			_isLoaded = true;
		}
	}
	
	#endregion
	
	#region Manage list

	public void AddChilds(params KGUI[] childs)
	{
		for(int i = 0; i < childs.Length; i++)
		{
			_childs.Add(childs[i]);
			childs[i].transform.parent = transform;
			
			// Each new child starts one step past the last position before SetPositions re-lays
			// the whole row.
			_positions.Add(_positions.Count == 0? 0 : _positions[_positions.Count-1] + _distanceStep);
		}
		
		UpdateLimit();
		SetPositions();
		Sort();
		UpdateChilds();
	}
	
	public void RemoveChilds(params KGUI[] childs)
	{
		for(int i = 0; i < childs.Length; i++)
		{
			int index = _childs.FindIndex(x => x == childs[i]);
			if(index > -1)
			{
				_childs.RemoveAt(index);
				_positions.RemoveAt(index);
			}
		}
		
		UpdateLimit();
		SetPositions();
		Sort();
		UpdateChilds();
	}
	
	public void Clear(bool destroyChilds = false)
	{
		for(int i = 0; i < _childs.Count; i++)
		{
			if(destroyChilds) Destroy(_childs[i].gameObject);
			else _childs[i].transform.parent = null;
		}
		
		// No layout pass follows and _selectedIndex is kept; the next SetPositions resets it to 0
		// if out of range.
		_childs.Clear();
		_positions.Clear();
	}

	#endregion
	
	#region Visual implementation
	
	private void UpdateCollider()
	{
		if(Orientation == ScrollOrientation.Horizontal )
		{
			// Splits the area into two halves: width 800 gives two 400-wide colliders centred at x
			// 200 and -200; in vertical mode the right collider is the top half.
			float hWidth = _colliderSize.x * 0.5f;
			_rCollider.offset = new Vector2(hWidth * 0.5f, 0);
			_rCollider.size = new Vector2(hWidth, _colliderSize.y);
			
			_lCollider.offset = new Vector2(hWidth * (-0.5f), 0);
			_lCollider.size = new Vector2(hWidth, _colliderSize.y);
		}
		else
		{
			float hHeight = _colliderSize.y * 0.5f;
			_rCollider.offset = new Vector2(0, hHeight * 0.5f);
			_rCollider.size = new Vector2(_colliderSize.x, hHeight);
			
			_lCollider.offset = new Vector2(0, hHeight * (-0.5f));
			_lCollider.size = new Vector2(_colliderSize.x, hHeight);
		}
	}
	
	private void UpdateLimit()
	{
		// Recycle bound for Sort: six children and step 100 give (3 + 1) * 100 = 400.
		_limit = (Mathf.RoundToInt(_childs.Count * 0.5f) + 1) * _distanceStep;
	}
	
	protected virtual void SetPositions()
	{
		if(_selectedIndex < 0 || _selectedIndex >= _childs.Count) _selectedIndex = 0;
		// _min and _max index the lowest and highest positions, in index order when horizontal and
		// reversed when vertical, where positions descend.
		_min = Orientation == ScrollOrientation.Horizontal ? 0 : _positions.Count-1;
		_max = Orientation == ScrollOrientation.Horizontal ? _positions.Count-1 : 0;
		
		for(int i = 0, index = -_selectedIndex; i < _positions.Count; i++, index = i-_selectedIndex)
		{
			if(Orientation == ScrollOrientation.Horizontal )
			{
				// Selected child at zero, others a step apart: selection 1 and step 100 give -100,
				// 0, 100, 200 horizontally.
				_positions[i] = index * _distanceStep;
			}
			else
			{
				_positions[i] = -index * _distanceStep;	
			}
		}
	}
	
	protected virtual void Sort()
	{
		int minIndex = _min;
		int maxIndex = _max;
		
		// Walks Count/2 items in from each end. An item below -_limit jumps one step past the
		// current max and becomes the new max. One above _limit jumps one step before the min and
		// becomes the new min. This is what makes the row loop.
		for(int i = 0; i < _positions.Count/2; i++, minIndex++, maxIndex--)
		{
			if(minIndex >= _positions.Count) minIndex = 0;
			if(maxIndex < 0) maxIndex = _positions.Count - 1;
			
			if(_positions[minIndex] < -_limit)
			{
				_positions[minIndex] = _positions[_max] + _distanceStep;
				if(_min == minIndex)
				{
					for(int j = 0; j < _positions.Count; j++)
						if(_positions[j] < _positions[_min]) _min = j;
				}
				_max = minIndex;
			}
			
			if(_positions[maxIndex] > _limit)
			{
				_positions[maxIndex] = _positions[_min] - _distanceStep;
				if(_max == maxIndex)
				{
					for(int j = 0; j < _positions.Count; j++)
						if(_positions[j] > _positions[_max]) _max = j;
				}
				
				_min = maxIndex;
			}
		}
		
		CheckSelectedIndex();
	}
	
	protected virtual void CheckSelectedIndex() 
	{
		int oldIndex = _selectedIndex;
		
		for(int i = 0; i < _positions.Count; i++)
		{
			// Picks the child nearest zero; on a tie the index already chosen stays.
			if(Mathf.Abs(_positions[i]) < Mathf.Abs(_positions[_selectedIndex]))
			{
				_selectedIndex = i;
			}
		}
		
		if(oldIndex != _selectedIndex && SelectedChanged != null)
		{
			SelectedChanged(_childs[_selectedIndex]);
		}
	}
	
	protected virtual float CorrectDelta(float delta)
	{
		return delta;
	}
	
	protected virtual void UpdateChilds()
	{
		for(int i = 0; i < _childs.Count; i++)
		{
			KGUI unit = _childs[i];
			// Size and fade grow with distance in steps: ScaleStep 0.1, step 100 and position 50
			// give relative 0.05, scale 0.95 * MaxScale and, with ScaleToAlpha 3, alpha 1 - 0.05 *
			// 9 = 0.55.
			float relative = Mathf.Abs(_positions[i]) / DistanceStep * ScaleStep;
			float scale = (relative > 1? 0: 1-relative) * MaxScale;
			// Round style also pulls far children inward by their scale.
			float pos = _positions[i] * (Style == ScrollStyle.Round? scale : 1);
			
			if(Orientation == ScrollOrientation.Horizontal )
			{
				unit.transform.localPosition = new Vector3(pos, 0, ChildsZOffset);
			}
			else
			{
				unit.transform.localPosition = new Vector3(0, pos, ChildsZOffset);
			}
			
			unit.transform.localScale = new Vector3(scale, scale, scale);
			
			float opasityByScale = 1 - (relative) * Mathf.Pow(ScaleToAlpha, 2);
			
			unit.Color = new Color(unit.Color.r, unit.Color.g, unit.Color.b, opasityByScale);
		}
	}

	void Scroll(float delta)
	{
		for(int i = 0; i < _positions.Count; i++)
		{
			_positions[i] += delta;
		}
		
		Sort();
		UpdateChilds();
	}
	
	Coroutine _momentum;
	Coroutine _snaping;
	
	/// <summary>
	/// impulse is in units per second. Each frame moves impulse * deltaTime after CorrectDelta and
	/// takes MomentumForce times that move off the impulse, e.g. 600 at 0.02 s moves 12 and leaves
	/// 552.
	/// </summary>
	IEnumerator Momentum(float impulse)
	{
		if(impulse == 0)
		{
			_snaping = StartCoroutine(Snap(_selectedIndex, SnapPerSecond));
		}
		
		if(impulse > 0)
		{
			while(impulse > 0)
			{
				float delta = CorrectDelta(impulse * Time.deltaTime);
					
				impulse -= delta * MomentumForce; 
				
				Scroll(delta);
				
				yield return new WaitForEndOfFrame();
				// Once a frame's move falls under DeadZone, including when an overriding
				// CorrectDelta stops it at an end, the row snaps to the selected child.
				if(delta < DeadZone)
				{
					_snaping = StartCoroutine(Snap(_selectedIndex, SnapPerSecond));
					impulse = 0;
				}
			}
		}
		else
		{
			while(impulse < 0)
			{
				float delta = CorrectDelta(impulse * Time.deltaTime);
							
				impulse -= delta * MomentumForce;
					
				Scroll(delta);
				
				yield return new WaitForEndOfFrame();
				if(delta > -DeadZone)
				{
					_snaping = StartCoroutine(Snap(_selectedIndex, SnapPerSecond));
					impulse = 0;
				}
			}
		}
		
		_momentum = null;
	}
	
	/// <summary>
	/// Moves at speed units per second toward putting toElement at zero, then lands exactly on zero
	/// once within DeadZone.
	/// </summary>
	IEnumerator Snap(int toElement, float speed)
	{
		if(_positions[toElement] > 0)
		{
			while(_positions[toElement] > 0)
			{
				if(_positions[toElement] > DeadZone)
				{
					Scroll(-speed * Time.deltaTime);
				}
				else
				{
					Scroll(-_positions[toElement]);
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			while(_positions[toElement] < 0)
			{
				if(_positions[toElement] < -DeadZone)
				{
					Scroll(speed * Time.deltaTime);
				}
				else
				{
					Scroll(-_positions[toElement]);
				}
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		_snaping = null;
	}
	#endregion

	public override Vector2 Size
	{
		get
		{
			return _colliderSize;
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
			
			for(int i = 0; i < _childs.Count; i++)
			{
				// Only alpha is passed on; each child keeps its own RGB.
				_childs[i].Color = new Color(_childs[i].Color.r, _childs[i].Color.g, _childs[i].Color.b, value.a);
			}
		}
	}
	
	public enum ScrollOrientation
	{
		Horizontal,
		Vertical
	}
	
	public enum ScrollStyle
	{
		Linear,
		Round
	}
}

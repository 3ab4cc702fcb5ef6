/*
 * Turns taps on four named child arrows, and pan gestures over this object, into Move events
 * carrying a Direction; events go out only while isEnabled is set. Awake collects the direct child
 * sprites, which are later used for opacity and colour changes. It then wires a tap gesture to
 * each arrow and a pan gesture to the object. Each tap also swaps the arrow to its pushed sprite
 * for 0.2 seconds. SetSwipeRect adds a trigger collider that defines the area where pans are
 * caught.
 */
using System;
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

public class TouchControl : ActionWrapper
{
	public delegate void MoveDelegate(Direction direction);

	public bool isEnabled = true;

	private tk2dSprite _downArrowSprite;

	private tk2dSprite _upArrowSprite;

	private tk2dSprite _leftArrowSprite;

	private tk2dSprite _rightArrowSprite;

	private List<tk2dBaseSprite> sprites;

	public event MoveDelegate Move;

	/// <summary>
	/// Directions are dropped when there are no subscribers or when isEnabled is false.
	/// </summary>
	private void onMove(Direction direction)
	{
		if (this.Move != null && this.isEnabled)
		{
			this.Move(direction);
		}
	}

	private void Awake()
	{
		int childCount = base.transform.childCount;
		this.sprites = new List<tk2dBaseSprite>();
		// Only direct children that carry a tk2dBaseSprite are collected; deeper descendants are
		// ignored.
		for (int i = 0; i < childCount; i++)
		{
			tk2dBaseSprite component = base.transform.GetChild(i).GetComponent<tk2dBaseSprite>();
			if (component)
			{
				this.sprites.Add(component);
			}
		}
		// All four children must exist under exactly these names for Awake to complete.
		Transform arrowDown = base.transform.FindChild("ArrowDown");
		Transform arrowUp = base.transform.FindChild("ArrowUp");
		Transform arrowLeft = base.transform.FindChild("ArrowLeft");
		Transform arrowRight = base.transform.FindChild("ArrowRight");
		this._downArrowSprite = arrowDown.GetComponent<tk2dSprite>();
		this._upArrowSprite = arrowUp.GetComponent<tk2dSprite>();
		this._leftArrowSprite = arrowLeft.GetComponent<tk2dSprite>();
		this._rightArrowSprite = arrowRight.GetComponent<tk2dSprite>();
		arrowDown.gameObject.AddComponent<TapGesture>().Tapped += delegate(object sender, EventArgs e)
		{
			this.onMove(Direction.Down);
			this.TapAnimation(this._downArrowSprite);
		};
		arrowUp.gameObject.AddComponent<TapGesture>().Tapped += delegate(object sender, EventArgs e)
		{
			this.onMove(Direction.Up);
			this.TapAnimation(this._upArrowSprite);
		};
		arrowLeft.gameObject.AddComponent<TapGesture>().Tapped += delegate(object sender, EventArgs e)
		{
			this.onMove(Direction.Left);
			this.TapAnimation(this._leftArrowSprite);
		};
		arrowRight.gameObject.AddComponent<TapGesture>().Tapped += delegate(object sender, EventArgs e)
		{
			this.onMove(Direction.Right);
			this.TapAnimation(this._rightArrowSprite);
		};
		SimplePanGesture simplePanGesture = base.gameObject.AddComponent<SimplePanGesture>();
		simplePanGesture.PanCompleted += this.pandHandler;
		// Fixed footprint used as this control's size.
		base._size = new Vector2(321f, 107f);
	}

	/// <summary>
	/// Each call adds a new trigger collider. The rect's centre is converted from world to local
	/// space for the offset, while its size is used as given. For example, a rect centred at world
	/// (100,50) on an unscaled object at (80,50) gives offset (20,0).
	/// </summary>
	public void SetSwipeRect(Rect rect)
	{
		BoxCollider2D boxCollider2D = base.gameObject.AddComponent<BoxCollider2D>();
		boxCollider2D.isTrigger = true;
		boxCollider2D.offset = this.transform.worldToLocalMatrix.MultiplyPoint3x4(rect.center);
		boxCollider2D.size = rect.size;
	}

	private void TapAnimation(tk2dSprite sprite)
	{
		base.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionCallFunc(delegate(IActionTarget x)
			{
				// The sequence shows the pushed sprite, waits 0.2 seconds, and then restores the
				// normal one.
				sprite.SetSprite("control_pushed");
			}),
			new ActionDelay(0.2f),
			new ActionCallFunc(delegate(IActionTarget x)
			{
				sprite.SetSprite("control");
			})
		}));
	}

	private void pandHandler(object sender, EventArgs e)
	{
		// Picks the dominant axis of the pan. Ties and zero movement fall to the vertical branch:
		// a delta of (5,−5) gives Down, (−8,3) gives Left, and (0,0) gives Down.
		SimplePanGesture simplePanGesture = (SimplePanGesture)sender;
		if (simplePanGesture)
		{
			Vector3 worldDeltaPosition = simplePanGesture.WorldDeltaPosition;
			if (Math.Abs(worldDeltaPosition.x) > Math.Abs(worldDeltaPosition.y))
			{
				if (worldDeltaPosition.x > 0f)
				{
					this.onMove(Direction.Right);
				}
				else
				{
					this.onMove(Direction.Left);
				}
			}
			else if (worldDeltaPosition.y > 0f)
			{
				this.onMove(Direction.Up);
			}
			else
			{
				this.onMove(Direction.Down);
			}
		}
	}

	/// <summary>
	/// Changes only alpha, keeping each sprite's RGB.
	/// </summary>
	public void SetOpacity(float opacity)
	{
		foreach (tk2dBaseSprite current in this.sprites)
		{
			Color color = current.color;
			color.a = opacity;
			current.color = color;
		}
	}

	public override Color Color
	{
		get
		{
			return this._color;
		}
		// Replaces every collected sprite's whole colour, alpha included, which overrides an
		// earlier SetOpacity.
		set
		{
			this._color = value;
			foreach (tk2dBaseSprite current in this.sprites)
			{
				current.color = value;
			}
		}
	}
}

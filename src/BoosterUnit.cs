/*
 * One booster type in the bar, made of a sprite chosen by Type, a round shadow, a lazily built
 * counter label and a tap gesture that raises OnTap. The counter label fades out at a count of one
 * and back in when the count rises to two, so only stacks show a number.
 */
using UnityEngine;
using Alpha;
using TouchScript.Gestures;

public class BoosterUnit : KGUI
{
	public delegate void BoosterHandler(BoosterUnit unit);
	public BoosterHandler OnTap;
	
	public AbstractObject.ObjectType Type;
	TapGesture _tap;
	tk2dSprite objectSprite;
	tk2dSprite shadowSprite;
	KText _counterLabel;
	protected KText CounterLabel
	{ 
		get
		{
			// Built on first use, so AddCounter works whether or not Load has run.
			if(_counterLabel == null)
			{
				_counterLabel = new GameObject("Counter").AddComponent<KText>();
				_counterLabel.transform.parent = transform;
				_counterLabel.Position = new Vector3(30, -18, -1);
				_counterLabel.FontPath = "Fonts/MACHIN-3";
				_counterLabel.FontSize = 30;
				_counterLabel.Load();
			}
			return _counterLabel;
		}
	}
	
	int _counter;

	public override void Load()
	{
		tk2dSpriteCollectionData spriteCollection = Resources.Load<tk2dSpriteCollectionData>("Atlases/Objects Data/Objects");
		
		objectSprite = gameObject.AddComponent<tk2dSprite>();
		// Type must be set before Load, since the sprite name is read from it here.
		objectSprite.SetSprite(spriteCollection, GetSpriteName());

		shadowSprite = new GameObject("boosterShadow").AddComponent<tk2dSprite>();
		shadowSprite.SetSprite(spriteCollection, "shadow_round");
		shadowSprite.transform.parent = transform;
		shadowSprite.transform.localPosition = new Vector3(0f, -30f, 0.1f);

		// Adds the unit's first booster to the counter.
		AddCounter(1);
		
		gameObject.AddComponent<BoxCollider2D>();
		_tap = gameObject.AddComponent<TapGesture>();
		_tap.Tapped += (object sender, System.EventArgs e) =>
		{
			if(OnTap != null) OnTap(this);
		};
	}
	
	public void PickAnimation()
	{
		float time = 0.13f;
		
		// Four 0.13 s steps: grow to 2, back to 1, up to 1.5, back to 1, about half a second in
		// all.
		RunAction(new ActionSequence(
			new ActionScaleTo(2, time, Axes.All),
			new ActionScaleTo(1, time, Axes.All),
			new ActionScaleTo(1.5f, time, Axes.All),
			new ActionScaleTo(1, time, Axes.All)));
	}
	
	string GetSpriteName()
	{
		switch(Type)
		{
		case AbstractObject.ObjectType.FreezBomb:
			return "freeze";
		case AbstractObject.ObjectType.Rainbow:
			return "rainbow";
		case AbstractObject.ObjectType.Bomb:
			return "bomb";
		case AbstractObject.ObjectType.SafeZone:
			return "shield";
		case AbstractObject.ObjectType.Trap:
			return "trap_0";
		}
		// Types without a case fall through to this message string, which is passed to SetSprite
		// as the name.
		return "can't find sprite for booster " + Type.ToString();
	}
	
	public void AddCounter(int value)
	{
		_counter += value;
		CounterLabel.Text = _counter.ToString();
		if(_counter == 1) CounterLabel.RunAction(new ActionOpacityTo(0, 0.5f));
		else if(_counter == 2 && value > 0) CounterLabel.RunAction(new ActionOpacityTo(1, 0.5f));
	}
	
	public int Counter()
	{
		return _counter;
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
			if(objectSprite)
			{
				objectSprite.color = value;
			}
			
			if(shadowSprite)
			{
				shadowSprite.color = value;
			}

			if(_counterLabel)
			{
				// A faded-out label stays hidden when the unit's colour changes.
				if(_counterLabel.Color.a > 0) _counterLabel.Color = value;
			}
		}
	}
}

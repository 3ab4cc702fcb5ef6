/*
 * Adds slide-and-stretch transitions to Dialog. Each one runs a 0.5-second exponentially eased
 * scale and move together, and only after it finishes does it call the Dialog base method, which
 * re-enables touch or releases the dialog. Entering dialogs start at zero width, 0.6 screen widths
 * to one side, and grow into the centre. Leaving dialogs shrink to zero width while sliding 0.6
 * screen widths away.
 */
using Alpha;
using UnityEngine;

public class BaseAnimationDialog : Dialog
{
	public override void AnimateIn()
	{
		base.transform.localScale = new Vector3(0f, 1f, 1f);
		base.transform.localPosition = new Vector3(Help.TargetScreenSize.x * -0.6f, 0f, 0f);
		base.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionEaseExponentialInOut(new ActionUnion(new ActionFiniteTime[]
			{
				new ActionScaleTo(1f, 0.5f, Axes.All),
				new ActionPositionTo(Vector3.zero, 0.5f)
			})),
			new ActionCallFunc(delegate(IActionTarget arg)
			{
				base.AnimateIn();
			})
		}));
	}

	/// <summary>
	/// Mirrors AnimateIn, but the dialog enters from the right instead of the left.
	/// </summary>
	public override void FastAnimateIn()
	{
		base.transform.localScale = new Vector3(0f, 1f, 1f);
		base.transform.localPosition = new Vector3(Help.TargetScreenSize.x * 0.6f, 0f, 0f);
		base.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionEaseExponentialInOut(new ActionUnion(new ActionFiniteTime[]
			{
				new ActionScaleTo(1f, 0.5f, Axes.All),
				new ActionPositionTo(Vector3.zero, 0.5f)
			})),
			new ActionCallFunc(delegate(IActionTarget arg)
			{
				base.FastAnimateIn();
			})
		}));
	}

	public override void AnimateOut(Dialog.CloseBehavior afterClose = Dialog.CloseBehavior.Destroy)
	{
		base.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionEaseExponentialInOut(new ActionUnion(new ActionFiniteTime[]
			{
				new ActionScaleTo(0f, 1f, 0.5f, Axes.All),
				new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * 0.6f, 0f, 0f), 0.5f)
			})),
			new ActionCallFunc(delegate(IActionTarget arg)
			{
				base.AnimateOut(afterClose);
			})
		}));
	}

	/// <summary>
	/// The base step runs before the animation, so the dialog is released from back-button handling
	/// and the next dialog is shown fast at once, while this one slides left and is then destroyed.
	/// The afterClose argument is not read.
	/// </summary>
	public override void FastAnimateOut(Dialog.CloseBehavior afterClose = Dialog.CloseBehavior.Destroy)
	{
		base.FastAnimateOut(Dialog.CloseBehavior.JustShowNext);
		base.RunAction(new ActionSequence(new ActionFiniteTime[]
		{
			new ActionEaseExponentialInOut(new ActionUnion(new ActionFiniteTime[]
			{
				new ActionScaleTo(0f, 1f, 0.5f, Axes.All),
				new ActionPositionBy(new Vector3(Help.TargetScreenSize.x * -0.6f, 0f, 0f), 0.5f)
			})),
			new ActionCallFunc(delegate(IActionTarget arg)
			{
				Object.Destroy(base.gameObject);
			})
		}));
	}
}

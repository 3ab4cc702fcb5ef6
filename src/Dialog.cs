/*
 * Base for modal dialogs, where every close goes through OnCloseHandler. Awake seeds that handler
 * with OnClosing, so OnClosing runs before any handlers added later. isOpening stays true until an
 * AnimateIn variant finishes, and isClosing is set when closing starts; while either flag is set,
 * the back button gets no action. PostAnimateOut decides what happens once the exit animation
 * ends.
 */
using Alpha;
using System;
using UnityEngine;

public class Dialog : KGUI, IBackCatcher
{
	public enum CloseBehavior
	{
		Destroy,
		Hide,
		JustShowNext
	}

	public const int LAYER = 8;

	public const int ORDER = 1;

	public DialogHandler OnCloseHandler { get; set; }

	public System.Action CallBack { get; set; }

	public DialogResult DefaultCloseAnswer = DialogResult.Cancel;

	protected bool isClosing;

	protected bool isOpening = true;

	protected virtual void Awake()
	{
		OnCloseHandler += OnClosing;
	}

	protected virtual void OnClosing(DialogResult result)
	{
		isClosing = true;
		// Touch stays off until ShowNext or the next dialog's entry turns it back on. The fast
		// exit is chosen while the pool still holds pre-empted priority dialogs.
		SceneController.Instance.TouchEnabled = false;
		if (SceneController.Instance.DialogsPool.IsBackAction)
		{
			FastAnimateOut();
		}
		else
		{
			AnimateOut();
		}
	}

	public virtual void AnimateIn()
	{
		PostAnimateIn();
	}

	public virtual void FastAnimateIn()
	{
		PostAnimateIn();
	}

	private void PostAnimateIn()
	{
		isOpening = false;
		SceneController.Instance.TouchEnabled = true;
	}

	public virtual void AnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
	{
		PostAnimateOut(afterClose);
	}

	public virtual void FastAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
	{
		PostAnimateOut(afterClose);
	}

	/// <summary>
	/// Hide keeps the object for reuse. JustShowNext releases the dialog and shows the next one
	/// fast without destroying it. Destroy also runs CallBack before showing the next dialog and
	/// then destroys the object.
	/// </summary>
	private void PostAnimateOut(CloseBehavior afterClose = CloseBehavior.Destroy)
	{
		switch (afterClose)
		{
		case CloseBehavior.Hide:
			Visible = false;
			break;
		case CloseBehavior.JustShowNext:
			BackButtonHelper.Instance.Free(this);
			SceneController.Instance.DialogsPool.ShowNext(true);
			break;
		case CloseBehavior.Destroy:
		{
			BackButtonHelper.Instance.Free(this);
			if (CallBack != null)
			{
				CallBack();
			}
			SceneController.Instance.DialogsPool.ShowNext();
			UnityEngine.Object.Destroy(base.gameObject);
			break;
		}
		}
	}

	public void InvokeClosing(DialogResult res)
	{
		OnCloseHandler(res);
	}

	public virtual System.Action OnBackButtonPressed
	{
		get
		{
			if (isClosing || isOpening)
			{
				return null;
			}
			return delegate
			{
				OnCloseHandler(DefaultCloseAnswer);
			};
		}
	}
}

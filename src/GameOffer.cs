/*
 * An abstract base for offer dialogs that count down a time limit. Subclasses set OfferTime, and
 * Update lowers it each frame, raising Timer once per whole second and OfferResult with Timeout
 * when it reaches zero. OnBeforeAccepting and OnOfferResult pause and resume that countdown around
 * an accept, switching scene touch input and the interface lock hooks.
 */
using System;
using Alpha;
using UnityEngine;

public abstract class GameOffer : KGUI
{
	public static string OfferAtlas = "Atlases/Dialogs Data/Dialogs";

	protected static  string _timeLeftFormat;

	private float	_offerTime;
	private int		_offerITime;
	protected bool	_offerTimerPaused;
	protected bool	_inProgress;

	protected GameOffer()
	{
	}

	public event EventHandler BeforeAccepting;

	public event GameOfferResultDelegate OfferResult;

	public event GameOfferTimerDelegate Timer;

	public static bool IsAllForFree
	{
		get
		{
			return uxAssembly.Instance.CheatMode;
		}
	}

	protected static Vector2 OfferDefaultSize
	{
		get
		{
			return DialogButton.SIZE;
		}
	}

	public static string	TimeLeftFormat
	{
		get
		{
			return _timeLeftFormat;
		}
	}

	public bool IsInProgress
	{
		get
		{
			return _inProgress;
		}
	}

	public float OfferTime
	{
		get
		{
			return _offerTime;
		}
		set
		{
            _offerTime = value;
			if (_offerTime < 0)
			{
				_offerTime = 0;
			}
			// The stored whole-second mark is one above the current value, so the first frame
			// reports a tick. Setting 10.5 stores 11, and the next Update sees 10 and raises
			// Timer(10).
			_offerITime = 1 + (int)_offerTime;
			UpdateView();
		}
	}

	protected virtual void Awake()
	{
		// The format is static, so it is set once and shared by all offers.
		if (_timeLeftFormat == null)
		{
			_timeLeftFormat = "{0}:{1:00}:{2:00}";
		}
	}

	protected virtual void Update()
    {
		if (!_offerTimerPaused && _offerTime > 0)
		{
			_offerTime -= Time.deltaTime;
			if (_offerTime <= 0)
			{
				_offerTime = 0;
				OnOfferResult(GameOfferResultCode.Timeout);
			}
			else if (_offerITime != (int)_offerTime)
			{
				_offerITime = (int)_offerTime;
                OnOfferTimer(_offerITime);
			}
		}
	}

	protected virtual void	OnBeforeAccepting()
	{
		SceneController.Instance.TouchEnabled = false;
		LockInterface();
		_offerTimerPaused = true;
		if (BeforeAccepting != null)
		{
			BeforeAccepting(this, null);
		}
	}
	
	protected virtual void	OnOfferResult(GameOfferResultCode result)
	{
		SceneController.Instance.TouchEnabled = true;
		_offerTimerPaused = false;
		// Zeroing the time on Accepted stops Update from counting down further. A Timeout leaves
		// the interface locked.
		if (result == GameOfferResultCode.Accepted)
		{
			_offerITime = 0;
			_offerTime = 0;
		}
		if (result != GameOfferResultCode.Timeout)
		{
			UnlockInterface();
		}
		if (OfferResult != null)
		{
			OfferResult(this, result);
		}
	}

	protected virtual void	OnOfferTimer(float seconds)
	{
		if (Timer != null)
		{
			Timer(this, seconds);
		}
	}

	protected virtual void	LockInterface()
	{
	}

	protected virtual void	UnlockInterface()
	{
	}

	protected virtual void	UpdateView()
	{
	}
}

/*
 * Keeps a single menu page and swaps pages by sliding the old one out and the new one in. Back
 * presses are ignored while a slide runs, and an Options or leaderboard request opens UI without
 * changing the page.
 */
using Alpha;
using Alpha.Dialogs;

using System;
using tk2dRuntime;

using UnityEngine;



public class MenuController : KGUI, IBackCatcher
{
	protected MenuPage _currentPageObject;
	protected bool _inSwitchAction;

	/// <summary>
	/// Each read builds a new delegate; it does nothing during a slide or when no page is loaded.
	/// </summary>
	public System.Action OnBackButtonPressed
	{
		get
        {
            return new System.Action(() =>
            {
				if (_inSwitchAction || _currentPageObject == null)
				{
					return;
				}
				
				_currentPageObject.OnBackButtonPressed(this);

			});
        }
	}

	/// <summary>
	/// _delta is where the new page starts, and the old page moves by -_delta. For Medals, (0, H)
	/// brings the new page down from one screen above while the old page drops by H. The first page
	/// is placed at the origin with no animation.
	/// </summary>
	public void SwithToPage(MenuPageType page)
	{
		MenuPage _nextPage = null;
		Vector3 _delta = Vector3.zero;

		switch (page)
		{
			case MenuPageType.Main:
				_nextPage = (new GameObject("MenuPage")).AddComponent<MainMenuPage>();
				_delta = Vector3.zero;
				_delta = new Vector3(0, -Help.TargetScreenSize.y, 0);
				break;
			case MenuPageType.Medals:
				_nextPage = (new GameObject("MenuPage")).AddComponent<MenuMedalsPage>();
				_delta = new Vector3(0, Help.TargetScreenSize.y, 0);
				break;
			case MenuPageType.Skins:
				_nextPage = (new GameObject("MenuPage")).AddComponent<SkinSelectPage>();
				_delta = new Vector3(0, Help.TargetScreenSize.y, 0);
				break;
            case MenuPageType.Options:
                SceneController.Instance.DialogsPool.ShowDialog(OptionDialog.CreateDialog("Options"));
                return;
			case MenuPageType.Result:
				_nextPage = (new GameObject("ResultPage")).AddComponent<ResultPage>();
				_delta = Vector3.zero;
				_delta.x = Help.TargetScreenSize.x;
				_delta.y = Help.TargetScreenSize.y;
				break;
            case MenuPageType.GC:
                ralnoBex.GameCenter.uxGameCenterManager.Instance.ShowLeaderboards();
                return;
		}

		_nextPage.Load(this);

		if (_currentPageObject == null)
		{
			_currentPageObject = _nextPage;
			BackButtonHelper.Instance.Add(this);
			_currentPageObject.transform.parent = transform;
			_currentPageObject.transform.localPosition = new Vector3(0, 0, 0);
			_currentPageObject.OnEnterTransitionComplete();
		}
		else
		{

			SceneController.Instance.TouchEnabled = false;

			_currentPageObject.RunAction(
				new ActionSequence(
					new ActionEaseExponentialInOut(new ActionPositionBy(-_delta, 0.5F)),
					new ActionDestroy(_currentPageObject.gameObject)
				));


			// Set before the slide so back presses are ignored until the new page finishes
			// entering.
			_inSwitchAction = true;
			_currentPageObject = _nextPage;
            _currentPageObject.transform.parent = transform;
			_currentPageObject.transform.localPosition = _delta;
			_currentPageObject.RunAction(
				new ActionSequence(
					new ActionEaseExponentialInOut(
						new ActionPositionTo(0, 0, 0, 0.5F)),
					new ActionCallFunc(target =>
					{
						_currentPageObject.OnEnterTransitionComplete();
						_inSwitchAction = false;
					})
				));

		}
	}

    /// <summary>
    /// Overridden with an empty body, so this class does no cleanup on destroy.
    /// </summary>
    protected override void OnDestroy()
    {
    }
}

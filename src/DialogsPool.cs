/*
 * Schedules modal dialogs under a single modal camera. ShowDialog adds to a first-in first-out
 * queue. ShowDialogImmediate pre-empts the current dialog by pushing it, then the new one, onto a
 * last-in first-out stack. ShowNext always drains the stack before the queue, so a pre-empted
 * dialog reappears before anything that was queued. While a dialog is current, the camera is
 * active and scene touch is off.
 */
using System.Collections.Generic;
using Alpha;
using TouchScript;
using TouchScript.Layers;
using UnityEngine;

public class DialogsPool
{
	private GameObject _camera;

	private Queue<Dialog> _basePool = new Queue<Dialog>();

	private Stack<Dialog> _priorityPool = new Stack<Dialog>();

	private Dialog _current;

	private CameraLayer2D _cameraLayer;

	public DialogsPool()
	{
		// The camera starts inactive, with a box collider the size of the target screen, and its
		// touch layer is registered at index 0.
		_camera = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/modalCamera"));
		_camera.transform.position = Help.ScreenCenter;
		_camera.SetActive(false);
		BoxCollider2D boxCollider2D = _camera.AddComponent<BoxCollider2D>();
		boxCollider2D.size = Help.TargetScreenSize;
		_cameraLayer = _camera.GetComponent<CameraLayer2D>();
		TouchManager.Instance.AddLayer(_cameraLayer, 0);
	}

	public bool IsBackAction
	{
		get
		{
			return _priorityPool.Count > 0;
		}
	}

	public int Length
	{
		get
		{
			return _basePool.Count;
		}
	}

	public void ShowDialog(Dialog dialog)
	{
		SoundManager.Instance.PlaySfx("Audio/Sfx/window_app");
		_basePool.Enqueue(dialog);
		dialog.Visible = false;
		dialog.transform.parent = _camera.transform;
		// A queued dialog waits hidden until the current one finishes and PostAnimateOut calls
		// ShowNext.
		if (_current == null)
		{
			ShowNext();
		}
	}

	public void ShowDialogImmediate(Dialog dialog)
	{
		if (_current == null)
		{
			ShowDialog(dialog);
			return;
		}
		// Push order matters: the new dialog goes on top, so it pops first and the hidden current
		// dialog pops after it closes.
		_priorityPool.Push(_current);
		_current.AnimateOut(Dialog.CloseBehavior.Hide);
		_current = null;
		_priorityPool.Push(dialog);
		dialog.Visible = false;
		dialog.transform.parent = _camera.transform;
		ShowNext();
	}

	public void ShowNext(bool fast = false)
	{
		if (_basePool.Count == 0 && _priorityPool.Count == 0)
		{
			_current = null;
			SceneController.Instance.TouchEnabled = true;
			_camera.SetActive(false);
			return;
		}
		SceneController.Instance.TouchEnabled = false;
		_camera.SetActive(true);
		// Moves the modal layer back to index 0 if another layer has taken that slot.
		int index = TouchManager.Instance.Layers.IndexOf(_cameraLayer);
		if (index > 0)
		{
			TouchManager.Instance.ChangeLayerIndex(index, 0);
		}
		if (_priorityPool.Count > 0)
		{
			_current = _priorityPool.Pop();
			if (fast)
			{
				_current.FastAnimateIn();
			}
			else
			{
				_current.AnimateIn();
			}
		}
		else
		{
			// Queued dialogs always use the normal entry animation, whatever the fast flag says.
			_current = _basePool.Dequeue();
			_current.AnimateIn();
		}
		BackButtonHelper.Instance.Add(_current);
		_current.Visible = true;
	}

	public int Count
	{
		get
		{
			return _basePool.Count + _priorityPool.Count;
		}
	}

	public Transform Root
	{
		get
		{
			return _camera.transform;
		}
	}
}

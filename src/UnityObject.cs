/*
 * MonoBehaviour base that reads its Transform once and returns the cached reference on later
 * reads.
 */
using UnityEngine;

public class UnityObject : MonoBehaviour
{
	Transform _transform;
	public new Transform transform
	{
		get
		{
			if (_transform == null)
			{
				_transform = base.transform;
			}
			return _transform;
		}
	}
}

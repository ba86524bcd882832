using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
	/// <summary>
	/// Copies of a prefab kept under a parent. An inactive copy is free: AcquireObject activates and
	/// returns one, and deactivating it hands it back. The pool starts with initialSize copies and,
	/// when none is free, grows by growBy more.
	/// </summary>
	public class DynamicGameObjectPool
	{
		private GameObject _prefab;
		private int _growBy;
		private Transform _parent;
		private List<GameObject> _objects = new List<GameObject>();

		public DynamicGameObjectPool(GameObject prefab, int initialSize, int growBy, Transform parent)
		{
			_prefab = prefab;
			_growBy = growBy;
			_parent = parent;
			Grow(initialSize);
		}

		public GameObject AcquireObject()
		{
			GameObject obj = null;
			for (int i = 0; i < _objects.Count && obj == null; i++)
			{
				// Copies destroyed with their parent read as null and are skipped.
				if (_objects[i] != null && !_objects[i].activeSelf)
				{
					obj = _objects[i];
				}
			}
			if (obj == null)
			{
				obj = Grow(Mathf.Max(1, _growBy));
			}
			obj.SetActive(true);
			return obj;
		}

		/// <summary>
		/// Adds count inactive copies and returns the first of them.
		/// </summary>
		private GameObject Grow(int count)
		{
			GameObject first = null;
			for (int i = 0; i < count; i++)
			{
				GameObject obj = Object.Instantiate(_prefab, _parent);
				obj.SetActive(false);
				_objects.Add(obj);
				if (first == null)
				{
					first = obj;
				}
			}
			return first;
		}
	}
}

/*
 * A generic dictionary that Unity can serialize, because it stores its entries as parallel key and
 * value arrays. Members of IDictionary forward to a private Dictionary that is created lazily, so
 * an instance with no entries keeps it null. Before serialization the entries are copied into the
 * arrays, and after deserialization the dictionary is rebuilt from them and the arrays are
 * dropped. Subclasses close the generic types so that the inspector and serializer can handle
 * them.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public abstract class DrawableDictionary
{
}


[Serializable()]
public class SerializableDictionaryBase<TKey, TValue>
				: DrawableDictionary, IDictionary<TKey, TValue>, ISerializationCallbackReceiver
{
	#region NonSerialized Fields

	/// <summary>
	/// Runtime store, rebuilt from the arrays on load; null until something is added or a
	/// Keys/Values/setter access creates it.
	/// </summary>
	[NonSerialized()]
	private Dictionary<TKey, TValue> _dict;

	#endregion

	#region Serialized Fields

	/// <summary>
	/// Filled only around serialization; `_keys[i]` pairs with `_values[i]`.
	/// </summary>
	[SerializeField()]
	private TKey[] _keys;
	[SerializeField()]
	private TValue[] _values;

	#endregion
	#region Ctor

	public SerializableDictionaryBase()
	{

	}

	#endregion

	#region IDictionary<TKey,TValue>

	public int Count
	{
		get { return _dict != null ? _dict.Count : 0; }
	}

	public void Add(TKey key, TValue value)
	{
		if (_dict == null)
		_dict = new Dictionary<TKey, TValue>();
		_dict.Add(key, value);
	}

	public bool ContainsKey(TKey key)
	{
		if (_dict == null)
			return false;
		return _dict.ContainsKey(key);
	}

	public ICollection<TKey> Keys
	{
		get {
			if (_dict == null)
				_dict = new Dictionary<TKey, TValue>();
			return _dict.Keys;
		}
	}

	public bool Remove(TKey key)
	{
		if (_dict == null)
			return false;
		return _dict.Remove(key);
	}

	public bool TryGetValue(TKey key, out TValue value)
	{
		if (_dict == null)
		{
			value = default(TValue);
			return false;
		}
		return _dict.TryGetValue(key, out value);
	}

	public ICollection<TValue> Values
	{
		get {
			if (_dict == null)
				_dict = new Dictionary<TKey, TValue>();
			return _dict.Values; 
		}
	}

	public TValue this[TKey key]
	{
		get
		{
			// A dictionary that was never created throws the same exception as a missing key.
			if (_dict == null)
				throw new KeyNotFoundException();
			return _dict[key];
		}
		set
		{
			if (_dict == null)
				_dict = new Dictionary<TKey, TValue>();
			_dict[key] = value;
		}
	}

	public void Clear()
	{
		if (_dict != null)
			_dict.Clear();
	}

	void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
	{
		if (_dict == null)
			_dict = new Dictionary<TKey,TValue>();
		((ICollection<KeyValuePair<TKey, TValue>>)_dict).Add(item);
	}

	bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
	{
		if (_dict == null)
			return false;
		return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Contains(item);
	}

	void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
	{
		if (_dict == null)
			return;
		((ICollection<KeyValuePair<TKey, TValue>>)_dict).CopyTo(array, arrayIndex);
	}

	bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
	{
		if (_dict == null)
			return false;
		return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Remove(item);
	}

	bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
	{
		get { return false; }
	}

	/// <summary>
	/// Returns the struct enumerator of a fresh empty dictionary when nothing is stored, so foreach
	/// works without a null check.
	/// </summary>
	public Dictionary<TKey, TValue>.Enumerator GetEnumerator()
	{
		if (_dict == null)
			return new Dictionary<TKey, TValue>().GetEnumerator();
		return _dict.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		if (_dict == null)
			return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
		return ((IEnumerable)_dict).GetEnumerator();
	}

	IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
	{
		if (_dict == null)
			return Enumerable.Empty<KeyValuePair<TKey, TValue>>().GetEnumerator();
		return ((IEnumerable<KeyValuePair<TKey, TValue>>)_dict).GetEnumerator();
	}

	#endregion

	#region ISerializationCallbackReceiver

	/// <summary>
	/// Rebuilds the dictionary from the parallel arrays. The indexer is used, so a duplicated key
	/// keeps its last value instead of throwing.
	/// </summary>
	void ISerializationCallbackReceiver.OnAfterDeserialize()
	{
		if (_keys != null && _values != null)
		{
			if (_dict == null)
				_dict = new Dictionary<TKey, TValue>(_keys.Length);
			else
			_dict.Clear();

			for (int i = 0; i < _keys.Length; ++i)
			{
				// When there are more keys than values, the extra keys get default(TValue); with 3
				// keys and 2 values the third key maps to default.
				if (i < _values.Length)
					_dict[_keys[i]] = _values[i];
				else
					_dict[_keys[i]] = default(TValue);
			}
		}
		// The arrays are cleared after the rebuild, so the dictionary alone holds the data until
		// the next serialization.
		_keys = null;
		_values = null;
	}

	void ISerializationCallbackReceiver.OnBeforeSerialize()
	{
		// An empty or never-created dictionary serializes as null arrays.
		if (_dict != null && _dict.Count > 0)
		{
			int n = _dict.Count;
			_keys = new TKey[n];
			_values = new TValue[n];
			int i = 0;
			var e = _dict.GetEnumerator();
			while (e.MoveNext())
			{
				_keys[i] = e.Current.Key;
				_values[i] = e.Current.Value;
				++i;
			}
		}
		else
		{
			_keys = null;
			_values = null;
		}
	}

	#endregion
}

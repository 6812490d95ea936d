/*
 * Keeps one entry type's factories keyed by string identifier, registers the instance with
 * DirectoryMaster on Awake and fills the table through the subclass's InitDirectory only when
 * registration succeeds. Create looks up a factory, runs it and stamps the identifier and display
 * name on the result. Add refuses an identifier that any registered directory of T already holds,
 * while Set first clears it elsewhere. The enum overloads convert with TagSystem.EnumToString and
 * defer to the string versions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Directory<T> : MonoBehaviour where T : class, DirectoryEntry
{
	/// <summary>
	/// Null until Awake runs, which is why DirectoryMaster.GetFactory checks it before use.
	/// </summary>
	public Dictionary<string, Func<T>> factoryDictionary { get; protected set; }
	
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private void Awake()
	{
		factoryDictionary = new Dictionary<string, Func<T>>();
		// Registration comes first so that the DirectoryMaster.Has<T> check inside Add already
		// sees this directory. A refused duplicate skips InitDirectory.
		if (DirectoryMaster.AddDirectory(this))
		{
			InitDirectory();
		}
	}
	private void OnApplicationQuit()
	{
		// Drops the static registry for every entry type, not just this directory's.
		DirectoryMaster.Reset();
	}
	
	public abstract T Empty();
	protected abstract void InitDirectory();
	
	/// <summary>
	/// Returns null for an unknown identifier or when the factory itself returns null.
	/// Dictionary.ContainsKey throws on a null key, and DirectoryMaster.Create filters null before
	/// calling.
	/// </summary>
	public T Create(string identifier)
	{
		// Attempt to create a new DirectoryEntry of type T with identifier
		if (!factoryDictionary.ContainsKey(identifier))
		{
			return null;
		}
		T result = factoryDictionary[identifier]();
		if (result != null)
		{
			result.identifier = identifier;
			result.identifierName = TagSystem.StringToDisplayString(identifier);
		}
		return result;
	}
	
	public T Create<K>(K identifierValue) where K : Enum
	{
		// Attempt to create a new DirectoryEntry of type T with identifier
		string identifier = TagSystem.EnumToString(identifierValue);
		if (!factoryDictionary.ContainsKey(identifier))
		{
			return null;
		}
		T result = factoryDictionary[identifier]();
		if (result != null)
		{
			result.identifier = identifier;
			// The display name comes from the enum value itself, not from the converted string as
			// in the string overload.
			result.identifierName = TagSystem.EnumToDisplayString(identifierValue);
		}
		return result;
	}

	public virtual bool Add(string identifier, Func<T> factoryFunc)
	{
		if (identifier == null || factoryFunc == null)
		{
			return false;
		}
		// An existing factory under this identifier in any registered directory of T is kept and
		// the new registration is ignored; use Set to replace it.
		if (DirectoryMaster.Has<T>(identifier))
		{
			Debug.LogWarning("Trying to add " + typeof(T) + " with identifier '" + identifier + "' when it already exists in DirectoryMaster, ignoring new entry.");
			return false;
		}
		return factoryDictionary.TryAdd(identifier, factoryFunc);
	}
	
	public virtual bool Set(string identifier, Func<T> factoryFunc)
	{
		if (identifier == null || factoryFunc == null)
		{
			return false;
		}
		// DirectoryMaster.Remove<T> stops at the first directory holding the identifier, which may
		// or may not be this one. The local Remove then clears this table too, so TryAdd succeeds
		// here.
		if (DirectoryMaster.Remove<T>(identifier))
		{
			Debug.LogWarning("Trying to set " + typeof(T) + " with identifier '" + identifier + "' when it already exists in DirectoryMaster, replacing old entry with new entry.");
		}
		Remove(identifier);
		return factoryDictionary.TryAdd(identifier, factoryFunc);
	}
	
	public virtual bool Has(string identifier)
	{
		if (identifier == null)
		{
			return false;
		}
		return factoryDictionary.ContainsKey(identifier);
	}

	/// <summary>
	/// Touches only this directory; DirectoryMaster.Remove&lt;T&gt; searches all directories of T.
	/// </summary>
	public virtual bool Remove(string identifier)
	{
		if (identifier == null)
		{
			return false;
		}
		return factoryDictionary.Remove(identifier);
	}

	/// <summary>
	/// Forwarding to the virtual string methods means an override of a string version also governs
	/// its enum counterpart.
	/// </summary>
	public virtual bool Add<K>(K identifierValue, Func<T> factoryFunc) where K : Enum
	{
		if (identifierValue == null || factoryFunc == null)
		{
			return false;
		}
		string identifier = TagSystem.EnumToString(identifierValue);
		return Add(identifier, factoryFunc);
	}
	
	public virtual bool Set<K>(K identifierValue, Func<T> factoryFunc) where K : Enum
	{
		if (identifierValue == null || factoryFunc == null)
		{
			return false;
		}
		string identifier = TagSystem.EnumToString(identifierValue);
		return Set(identifier, factoryFunc);
	}
	
	public virtual bool Has<K>(K identifierValue) where K : Enum
	{
		if (identifierValue == null)
		{
			return false;
		}
		string identifier = TagSystem.EnumToString(identifierValue);
		return Has(identifier);
	}

	public virtual bool Remove<K>(K identifierValue) where K : Enum
	{
		if (identifierValue == null)
		{
			return false;
		}
		string identifier = TagSystem.EnumToString(identifierValue);
		return Remove(identifier);
	}
}

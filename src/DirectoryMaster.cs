/*
 * Acts as a static registry that maps each entry type T to the Directory<T> instances registered
 * for it, in registration order. Every lookup walks that list and the first directory that answers
 * wins, so order decides which factory serves an identifier. The typed helpers CharacterItem,
 * Item, CombatAbility and CombatAbilityEffect wrap Create, post-process items, and on a miss log a
 * warning and return a placeholder from the matching directory's static CreateEmpty method. Reset
 * discards the whole map, and the next access starts again from an empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DirectoryMaster
{
	/// <summary>
	/// Created lazily by the directories getter and set back to null by Reset, so registration
	/// after a Reset begins from an empty map.
	/// </summary>
	private static Dictionary<Type, List<object>> singletonInstance;
	private static Dictionary<Type, List<object>> directories
	{
		get
		{
			if (singletonInstance == null)
			{
				singletonInstance = new Dictionary<Type, List<object>>();
			}
			return singletonInstance;
		}
	}
	
	/// <summary>
	/// Returns false for a null directory or when an instance of the same concrete class is already
	/// registered for T. Two different subclasses of Directory&lt;T&gt; can both be registered;
	/// their order in the list sets lookup priority.
	/// </summary>
	public static bool AddDirectory<T>(Directory<T> directory) where T : class, DirectoryEntry
	{
		if (directory == null)
		{
			Debug.LogWarning("Trying to add a null Directory in DirectoryMaster, ignoring duplicated directory.");
			return false;
		}
		if (!directories.ContainsKey(typeof(T)))
		{
			directories.TryAdd(typeof(T), new List<object>());
		}
		List<object> dicts = directories[typeof(T)];
		foreach (object dict in dicts)
		{
			// The comparison uses runtime types, so a second instance of one class is refused even
			// when it is a different object.
			if(dict.GetType() == directory.GetType())
			{
				Debug.LogWarning("Trying to add a duplicate Directory '" + directory.GetType() + "' in DirectoryMaster, ignoring duplicated directory.");
				return false;
			}
		}
		dicts.Add(directory);
		return true;
	}
	
	public static void Reset()
	{
		singletonInstance = null;
	}

	// General
	public static List<string> GetDictionaryClassNameList<T>() where T : class, DirectoryEntry
	{
		List<string> classNameList = new List<string>();
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is Directory<T>)
				{
					classNameList.Add(dict.GetType().Name);
				}
			}
		}
		return classNameList;
	}
	
	/// <summary>
	/// With a null or empty class name, identifiers from every directory of T are concatenated in
	/// registration order; otherwise only directories whose Type.Name matches exactly contribute.
	/// </summary>
	public static List<string> GetIdentifierList<T>(string dictionaryClassName = null) where T : class, DirectoryEntry
	{
		List<string> identifierList = new List<string>();
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (!string.IsNullOrEmpty(dictionaryClassName) && (dict.GetType().Name != dictionaryClassName))
				{
					continue;
				}
				if (dict is not Directory<T> typedDicts)
				{
					continue;
				}
				identifierList.AddRange(typedDicts.factoryDictionary.Keys);
			}
		}
		return identifierList;
	}

	/// <summary>
	/// A directory whose factory returns null does not end the search; the next directory is tried,
	/// and null comes back only when none yields an entry.
	/// </summary>
	public static T Create<T>(string identifier) where T : class, DirectoryEntry
	{
		if (identifier == null)
		{
			return null;
		}
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is not Directory<T> typedDict)
				{
					continue;
				}
				T newEntry = typedDict.Create(identifier);
				if (newEntry != null)
				{
					return newEntry;
				}
			}
		}
		return null;
	}
	
	public static bool Has<T>(string identifier) where T : class, DirectoryEntry
	{
		if (identifier == null)
		{
			return false;
		}
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is not Directory<T> typedDict)
				{
					continue;
				}
				if (typedDict.Has(identifier))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Hands back the raw factory, so calling it skips the identifier and display-name stamping
	/// that Directory.Create applies.
	/// </summary>
	public static Func<T> GetFactory<T>(string identifier) where T : class, DirectoryEntry
	{
		if (identifier == null)
		{
			return null;
		}
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is not Directory<T> typedDict)
				{
					continue;
				}
				if (typedDict.factoryDictionary != null && typedDict.factoryDictionary.TryGetValue(identifier, out Func<T> factoryFunc))
				{
					return factoryFunc;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Removes the identifier from the first directory that holds it and stops there.
	/// </summary>
	public static bool Remove<T>(string identifier) where T : class, DirectoryEntry
	{
		if (identifier == null)
		{
			return false;
		}
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is not Directory<T> typedDict)
				{
					continue;
				}
				if (typedDict.Remove(identifier))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Passes the enum value through to Directory.Create&lt;K&gt;, so the display name is derived
	/// from the enum rather than from its string form.
	/// </summary>
	public static T Create<T, K>(K identifier) where T : class, DirectoryEntry where K : Enum
	{
		if (identifier == null)
		{
			return null;
		}
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is not Directory<T> typedDict)
				{
					continue;
				}
				T newEntry = typedDict.Create(identifier);
				if (newEntry != null)
				{
					return newEntry;
				}
			}
		}
		return null;
	}
	
	public static bool Has<T, K>(K identifier) where T : class, DirectoryEntry where K : Enum
	{
		if (identifier == null)
		{
			return false;
		}
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is not Directory<T> typedDict)
				{
					continue;
				}
				if (typedDict.Has(identifier))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	public static bool Remove<T, K>(K identifier) where T : class, DirectoryEntry where K : Enum
	{
		if (identifier == null)
		{
			return false;
		}
		if (directories.ContainsKey(typeof(T)))
		{
			foreach (object dict in directories[typeof(T)])
			{
				if (dict is not Directory<T> typedDict)
				{
					continue;
				}
				if (typedDict.Remove(identifier))
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// A null identifier and an unknown one take the same fallback path below.
	/// </summary>
	public static GameCharacterItem CharacterItem(string identifier)
	{
		if (identifier != null)
		{
			GameCharacterItem newItem = Create<GameCharacterItem>(identifier);
			if (newItem != null)
			{
				// Any GameItem children the factory attached are destroyed and a warning is
				// logged, so a freshly created item never carries children.
				List<GameItem> childItems = GraphUtils.FindAllChildrenType<GameItem>(newItem, null, null);
				if (childItems.Any())
				{
					Debug.LogWarning("CharacterItem '" + identifier + "' created with DirectoryMaster contains child items, this should not happen as it might cause problems during saving and loading! Removing all child items as a fix...");
					foreach (GameItem childItem in childItems)
					{
						childItem.Destroy();
					}
				}
				// Owned, as Item makes every item: owned items only go into owned containers.
				GeneralHelper.SetItemOwned(newItem);
				return newItem;
			}
		}
		
		Debug.LogWarning("Could not find GameCharacterItem identifier '" + identifier + "' when attempting to create GameCharacterItem! Creating dummy GameCharacterItem instead...");
		
		// The placeholder receives the identifier as given, including null.
		return CharacterItemDirectory.CreateEmptyCharacterItem(identifier);
	}
	
	/// <summary>
	/// isOwned lets a caller create an unowned item, which CharacterItem and Item&lt;K&gt; do not
	/// offer.
	/// </summary>
	public static GameItem Item(string identifier, bool isOwned = true)
	{
		if (identifier != null)
		{
			GameItem newItem = Create<GameItem>(identifier);
			if (newItem != null)
			{
				List<GameItem> childItems = GraphUtils.FindAllChildrenType<GameItem>(newItem, null, null);
				if (childItems.Any())
				{
					Debug.LogWarning("GameItem '" + identifier + "' created with DirectoryMaster contains child items, this should not happen as it might cause problems during saving and loading! Removing all child items as a fix...");
					foreach (GameItem childItem in childItems)
					{
						childItem.Destroy();
					}
				}
				GeneralHelper.SetItemOwned(newItem, isOwned);
				// A non-zero id set by the factory is kept; only zero gets a fresh id from
				// PlayerStore.
				if(newItem.uniqueId == 0)
				{
					newItem.uniqueId = PlayerStore.Instance.GetUniqueID();
					
				}
				// Runs after the id is assigned, so the hook sees the id the item keeps.
				PermitHelper.OnNewItemCreated(newItem);
				return newItem;
			}
		}
		
		Debug.LogWarning("Could not find GameItem identifier '" + identifier + "' when attempting to create GameItem! Creating dummy GameItem instead...");
		
		return ItemDirectory.CreateEmptyItem(identifier);
	}
	
	/// <summary>
	/// Abilities and effects get no child cleanup, ownership or id; found entries come back as the
	/// factory made them.
	/// </summary>
	public static CombatAbility CombatAbility(string identifier)
	{
		if (identifier != null)
		{
			CombatAbility newAbility = Create<CombatAbility>(identifier);
			if (newAbility != null)
			{
				return newAbility;
			}
		}
		
		Debug.LogWarning("Could not find CombatAbility identifier '" + identifier + "' when attempting to create CombatAbility! Creating dummy CombatAbility instead...");
		
		return CombatAbilityDirectory.CreateEmptyCombatAbility(identifier);
	}
	
	public static CombatAbilityEffect CombatAbilityEffect(string identifier)
	{
		if (identifier != null)
		{
			CombatAbilityEffect newEffect = Create<CombatAbilityEffect>(identifier);
			if (newEffect != null)
			{
				return newEffect;
			}
		}
		
		Debug.LogWarning("Could not find CombatAbilityEffect identifier '" + identifier + "' when attempting to create CombatAbilityEffect! Creating dummy CombatAbilityEffect instead...");
		
		return CombatAbilityEffectDirectory.CreateEmptyCombatAbilityEffect(identifier);
	}
	
	public static GameCharacterItem CharacterItem<K>(K identifier) where K : Enum
	{
		if (identifier != null)
		{
			GameCharacterItem newItem = Create<GameCharacterItem, K>(identifier);
			if (newItem != null)
			{
				List<GameItem> childItems = GraphUtils.FindAllChildrenType<GameItem>(newItem, null, null);
				if (childItems.Any())
				{
					Debug.LogWarning("CharacterItem '" + identifier + "' created with DirectoryMaster contains child items, this should not happen as it might cause problems during saving and loading! Removing all child items as a fix...");
					foreach (GameItem childItem in childItems)
					{
						childItem.Destroy();
					}
				}
				GeneralHelper.SetItemOwned(newItem);
				return newItem;
			}
		}
		
		Debug.LogWarning("Could not find GameCharacterItem identifier '" + identifier + "' when attempting to create GameCharacterItem! Creating dummy GameCharacterItem instead...");
		
		// On a miss, the enum overload passes the enum value to the empty-entry creator instead of
		// a string.
		return CharacterItemDirectory.CreateEmptyCharacterItem<K>(identifier);
	}
	
	public static GameItem Item<K>(K identifier) where K : Enum
	{
		if (identifier != null)
		{
			GameItem newItem = Create<GameItem, K>(identifier);
			if (newItem != null)
			{
				List<GameItem> childItems = GraphUtils.FindAllChildrenType<GameItem>(newItem, null, null);
				if (childItems.Any())
				{
					Debug.LogWarning("GameItem '" + identifier + "' created with DirectoryMaster contains child items, this should not happen as it might cause problems during saving and loading! Removing all child items as a fix...");
					foreach (GameItem childItem in childItems)
					{
						childItem.Destroy();
					}
				}
				// Owned, with a unique id and the creation hook, as the string overload makes it.
				GeneralHelper.SetItemOwned(newItem);
				if(newItem.uniqueId == 0)
				{
					newItem.uniqueId = PlayerStore.Instance.GetUniqueID();
				}
				PermitHelper.OnNewItemCreated(newItem);
				return newItem;
			}
		}
		
		Debug.LogWarning("Could not find GameItem identifier '" + identifier + "' when attempting to create GameItem! Creating dummy GameItem instead...");
		
		return ItemDirectory.CreateEmptyItem<K>(identifier);
	}
	
	public static CombatAbility CombatAbility<K>(K identifier) where K : Enum
	{
		if (identifier != null)
		{
			CombatAbility newAbility = Create<CombatAbility, K>(identifier);
			if (newAbility != null)
			{
				return newAbility;
			}
		}
		
		Debug.LogWarning("Could not find CombatAbility identifier '" + identifier + "' when attempting to create CombatAbility! Creating dummy CombatAbility instead...");
		
		return CombatAbilityDirectory.CreateEmptyCombatAbility<K>(identifier);
	}
	
	public static CombatAbilityEffect CombatAbilityEffect<K>(K identifier) where K : Enum
	{
		if (identifier != null)
		{
			CombatAbilityEffect newEffect = Create<CombatAbilityEffect, K>(identifier);
			if (newEffect != null)
			{
				return newEffect;
			}
		}
		
		Debug.LogWarning("Could not find CombatAbilityEffect identifier '" + identifier + "' when attempting to create CombatAbilityEffect! Creating dummy CombatAbilityEffect instead...");
		
		return CombatAbilityEffectDirectory.CreateEmptyCombatAbilityEffect<K>(identifier);
	}
}

/*
 * Registers two keycard items by identifier. Each is built by a private factory that starts from
 * the base class's empty item, assigns a sprite from the misc item atlas, then sets the display
 * name, description and unit value.
 */
using UnityEngine;

public class KeyItemDirectory : ItemDirectory
{
	/// <summary>
	/// Each identifier maps to a lambda, so the factory runs when the directory invokes the entry
	/// rather than once here.
	/// </summary>
	protected override void InitDirectory()
	{
		Add("pastel_keycard", () => PastelKeycard());
		Add("republic_keycard", () => RepublicKeycard());
	}

	#region Individual directory item

	/// <summary>
	/// Disposable keycards are priced at 250, a quarter of the 1000 set on the VIP variants below.
	/// </summary>
	private GameItem PastelKeycard()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/items_misc", "keycard11");
		item.name = "pastel Disposable Keycard";
		item.shortDescription = "A one-time-use pastel access override keycard. It can open every pastel lock.";
		item.unitValue = 250;
		return item;
	}

	private GameItem PastelVIPKeycard()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/items_misc", "keycard21");
		item.name = "pastel VIP Keycard";
		item.shortDescription = "A pastel access override keycard. It can open every pastel lock. This one does not expire on use.";
		item.unitValue = 1000;
		return item;
	}

	private GameItem RepublicKeycard()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/items_misc", "keycard14");
		item.name = "Republic Disposable Keycard";
		item.shortDescription = "A one-time-use pastel access override keycard. It can open every Republic lock.";
		item.unitValue = 250;
		return item;
	}

	private GameItem RepublicVIPKeycard()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/items_misc", "keycard24");
		item.name = "Republic VIP Keycard";
		item.shortDescription = "A Republic access override keycard. It can open every Republic lock. This one does not expire on use.";
		item.unitValue = 1000;
		return item;
	}

	#endregion

}

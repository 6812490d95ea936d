/*
 * Supplies blank GameItems for item directories: Empty() calls CreateEmptyItem, which builds a
 * GameItemElement on the itematlas "unknown" sprite, with an optional string identifier, or an
 * enum-derived identifier plus display name.
 */
using System;

public abstract class ItemDirectory : Directory<GameItem>
{
	public override GameItem Empty()
	{
		return CreateEmptyItem();
	}

	public static GameItem CreateEmptyItem(string identifier = null)
	{
		return new GameItemElement(identifier, "Items/itematlas", "unknown", null);
	}

	public static GameItem CreateEmptyItem<K>(K identifierValue) where K : Enum
	{
		return new GameItemElement(TagSystem.EnumToString(identifierValue), "Items/itematlas", "unknown", null)
		{
			identifierName = TagSystem.EnumToDisplayString(identifierValue)
		};
	}
}

/*
 * Converts a shop item's integer kind to its enum name and back, picking the enum from the shop
 * type. STATS_SHOP and any unlisted shop type both fall through to HeroStatsDef.Kind.
 */
using System;

public class ShopItemSheetUtil
{
	public enum ShopType
	{
		FLOOR_SHOP,
		POWER_SHOP,
		ARMORY_SHOP,
		STATS_SHOP,
	}

	// The kinds of each shop are the names of its items' enum.
	static Type kindType(ShopType shopType)
	{
		switch (shopType)
		{
			case ShopType.FLOOR_SHOP:
				return typeof(Floor.Kind);
			case ShopType.POWER_SHOP:
				return typeof(PowerSheet.Kind);
			case ShopType.ARMORY_SHOP:
				return typeof(Armory.Kind);
			default:
				return typeof(HeroStatsDef.Kind);
		}
	}

	public static string kindToString(int kindInt, ShopType shopType)
	{
		// Enum.ToObject accepts an int that has no named value, and ToString then gives the number
		// as digits.
		return Enum.ToObject(kindType(shopType), kindInt).ToString();
	}

	public static int stringToKind(string kindName, ShopType shopType)
	{
		// Enum.Parse throws on a name the enum lacks and also accepts a numeric string.
		return Convert.ToInt32(Enum.Parse(kindType(shopType), kindName));
	}
}

// Stand-in for the LookingGlass mod: one stats entry for each item in the catalog.
using System;
using System.Collections.Generic;
using BepInEx;
using RoR2;
using static LookingGlass.ItemStatsNameSpace.ItemDefinitions;

namespace LookingGlass
{
	[BepInPlugin("droppod.lookingglass", "LookingGlass", "1.0.0")]
	public class LookingGlassPlugin : BaseUnityPlugin
	{
		public void Awake() => ItemCatalog.availability.CallWhenAvailable(() =>
		{
			foreach (ItemDef itemDef in ItemCatalog.itemDefs)
				allItemDefinitions[(int)itemDef.itemIndex] = new ItemStatsNameSpace.ItemStatsDef();
		});
	}
}

namespace LookingGlass.ItemStatsNameSpace
{
	public class ItemStatsDef
	{
		// Stack count to the values shown.
		public Func<int, List<float>> calculateValuesFlat;
	}

	public static class ItemDefinitions
	{
		public static Dictionary<int, ItemStatsDef> allItemDefinitions = new();
	}
}

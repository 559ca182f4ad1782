// Stand-in for the ItemQualities mod: the spur's four quality variants.
using System.Linq;
using BepInEx;
using RoR2;

namespace ItemQualities
{
	[BepInPlugin("com.Gorakh.ItemQualities", "ItemQualities", "1.0.0")]
	public class ItemQualitiesPlugin : BaseUnityPlugin
	{
	}

	public enum QualityTier { Uncommon, Rare, Epic, Legendary }

	public class ItemQualityGroup(string baseName)
	{
		// One variant for each quality, in QualityTier order; the host adds them to the catalog.
		public ItemDef[] ItemDefs { get; } = System.Enum.GetNames<QualityTier>().Select(quality => new ItemDef { name = baseName + quality }).ToArray();

		public ItemDef GetItemDef(QualityTier qualityTier) => ItemDefs[(int)qualityTier];
	}

	public static class ItemQualitiesContent
	{
		public static class ItemQualityGroups
		{
			public static ItemQualityGroup JumpDamageStrike = new("JumpDamageStrike");
		}
	}
}

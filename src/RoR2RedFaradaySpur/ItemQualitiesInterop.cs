/*
 * Moves every quality variant of the JumpDamageStrike item to the Tier2 item tier and gives each
 * variant its own icon from the plugin's icons folder. HandleQualityFaradaySpur is the single
 * entry point. It sets the tiers first, then the icons. Both steps reach the variants through the
 * same ItemQualityGroup.
 */
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;
using ItemQualities;

namespace RoR2RedFaradaySpur
{
	internal static class ItemQualitiesInterop
	{
		/// <summary>
		/// Forwards to the plugin's loader, so the files are looked up relative to the plugin's own
		/// folder.
		/// </summary>
		private static bool GetSpriteFromFile(string folder, string filename, out Sprite sprite)
		{
			return RedFaradaySpurPlugin.GetSpriteFromFile(folder, filename, out sprite);
		}

		internal static void HandleQualityFaradaySpur()
		{
			SetQualityTiers();
			SetQualityIcons();
		}

		/// <summary>
		/// NoInlining keeps the ItemQualities types inside this method, so they are only resolved
		/// when the method actually runs while that plugin is present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
		internal static void SetQualityTiers()
		{
			ItemQualityGroup iqgJumpDamageStrike = ItemQualitiesContent.ItemQualityGroups.JumpDamageStrike;
			ItemTierDef itemTierDef = ItemTierCatalog.GetItemTierDef(ItemTier.Tier2);

			// One shared ItemTierDef is assigned to all four quality levels, so they all match the
			// base item's tier.
			iqgJumpDamageStrike.GetItemDef(QualityTier.Uncommon)._itemTierDef = itemTierDef;
			iqgJumpDamageStrike.GetItemDef(QualityTier.Rare)._itemTierDef = itemTierDef;
			iqgJumpDamageStrike.GetItemDef(QualityTier.Epic)._itemTierDef = itemTierDef;
			iqgJumpDamageStrike.GetItemDef(QualityTier.Legendary)._itemTierDef = itemTierDef;
		}

		[MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
		internal static void SetQualityIcons()
		{
			ItemQualityGroup iqgJumpDamageStrike = ItemQualitiesContent.ItemQualityGroups.JumpDamageStrike;

			// Each icon is optional. If a file is missing or unreadable, that tier keeps its
			// existing sprite and the other tiers are still processed.
			if (GetSpriteFromFile("icons", "texJumpDamageStrikeUncommon_new.png", out Sprite uncommonIcon))
			{
				iqgJumpDamageStrike.GetItemDef(QualityTier.Uncommon).pickupIconSprite = uncommonIcon;
			}
			if (GetSpriteFromFile("icons", "texJumpDamageStrikeRare_new.png", out Sprite rareIcon))
			{
				iqgJumpDamageStrike.GetItemDef(QualityTier.Rare).pickupIconSprite = rareIcon;
			}
			if (GetSpriteFromFile("icons", "texJumpDamageStrikeEpic_new.png", out Sprite epicIcon))
			{
				iqgJumpDamageStrike.GetItemDef(QualityTier.Epic).pickupIconSprite = epicIcon;
			}
			if (GetSpriteFromFile("icons", "texJumpDamageStrikeLegendary_new.png", out Sprite legendaryIcon))
			{
				iqgJumpDamageStrike.GetItemDef(QualityTier.Legendary).pickupIconSprite = legendaryIcon;
			}
		}
	}
}

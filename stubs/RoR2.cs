// Stand-in for the game: the items, catalogs, language tables and the spur's body behaviour
// that this project calls; no engine behind them.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace RoR2
{
	public enum ItemTier { Tier2, Tier3 }

	public enum ItemIndex { None = -1 }

	public class ItemTierDef
	{
		public ItemTier tier;
	}

	public static class ItemTierCatalog
	{
		private static readonly Dictionary<ItemTier, ItemTierDef> tierDefs = new();

		public static ItemTierDef GetItemTierDef(ItemTier tier)
		{
			if (!tierDefs.TryGetValue(tier, out ItemTierDef tierDef))
				tierDefs[tier] = tierDef = new ItemTierDef { tier = tier };
			return tierDef;
		}
	}

	public class ItemDef
	{
		public string name;
		public ItemTierDef _itemTierDef = ItemTierCatalog.GetItemTierDef(ItemTier.Tier3);
		public Sprite pickupIconSprite;
		public ItemIndex itemIndex = ItemIndex.None;
	}

	public static class DLC3Content
	{
		public static class Items
		{
			public static ItemDef JumpDamageStrike = new() { name = "JumpDamageStrike" };
		}
	}

	public class ResourceAvailability
	{
		private bool available;
		private event Action onAvailable;

		public void CallWhenAvailable(Action callback)
		{
			if (available)
				callback();
			else
				onAvailable += callback;
		}

		public void MakeAvailable()
		{
			available = true;
			onAvailable?.Invoke();
			onAvailable = null;
		}
	}

	public static class ItemCatalog
	{
		public static ResourceAvailability availability = new();
		public static ItemDef[] itemDefs = [];

		// Called by the host at game start.
		public static void Init(ItemDef[] newItemDefs)
		{
			On.RoR2.ItemCatalog.orig_SetItemDefs call = SetItemDefs;
			foreach (On.RoR2.ItemCatalog.hook_SetItemDefs hook in On.RoR2.ItemCatalog.Hooks)
			{
				On.RoR2.ItemCatalog.orig_SetItemDefs orig = call;
				call = defs => hook(orig, defs);
			}
			call(newItemDefs);
			availability.MakeAvailable();
		}

		private static void SetItemDefs(ItemDef[] newItemDefs)
		{
			itemDefs = newItemDefs;
			for (int i = 0; i < itemDefs.Length; i++)
				itemDefs[i].itemIndex = (ItemIndex)i;
		}
	}

	public class Language
	{
		private static readonly Dictionary<string, Language> languages = new();
		private readonly Dictionary<string, string> strings = new();

		public static Language currentLanguage { get; private set; } = GetOrCreateLanguage("en");
		public static event Action onCurrentLanguageChanged;

		public static Language GetOrCreateLanguage(string name)
		{
			if (!languages.TryGetValue(name, out Language language))
				languages[name] = language = new Language();
			return language;
		}

		public static void SetCurrentLanguage(string name)
		{
			currentLanguage = GetOrCreateLanguage(name);
			onCurrentLanguageChanged?.Invoke();
		}

		public void SetStringByToken(string token, string text) => strings[token] = text;

		/// <summary>
		/// A token that the current language lacks gives the token itself, with no fallback to
		/// English, unlike the game, which looks in its English table before returning the token.
		/// </summary>
		public static string GetString(string token) => currentLanguage.strings.GetValueOrDefault(token, token);

		public static string GetStringFormatted(string token, params object[] args) => string.Format(GetString(token), args);
	}

	public class CharacterBody
	{
		public float moveSpeed { get; set; }
	}
}

namespace RoR2.Items
{
	public class JumpDamageStrikeBodyBehavior
	{
		public CharacterBody body;
		public int stack;
		public float charge;
		public float lastDamageCoefficient;

		public void FixedUpdate(float deltaTime) => UpdateCharge(deltaTime);

		public void OnJump() => DischargeEffects();

		// Not inlined, so that IL hooks on these methods take effect.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateCharge(float deltaTime)
		{
			charge += body.moveSpeed * deltaTime;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DischargeEffects()
		{
			lastDamageCoefficient = 4f + 2.8f * (stack - 1);
			charge = 0f;
		}
	}
}

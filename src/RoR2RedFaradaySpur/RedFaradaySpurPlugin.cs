/*
 * Binds config entries for Faraday Spur, exposes them as in-game options, and hooks the game so
 * the item's tier, icon, charge speed and explosion damage follow them. Awake stores the instance
 * and then registers three hooks. One is an ItemCatalog.SetItemDefs hook that moves the item to
 * Tier2 and swaps its icon before the catalog is built. The other two are IL hooks that route
 * charge and damage values through delegates, which read the config on every call. Every config or
 * language change rebuilds the item descriptions through UpdateDesc. The optional integrations are
 * only called when their plugins are present.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using RoR2;
using RiskOfOptions;
using RiskOfOptions.Options;
using RiskOfOptions.OptionConfigs;
using MonoMod.Cil;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace RoR2RedFaradaySpur
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.Gorakh.ItemQualities", BepInDependency.DependencyFlags.SoftDependency)]
    [BepInDependency("droppod.lookingglass", BepInDependency.DependencyFlags.SoftDependency)]
    public class RedFaradaySpurPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = PluginAuthor + "." + PluginName;
        public const string PluginAuthor = "MITANIX";
        public const string PluginName = "RedFaradaySpur";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Set first in Awake. GetSpriteFromFile reads the plugin's folder through it, so no sprite
        /// can load before Awake has run.
        /// </summary>
        internal static RedFaradaySpurPlugin Instance;
        internal bool ItemQualitiesLoaded;
        internal bool LookingGlassLoaded;
        /// <summary>
        /// Suffixes spliced into the language tokens. The empty entry yields the base
        /// ITEM_JUMPDAMAGESTRIKE_DESC and the others yield the quality variants.
        /// </summary>
        private static readonly string[] qualityTokens = new string[] { "", "_UNCOMMON", "_RARE", "_EPIC", "_LEGENDARY" };

        /// <summary>
        /// Numeric entries are stored as fractions. A multiplier of 1.6 and a damage of 10 appear
        /// in the sliders as 160% and 1000%.
        /// </summary>
        public static ConfigEntry<bool> AdjustChargeSpeed;
        public static ConfigEntry<float> ChargeSpeedMult;
        public static ConfigEntry<bool> AdjustDamage;
        public static ConfigEntry<float> BaseDamage;
        public static ConfigEntry<float> StackDamage;

        public void Awake()
        {
            Instance = this;
            Log.Init(Logger);
            // Optional plugins are detected by GUID in the chainloader's table. These flags gate
            // every call into the interop classes.
            ItemQualitiesLoaded = Chainloader.PluginInfos.ContainsKey("com.Gorakh.ItemQualities");
            LookingGlassLoaded = Chainloader.PluginInfos.ContainsKey("droppod.lookingglass");

            AdjustChargeSpeed = Config.Bind(
                "Stats",
                "Adjust Charge Speed",
                true,
                "Whether to change the speed at which Faraday Spur charges");
            ChargeSpeedMult = Config.Bind(
                "Stats",
                "Charge Speed Multiplier",
                1.6f,
                "The rate at which Faraday Spur should charge. Vanilla default is 1");
            AdjustDamage = Config.Bind(
                "Stats",
                "Adjust Explosion Damage",
                true,
                "Whether to adjust the explosion damage of Faraday Spur");
            BaseDamage = Config.Bind(
                "Stats",
                "Base Explosion Damage",
                10f,
                "The damage the explosion should do on the first stack. Vanilla default is 4");
            StackDamage = Config.Bind(
                "Stats",
                "Explosion Damage Per Stack",
                7f,
                "The damage the explosion should do for every stack beyond the first. Vanilla default is 2.8");

            AdjustChargeSpeed.SettingChanged += UpdateDesc;
            ChargeSpeedMult.SettingChanged += UpdateDesc;
            AdjustDamage.SettingChanged += UpdateDesc;
            BaseDamage.SettingChanged += UpdateDesc;
            StackDamage.SettingChanged += UpdateDesc;
            Language.onCurrentLanguageChanged += UpdateDesc;

            // options
            ModSettingsManager.AddOption(new CheckBoxOption(AdjustChargeSpeed));

			// The value is stored as a fraction but displayed with P0. ParsePercentage converts a
			// typed percentage back, so typing 160 stores 1.6.
			StepSliderConfig StepSliderConfigChargeRate = new()
			{
				min = 0f,
				max = 5f,
				increment = 0.05f,
				FormatString = "{0:P0}",
				description = "The rate at which Faraday Spur should charge.\n\nVanilla default is 100%, mod default is 160%",
				checkIfDisabled = () => { return !AdjustChargeSpeed.Value; },
				remapManualInputToStep = false,
				TryParseDelegate = ParsePercentage
			};
			ModSettingsManager.AddOption(new StepSliderOption(ChargeSpeedMult, StepSliderConfigChargeRate));

			ModSettingsManager.AddOption(new CheckBoxOption(AdjustDamage));

			StepSliderConfig StepSliderConfigBaseExplosionDamage = new()
			{
				min = 0f,
				max = 40f,
				increment = 0.2f,
				FormatString = "{0:P0}",
				description = "The damage the explosion should do on the first stack.\n\nVanilla default is 400%, mod default is 1000%",
				checkIfDisabled = () => { return !AdjustDamage.Value; },
				remapManualInputToStep = false,
				TryParseDelegate = ParsePercentage
			};
			ModSettingsManager.AddOption(new StepSliderOption(BaseDamage, StepSliderConfigBaseExplosionDamage));

			StepSliderConfig StepSliderConfigStackExplosionDamage = new()
			{
				min = 0f,
				max = 40f,
				increment = 0.2f,
				FormatString = "{0:P0}",
				description = "The damage the explosion should do for every stack beyond the first.\n\nVanilla default is 280%, mod default is 700%",
				checkIfDisabled = () => { return !AdjustDamage.Value; },
				remapManualInputToStep = false,
				TryParseDelegate = ParsePercentage
			};
			ModSettingsManager.AddOption(new StepSliderOption(StackDamage, StepSliderConfigStackExplosionDamage));

			if (GetSpriteFromFile("", "icon.png", out Sprite modIcon))
			{
				ModSettingsManager.SetModIcon(modIcon);
			}

			// item stats
			On.RoR2.ItemCatalog.SetItemDefs += On_ItemCatalog_SetItemDefs;

			IL.RoR2.Items.JumpDamageStrikeBodyBehavior.UpdateCharge += IL_JumpDamageStrikeBodyBehavior_UpdateCharge;
			IL.RoR2.Items.JumpDamageStrikeBodyBehavior.DischargeEffects += IL_JumpDamageStrikeBodyBehavior_DischargeEffects;

			if (LookingGlassLoaded)
			{
				// CallWhenAvailable defers the override until the item catalog exists, which makes
				// the item's itemIndex valid when LookingGlassInterop indexes its table.
				ItemCatalog.availability.CallWhenAvailable(LookingGlassInterop.UpdateStats);
			}
		}

		/// <summary>
		/// Adapts the event signature so SettingChanged and onCurrentLanguageChanged can share the
		/// parameterless method.
		/// </summary>
		private void UpdateDesc(object sender, EventArgs e)
		{
			UpdateDesc();
		}

		private void UpdateDesc()
		{
			// Converts fractions to whole percentages for the text, so 10 becomes 1000 and 7
			// becomes 700. When the adjustment is off, the vanilla 400 and 280 are used. The int
			// cast truncates, so 0.123 becomes 12.
			int basedamage = (int)(AdjustDamage.Value ? BaseDamage.Value * 100f : 400f);
			int stackdamage = (int)(AdjustDamage.Value ? StackDamage.Value * 100f : 280);
			foreach (string qualityToken in qualityTokens)
			{
				string descToken = $"ITEM_JUMPDAMAGESTRIKE{qualityToken}_DESC";
				string descToken_format = $"ITEM_JUMPDAMAGESTRIKE{qualityToken}_DESC_FMT";
				string translation = Language.GetStringFormatted(descToken_format, basedamage, stackdamage);
				// A description is only overwritten when the formatted lookup differs from the
				// format token's own name. If the lookup comes back as the bare token, the
				// existing text is left alone.
				if (translation != descToken_format)
				{
					Language.currentLanguage.SetStringByToken(descToken, translation);
				}
			}
		}

		/// <summary>
		/// The slider shows percentages, so the typed number is divided by 100. For example, "280"
		/// becomes 2.8. A failed parse returns false, and the value is not scaled.
		/// </summary>
		private bool ParsePercentage(string input, CultureInfo cultureInfo, out float value)
		{
			bool returnValue = float.TryParse(input, out value);
			if (returnValue)
			{
				value /= 100f;
			}
			return returnValue;
		}

		private void On_ItemCatalog_SetItemDefs(On.RoR2.ItemCatalog.orig_SetItemDefs orig, ItemDef[] newItemDefs)
		{
			// These edits run before orig so the catalog registers the item with the new tier and
			// icon. The quality variants are handled at the same point.
			DLC3Content.Items.JumpDamageStrike._itemTierDef = ItemTierCatalog.GetItemTierDef(ItemTier.Tier2);

			if (GetSpriteFromFile("icons", "texJumpDamageStrike_new.png", out Sprite icon))
			{
				DLC3Content.Items.JumpDamageStrike.pickupIconSprite = icon;
			}

			if (ItemQualitiesLoaded)
			{
				ItemQualitiesInterop.HandleQualityFaradaySpur();
			}

			orig.Invoke(newItemDefs);
		}

        private void IL_JumpDamageStrikeBodyBehavior_UpdateCharge(ILContext il)
        {
			ILCursor cursor = new(il);
			// Finds the first call to get_moveSpeed. MoveType.After puts the cursor after that
			// call, so the emitted delegate takes the move speed off the stack and pushes its
			// replacement. If nothing matches, the method is left unchanged.
			if (!cursor.TryGotoNext(MoveType.After,
				x => x.MatchCallOrCallvirt<CharacterBody>("get_moveSpeed")))
			{
				Log.Error("Failed to match IL in JumpDamageStrikeBodyBehavior.UpdateCharge");
				return;
			}
			cursor.EmitDelegate<Func<float, float>>(ModifyMoveSpeed);
		}

		/// <summary>
		/// For example, a move speed of 7 with a multiplier of 1.6 becomes 11.2. When the
		/// adjustment is off, the value passes through unchanged.
		/// </summary>
		private float ModifyMoveSpeed(float moveSpeed)
		{
			if(AdjustChargeSpeed.Value)
			{
				moveSpeed *= ChargeSpeedMult.Value;
			}
			return moveSpeed;
		}

		private void IL_JumpDamageStrikeBodyBehavior_DischargeEffects(ILContext il)
		{
			ILCursor cursor = new(il);
			// Targets the first 4f constant loaded in the method and routes it through
			// ModifyBaseDamage.
			if (!cursor.TryGotoNext(MoveType.After,
				x => x.MatchLdcR4(4f)))
			{
				Log.Error("Failed to match base damage IL in JumpDamageStrikeBodyBehavior.DischargeEffects");
				//don't return so that stack damage can still potentially work
			}
			else
			{
				cursor.EmitDelegate<Func<float, float>>(ModifyBaseDamage);
			}
			// Rewinds so the search for 2.8f starts from the top whether or not the first match
			// succeeded.
			cursor.Index = 0;
			if (!cursor.TryGotoNext(MoveType.After,
				x => x.MatchLdcR4(2.8f)))
			{
				Log.Error("Failed to match stack damage IL in JumpDamageStrikeBodyBehavior.DischargeEffects");
				return;
			}
			cursor.EmitDelegate<Func<float, float>>(ModifyStackDamage);
		}

		/// <summary>
		/// Replaces the constant outright rather than scaling it. With the adjustment on, the 4
		/// becomes BaseDamage.Value, for example 10.
		/// </summary>
		private float ModifyBaseDamage(float baseDamage)
		{
			if (AdjustDamage.Value)
			{
				return BaseDamage.Value;
			}
			return baseDamage;
		}

		/// <summary>
		/// Mirrors ModifyBaseDamage for the per-stack constant 2.8. With the adjustment on, it
		/// returns StackDamage.Value, for example 7.
		/// </summary>
		private float ModifyStackDamage(float stackDamage)
		{
			if (AdjustDamage.Value)
			{
				return StackDamage.Value;
			}
			return stackDamage;
		}

		/// <summary>
		/// Resolves the path relative to the plugin DLL's folder and decodes the file into a
		/// texture. It then wraps the texture in a sprite covering the whole image, with its pivot
		/// at the bottom-left corner. Only IO and access errors are caught and logged. An image
		/// that LoadImage rejects returns false without a log message.
		/// </summary>
		internal static bool GetSpriteFromFile(string folder, string filename, out Sprite sprite)
		{
			sprite = null;
			try
			{
				using Stream stream = File.OpenRead(Path.Combine(Path.GetDirectoryName(Instance.Info.Location), folder, filename));
				Texture2D texture = new(0, 0);
				byte[] imageData = new byte[stream.Length];
				_ = stream.Read(imageData, 0, (int)stream.Length);
				if (texture.LoadImage(imageData))
				{
					sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 0f));
					return true;
				}
				return false;
			}
			catch (Exception e) when (e is IOException or UnauthorizedAccessException)
			{
				Log.Error("file " + Path.Combine(folder, filename) + " could not be read: " + e.Message);
				return false;
			}
		}
	}
}

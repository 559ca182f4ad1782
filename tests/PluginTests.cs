/*
 * xUnit tests that run the spur plugin through the same host steps as the example program. They
 * check the move to Tier2 and the icons, the charge and damage changes made through IL hooks, the
 * LookingGlass values, the localized description and the settings page. Plugins and the catalog
 * are set up once, but config values and the language change during tests, so the instance
 * constructor restores them before each test. xUnit runs the tests of one class one after another,
 * and these tests rely on that because they share static state.
 */
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using ItemQualities;
using LookingGlass;
using R2API;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.Items;
using RoR2RedFaradaySpur;
using Xunit;
using static LookingGlass.ItemStatsNameSpace.ItemDefinitions;

public class PluginTests
{
	// The host's part, once: the plugin's settings and hooks are static.
	static PluginTests()
	{
		Chainloader.Load(typeof(RiskOfOptionsPlugin), typeof(LanguageAPI), typeof(ItemQualitiesPlugin), typeof(LookingGlassPlugin), typeof(RedFaradaySpurPlugin));
		ItemCatalog.Init([DLC3Content.Items.JumpDamageStrike, .. ItemQualitiesContent.ItemQualityGroups.JumpDamageStrike.ItemDefs]);
	}

	public PluginTests()
	{
		// Each assignment saves the file and raises SettingChanged only when the value differs, so
		// resetting here gives every test the same starting point: multiplier 1.6, base damage 10,
		// stack damage 7.
		RedFaradaySpurPlugin.AdjustChargeSpeed.Value = true;
		RedFaradaySpurPlugin.ChargeSpeedMult.Value = 1.6f;
		RedFaradaySpurPlugin.AdjustDamage.Value = true;
		RedFaradaySpurPlugin.BaseDamage.Value = 10f;
		RedFaradaySpurPlugin.StackDamage.Value = 7f;
		Language.SetCurrentLanguage("en");
	}

	/// <summary>
	/// A new body for each call, with move speed 7 and 3 stacks, so no charge carries over between
	/// checks.
	/// </summary>
	private static JumpDamageStrikeBodyBehavior Spur() => new() { body = new CharacterBody { moveSpeed = 7f }, stack = 3 };

	[Fact]
	public void SpurAndVariantsMoveToTier2WithIconsFromIconsFolder()
	{
		Assert.All(ItemCatalog.itemDefs, itemDef => Assert.Equal(ItemTier.Tier2, itemDef._itemTierDef.tier));
		Assert.All(ItemCatalog.itemDefs, itemDef => Assert.Equal(128, itemDef.pickupIconSprite.texture.width));
		// Five entries: the base spur plus its four quality variants.
		Assert.Equal(5, ItemCatalog.itemDefs.Length);

		// Without the icons folder the catalog still loads and the icons stay.
		string icons = Path.Combine(Path.GetDirectoryName(typeof(RedFaradaySpurPlugin).Assembly.Location), "icons");
		Directory.Move(icons, icons + ".away");
		try
		{
			// Running Init again runs every SetItemDefs hook again; with the icons folder gone,
			// the icons loaded the first time must still be in place afterwards.
			ItemCatalog.Init(ItemCatalog.itemDefs);
		}
		finally
		{
			Directory.Move(icons + ".away", icons);
		}
		Assert.All(ItemCatalog.itemDefs, itemDef => Assert.Equal(128, itemDef.pickupIconSprite.texture.width));
	}

	[Fact]
	public void ChargeScalesWithMoveSpeedUnlessAdjustmentIsOff()
	{
		JumpDamageStrikeBodyBehavior behavior = Spur();
		behavior.FixedUpdate(1f);
		// 7 move speed × 1 second × multiplier 1.6 = 11.2; with the adjustment off, the raw 7
		// remains.
		Assert.Equal(11.2f, behavior.charge, 0.001f);

		RedFaradaySpurPlugin.AdjustChargeSpeed.Value = false;
		behavior = Spur();
		behavior.FixedUpdate(1f);
		Assert.Equal(7f, behavior.charge, 0.001f);
	}

	[Fact]
	public void BlastAndLookingGlassTakeConfiguredDamageUnlessAdjustmentIsOff()
	{
		JumpDamageStrikeBodyBehavior behavior = Spur();
		behavior.FixedUpdate(1f);
		behavior.OnJump();
		// Base 10 plus 7 for each stack after the first: 10 + 7 × 2 = 24 at 3 stacks. The jump
		// also empties the charge.
		Assert.Equal(24f, behavior.lastDamageCoefficient, 0.001f);
		Assert.Equal(0f, behavior.charge);
		var stats = allItemDefinitions[(int)DLC3Content.Items.JumpDamageStrike.itemIndex];
		Assert.Equal([24f, 47.3f, 1f], stats.calculateValuesFlat(3));

		RedFaradaySpurPlugin.AdjustDamage.Value = false;
		behavior.OnJump();
		// With the adjustment off, the unpatched formula gives 4 + 2.8 × 2 = 9.6, and LookingGlass
		// reports the same first value.
		Assert.Equal(9.6f, behavior.lastDamageCoefficient, 0.001f);
		Assert.Equal(9.6f, stats.calculateValuesFlat(3)[0], 0.001f);
	}

	[Fact]
	public void DescriptionFollowsSettingsAndLanguage()
	{
		// The text follows the live settings: 10 is shown as 1000% and 7 as 700%, and setting
		// BaseDamage to 12.5 gives 1250% with no reload.
		Assert.Contains("1000% (+700% per stack)", Language.GetString("ITEM_JUMPDAMAGESTRIKE_DESC"));
		RedFaradaySpurPlugin.BaseDamage.Value = 12.5f;
		Assert.Contains("1250%", Language.GetString("ITEM_JUMPDAMAGESTRIKE_DESC"));
		RedFaradaySpurPlugin.AdjustDamage.Value = false;
		// With the adjustment off, the Epic variant's text shows the unadjusted 400% and 280%.
		Assert.Contains("400% (+280% per stack)", Language.GetString("ITEM_JUMPDAMAGESTRIKE_EPIC_DESC"));

		// A translation set for the current language must win: turning the adjustment back on
		// after switching to it must not overwrite the German text.
		Language.GetOrCreateLanguage("de").SetStringByToken("ITEM_JUMPDAMAGESTRIKE_DESC", "Sprungladung");
		Language.SetCurrentLanguage("de");
		RedFaradaySpurPlugin.AdjustDamage.Value = true;
		Assert.Equal("Sprungladung", Language.GetString("ITEM_JUMPDAMAGESTRIKE_DESC"));
	}

	[Fact]
	public void SettingsPageShowsOptionsAndTakesTypedPercentages()
	{
		// Options are compared by their ToString text, with the "[x] " prefix of ticked checkboxes
		// and any ": value" part removed, in the order the plugin added them.
		Assert.Equal(["Adjust Charge Speed", "Charge Speed Multiplier", "Adjust Explosion Damage", "Base Explosion Damage", "Explosion Damage Per Stack"],
			ModSettingsManager.Options.Select(option => option.ToString().Split(':')[0].Replace("[x] ", "")));
		Assert.Equal(256, ModSettingsManager.ModIcon.texture.width);
		StepSliderOption stackSlider = (StepSliderOption)ModSettingsManager.Options[4];

		// Typed input is a percentage, so 250 becomes 2.5; "abc" fails to parse; and 9000 is
		// clamped to the slider's maximum, 40.
		Assert.True(stackSlider.TypeValue("250"));
		Assert.Equal(2.5f, RedFaradaySpurPlugin.StackDamage.Value);
		Assert.False(stackSlider.TypeValue("abc"));
		Assert.True(stackSlider.TypeValue("9000"));
		Assert.Equal(40f, RedFaradaySpurPlugin.StackDamage.Value);

		((CheckBoxOption)ModSettingsManager.Options[2]).Toggle();
		// Unticking Adjust Explosion Damage (option 2) disables the damage sliders: they show
		// "(disabled)" and refuse typed input, so the value stays at 40.
		Assert.EndsWith("(disabled)", ModSettingsManager.Options[3].ToString());
		Assert.False(stackSlider.TypeValue("300"));
		Assert.Equal(40f, RedFaradaySpurPlugin.StackDamage.Value);
	}
}

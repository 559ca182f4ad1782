// The host's part: loads the mods, starts the item catalog, sets the language, and runs one
// body carrying the spur. Arguments: move speed, stack count, language.
using System;
using System.Globalization;
using BepInEx.Bootstrap;
using ItemQualities;
using LookingGlass;
using R2API;
using RiskOfOptions;
using RoR2;
using RoR2.Items;
using RoR2RedFaradaySpur;
using static LookingGlass.ItemStatsNameSpace.ItemDefinitions;

// Move speed is parsed with the invariant culture, so "7.5" reads the same under any locale, while
// the stack count uses the current culture; a missing argument gives the defaults 7 and 3, and a
// non-numeric one throws FormatException.
float moveSpeed = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 7f;
int stack = args.Length > 1 ? int.Parse(args[1]) : 3;

// Every plugin is created and awoken before the catalog is built, so any hook a plugin adds on
// ItemCatalog.SetItemDefs, and any callback on the catalog's availability, is in place when Init
// runs.
Chainloader.Load(typeof(RiskOfOptionsPlugin), typeof(LanguageAPI), typeof(ItemQualitiesPlugin), typeof(LookingGlassPlugin), typeof(RedFaradaySpurPlugin));
// The base spur comes first, followed by its four quality variants, so the spur gets item index 0
// and the variants get 1 to 4.
ItemCatalog.Init([DLC3Content.Items.JumpDamageStrike, .. ItemQualitiesContent.ItemQualityGroups.JumpDamageStrike.ItemDefs]);
// An unknown language name gets a new, empty table, so GetString then returns the raw token.
Language.SetCurrentLanguage(args.Length > 2 ? args[2] : "en");

foreach (ItemDef itemDef in ItemCatalog.itemDefs)
	Console.WriteLine($"{itemDef.name}: {itemDef._itemTierDef.tier}, icon {itemDef.pickupIconSprite?.texture.width}x{itemDef.pickupIconSprite?.texture.height}");
Console.WriteLine("Description: " + Language.GetString("ITEM_JUMPDAMAGESTRIKE_DESC"));

JumpDamageStrikeBodyBehavior behavior = new() { body = new CharacterBody { moveSpeed = moveSpeed }, stack = stack };
// One step of one second adds moveSpeed × 1 to charge, as changed by any IL hook on UpdateCharge.
behavior.FixedUpdate(1f);
Console.WriteLine($"Charge after one second at move speed {moveSpeed}: {behavior.charge}");
behavior.OnJump();
Console.WriteLine($"Blast damage at {stack} stacks: {behavior.lastDamageCoefficient * 100f:0.#}%");
// LookingGlass entries are keyed by item index; this line needs an entry for the spur whose
// calculateValuesFlat has been set, or it throws.
Console.WriteLine("LookingGlass: " + string.Join(", ", allItemDefinitions[(int)DLC3Content.Items.JumpDamageStrike.itemIndex].calculateValuesFlat(stack)));

Console.WriteLine($"Settings page, icon {ModSettingsManager.ModIcon?.texture.width}x{ModSettingsManager.ModIcon?.texture.height}:");
foreach (var option in ModSettingsManager.Options)
	Console.WriteLine("  " + option);

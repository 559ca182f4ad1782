// Stand-in for the RiskOfOptions mod: its settings page as plain text, and typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using BepInEx;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
	[BepInPlugin("com.rune580.riskofoptions", "RiskOfOptions", "1.0.0")]
	public class RiskOfOptionsPlugin : BaseUnityPlugin
	{
	}

	public static class ModSettingsManager
	{
		public static List<BaseOption> Options { get; } = new();
		public static Sprite ModIcon { get; private set; }

		public static void AddOption(BaseOption option) => Options.Add(option);

		public static void SetModIcon(Sprite icon) => ModIcon = icon;
	}
}

namespace RiskOfOptions.OptionConfigs
{
	public class StepSliderConfig
	{
		public delegate bool TryParse(string input, CultureInfo cultureInfo, out float value);

		public float min, max, increment;
		public string FormatString, description;
		public Func<bool> checkIfDisabled;
		public bool remapManualInputToStep;
		public TryParse TryParseDelegate;
	}
}

namespace RiskOfOptions.Options
{
	public abstract class BaseOption
	{
	}

	public class CheckBoxOption(ConfigEntry<bool> entry) : BaseOption
	{
		public void Toggle() => entry.Value = !entry.Value;

		public override string ToString() => $"[{(entry.Value ? "x" : " ")}] {entry.Key}";
	}

	public class StepSliderOption(ConfigEntry<float> entry, StepSliderConfig config) : BaseOption
	{
		// Text typed into the slider's field; false when refused.
		public bool TypeValue(string input)
		{
			if (config.checkIfDisabled() || !config.TryParseDelegate(input, CultureInfo.CurrentCulture, out float value))
				return false;
			// Only a clamp to min and max is applied; increment and remapManualInputToStep are not
			// used, whereas RiskOfOptions snaps typed input to the step when
			// remapManualInputToStep is set.
			entry.Value = Math.Clamp(value, config.min, config.max);
			return true;
		}

		public override string ToString() =>
			$"{entry.Key}: {string.Format(config.FormatString, entry.Value)}{(config.checkIfDisabled() ? " (disabled)" : "")}";
	}
}

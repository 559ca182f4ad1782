/*
 * Replaces LookingGlass's stat calculation for the JumpDamageStrike item so its tooltip numbers
 * follow this plugin's damage settings.
 */
using RoR2;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using static LookingGlass.ItemStatsNameSpace.ItemDefinitions;

namespace RoR2RedFaradaySpur
{
	internal static class LookingGlassInterop
	{
		[MethodImpl(MethodImplOptions.NoOptimization | MethodImplOptions.NoInlining)]
		internal static void UpdateStats()
		{
            // The lambda reads the config each time it is called, so changes made in-game show up
            // in the tooltip without re-registering. For example, with defaults and 3 stacks the
            // first value is 10 + 7 × 2 = 24.
            allItemDefinitions[(int)DLC3Content.Items.JumpDamageStrike.itemIndex].calculateValuesFlat = (stackCount) =>
            {
                // These fallbacks match the vanilla numbers used when the adjustment is off.
                float baseDamage = RedFaradaySpurPlugin.AdjustDamage.Value ? RedFaradaySpurPlugin.BaseDamage.Value : 4f;
                float stackDamage = RedFaradaySpurPlugin.AdjustDamage.Value ? RedFaradaySpurPlugin.StackDamage.Value : 2.8f;
                return new List<float>
                        {
                            baseDamage + stackDamage * (stackCount - 1),
                            24.8f + (stackCount * 7.5f),
                            1,
                        };
            };
		}
	}
}

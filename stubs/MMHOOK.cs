// Stand-in for the generated hook assembly: the On. and IL. events this project adds to.
using System.Collections.Generic;
using System.Reflection;
using MonoMod.Cil;
using MonoMod.RuntimeDetour;

namespace On.RoR2
{
	public static class ItemCatalog
	{
		public delegate void orig_SetItemDefs(global::RoR2.ItemDef[] newItemDefs);
		public delegate void hook_SetItemDefs(orig_SetItemDefs orig, global::RoR2.ItemDef[] newItemDefs);

		// The game's ItemCatalog runs SetItemDefs through these, each handed the original.
		internal static readonly List<hook_SetItemDefs> Hooks = new();

		public static event hook_SetItemDefs SetItemDefs
		{
			add => Hooks.Add(value);
			remove => Hooks.Remove(value);
		}
	}
}

namespace IL.RoR2.Items
{
	public static class JumpDamageStrikeBodyBehavior
	{
		public static event ILContext.Manipulator UpdateCharge
		{
			add => Hook(nameof(UpdateCharge), value);
			remove { }
		}

		public static event ILContext.Manipulator DischargeEffects
		{
			add => Hook(nameof(DischargeEffects), value);
			remove { }
		}

		private static void Hook(string methodName, ILContext.Manipulator manipulator) =>
			new ILHook(typeof(global::RoR2.Items.JumpDamageStrikeBodyBehavior).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic), manipulator);
	}
}

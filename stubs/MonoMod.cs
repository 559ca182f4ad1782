// Stand-in for MonoMod's IL cursor and hooks, handing the patching on to Harmony.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;

namespace MonoMod.Cil
{
	public enum MoveType { Before, After }

	/// <summary>
	/// Manipulators here see Harmony CodeInstruction objects rather than the Mono.Cecil
	/// instructions that MonoMod hands them, so operands and labels are in Harmony's form.
	/// </summary>
	public class ILContext(List<CodeInstruction> instrs)
	{
		public delegate void Manipulator(ILContext il);

		public List<CodeInstruction> Instrs { get; } = instrs;
	}

	public class ILCursor(ILContext context)
	{
		public int Index { get; set; }

		// Finds the next run of instructions from Index that match the predicates in turn.
		public bool TryGotoNext(MoveType moveType, params Func<CodeInstruction, bool>[] predicates)
		{
			for (int start = Index; start + predicates.Length <= context.Instrs.Count; start++)
			{
				if (predicates.Select((match, i) => match(context.Instrs[start + i])).All(matched => matched))
				{
					Index = moveType == MoveType.After ? start + predicates.Length : start;
					return true;
				}
			}
			return false;
		}

		public void EmitDelegate<T>(T callback) where T : Delegate => context.Instrs.Insert(Index++, CodeInstruction.CallClosure(callback));
	}

	public static class ILPatternMatchingExt
	{
		public static bool MatchCallOrCallvirt<T>(this CodeInstruction instr, string name) =>
			(instr.opcode == OpCodes.Call || instr.opcode == OpCodes.Callvirt) && instr.operand is MethodBase method
			&& method.DeclaringType == typeof(T) && method.Name == name;

		public static bool MatchLdcR4(this CodeInstruction instr, float value) => instr.opcode == OpCodes.Ldc_R4 && (float)instr.operand == value;
	}
}

namespace MonoMod.RuntimeDetour
{
	using MonoMod.Cil;

	public class ILHook
	{
		private static readonly Harmony harmony = new("MonoMod.RuntimeDetour.ILHook");
		private static readonly Dictionary<MethodBase, ILContext.Manipulator> manipulators = new();

		// Repatches the method with one transpiler that runs every manipulator added to it.
		public ILHook(MethodBase method, ILContext.Manipulator manipulator)
		{
			if (manipulators.TryGetValue(method, out ILContext.Manipulator earlier))
				harmony.Unpatch(method, HarmonyPatchType.Transpiler, harmony.Id);
			manipulators[method] = earlier + manipulator;
			harmony.Patch(method, transpiler: new HarmonyMethod(typeof(ILHook).GetMethod(nameof(Transpiler), BindingFlags.Static | BindingFlags.NonPublic)));
		}

		private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original)
		{
			ILContext il = new(instructions.ToList());
			manipulators[original](il);
			return il.Instrs;
		}
	}
}

// Stand-ins for BepInEx, Unity and the game, and a small replacement for MonoMod's IL hooks on Harmony.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Reflection;
using System.Reflection.Emit;
using HarmonyLib;
using MonoMod.Cil;
using UnityEngine;
#pragma warning disable CS9113

namespace BepInEx
{
    /// <summary>
    /// These arguments are accepted and dropped in this stub, while BepInEx's BepInPlugin exposes
    /// GUID, Name and Version as properties.
    /// </summary>
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute { }
    public class BepInDependency(string DependencyGUID) : Attribute { }
    public class BaseUnityPlugin : MonoBehaviour { protected Logging.ManualLogSource Logger = new(); }
}

namespace BepInEx.Logging
{
    /// <summary>
    /// Errors go straight to the console here, unlike BepInEx, which passes them to its registered
    /// log listeners.
    /// </summary>
    public class ManualLogSource { public void LogError(object data) => Console.WriteLine(data); }
}

namespace UnityEngine
{
    /// <summary>
    /// Each stub component builds its own GameObject when created with new, unlike Unity, where
    /// components are added to an existing GameObject and gameObject is a property.
    /// </summary>
    public class MonoBehaviour { public GameObject gameObject = new(); }
    public class GameObject { public Transform transform = new(); }
    public class Transform { public Vector3 position; }
}

namespace RoR2
{
    public enum TeamIndex { Neutral, Player, Monster }
    public enum DamageType { }
    public enum DamageTypeExtended { }
    public enum DamageSource { }
    public enum DamageColorIndex { }
    public struct ProcChainMask { }
    public record struct DamageTypeCombo(DamageType damageType, DamageTypeExtended damageTypeExtended, DamageSource damageSource);

    public class HealthComponent : MonoBehaviour
    {
        public static readonly List<HealthComponent> instances = new();
        public TeamIndex teamIndex;
        public float health = 100;
        public HealthComponent() => instances.Add(this);
        public static List<HealthComponent> GetTeamMembers(TeamIndex team) => instances.FindAll(x => x.teamIndex == team);
        public void Suicide() => health = 0;
    }

    public class ArenaMissionController : MonoBehaviour
    {
        public GameObject rewardSpawnPosition = new();

        public void EndRound()
        {
            List<HealthComponent> monsters = HealthComponent.GetTeamMembers(TeamIndex.Monster);
            for (int i = monsters.Count - 1; i >= 0; i--)
                monsters[i].Suicide();
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel { None }
        public Vector3 position;
        public float baseDamage, radius;
        public DamageTypeCombo damageType;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public GameObject attacker;
        public TeamIndex teamIndex;
        public FalloffModel falloffModel;

        public void Fire()
        {
            // Every enemy in range takes the full baseDamage; crit and falloffModel are ignored,
            // unlike the game's BlastAttack, which applies them.
            foreach (HealthComponent target in HealthComponent.instances)
                if (target.teamIndex != teamIndex && Vector3.Distance(target.gameObject.transform.position, position) <= radius)
                    target.health -= baseDamage;
        }
    }
}

namespace MonoMod.Cil
{
    public enum MoveType { Before, After }

    public class ILContext : List<CodeInstruction>
    {
        public delegate void Manipulator(ILContext il);
        public MethodBase Method;
        public ILGenerator Generator;
    }

    public class ILCursor(ILContext il)
    {
        private bool afterLabels;
        public int Index;
        public CodeInstruction Next => Index < il.Count ? il[Index] : null;
        public bool TryGotoNext(MoveType moveType, Predicate<CodeInstruction> match) => Goto(il.FindIndex(Index, match), moveType);
        public bool TryGotoPrev(MoveType moveType, Predicate<CodeInstruction> match) => Index > 0 && Goto(il.FindLastIndex(Index - 1, match), moveType);

        private bool Goto(int found, MoveType moveType)
        {
            if (found >= 0)
                Index = moveType == MoveType.After ? found + 1 : found;
            return found >= 0;
        }

        public void MoveAfterLabels() => afterLabels = true;
        public void MoveBeforeLabels() => afterLabels = false;

        public void Emit(Mono.Cecil.Cil.OpCode opcode, CodeInstruction target = null)
        {
            var instruction = new CodeInstruction((OpCode)typeof(OpCodes).GetField(opcode.Code.ToString()).GetValue(null));
            if (target != null)
                target.labels.Add((Label)(instruction.operand = il.Generator.DefineLabel()));
            Insert(instruction);
        }

        public void EmitDelegate<T>(T action) where T : Delegate => Insert(CodeInstruction.CallClosure(action));

        private void Insert(CodeInstruction instruction)
        {
            if (afterLabels && Next != null)
                Next.MoveLabelsTo(instruction);
            il.Insert(Index++, instruction);
        }
    }

    public static class ILPatternMatchingExt
    {
        public static bool MatchCallvirt(this CodeInstruction x, Type type, string name) => x.opcode == OpCodes.Callvirt && x.Calls(AccessTools.Method(type, name));
        public static bool MatchLdcI4(this CodeInstruction x, int value) => x.LoadsConstant(value);
    }
}

namespace IL.RoR2
{
    public static class ArenaMissionController
    {
        private static ILContext.Manipulator endRound;

        public static event ILContext.Manipulator EndRound
        {
            add
            {
                endRound += value;
                new Harmony("IL.RoR2").Patch(AccessTools.Method(typeof(global::RoR2.ArenaMissionController), nameof(EndRound)),
                    transpiler: new HarmonyMethod(typeof(ArenaMissionController), nameof(Transpiler)));
            }
            remove => endRound -= value;
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions, MethodBase original, ILGenerator generator)
        {
            var il = new ILContext { Method = original, Generator = generator };
            il.AddRange(instructions);
            endRound(il);
            return il;
        }
    }
}

/*
 * Rewrites the IL of ArenaMissionController.EndRound so that the original instructions, from the
 * Monster team constant through the HealthComponent.Suicide call, are skipped, and a player-team
 * blast attack fires at the reward spawn position instead. Initialize subscribes the rewrite, and
 * IL_EndRound finds that span, inserts the new code before it and branches past it. If either
 * search fails, an error is logged and nothing is emitted.
 */
using MonoMod.Cil;
using RoR2;
using UnityEngine;

namespace VoidFieldsNullFix.Changes
{
    public class Main
    {
        public void Initialize()
        {
            IL.RoR2.ArenaMissionController.EndRound += IL_EndRound;
        }

        public void IL_EndRound(ILContext il)
        {
            ILCursor c = new ILCursor(il);
            if (c.TryGotoNext(MoveType.After,
                x => x.MatchCallvirt(typeof(HealthComponent), nameof(HealthComponent.Suicide))))
            {
                c.MoveAfterLabels();
                var target = c.Next;

                if (c.TryGotoPrev(MoveType.After,
                    x => x.MatchLdcI4((int)TeamIndex.Monster)))
                {
                    // MoveType.After leaves the cursor past the constant, so stepping back one
                    // instruction puts it on the constant, which is the start of the skipped span.
                    c.Index -= 1;
                    // Before labels, so jumps that targeted the constant now run the inserted
                    // code.
                    c.MoveBeforeLabels();

                    c.Emit(Mono.Cecil.Cil.OpCodes.Ldarg_0);
                    c.EmitDelegate<System.Action<ArenaMissionController>>(self =>
                    {
                        BlastAttack lore = new BlastAttack();
                        lore.position = self.rewardSpawnPosition.transform.position;
                        lore.baseDamage = 1e9f;
                        lore.damageType = new DamageTypeCombo(
                        (DamageType)64,
                        (DamageTypeExtended)262144,
                        (DamageSource)0
                        );
                        lore.radius = 300;
                        lore.crit = true;
                        lore.damageColorIndex = (DamageColorIndex)9;
                        lore.procChainMask = new ProcChainMask();
                        lore.attacker = self.gameObject; // use the void field itself
                        lore.teamIndex = TeamIndex.Player;
                        lore.falloffModel = BlastAttack.FalloffModel.None;
                        lore.Fire();
                    });
                    // Jumps to the instruction after Suicide, so the original span never executes.
                    c.Emit(Mono.Cecil.Cil.OpCodes.Br, target);
                }
                else
                {
                    Log.Error(il.Method.Name + " Hook 1.2 failed!");
                    return;
                }
            }
            else
            {
                Log.Error(il.Method.Name + " Hook 1.1 failed!");
                return;
            }
        }
    }
}

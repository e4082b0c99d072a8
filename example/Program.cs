/*
 * Runs the plugin's Awake, creates one monster per numeric argument at that x position, ends an
 * arena round, then prints each monster's remaining health.
 */
#:project ../src/VoidFieldsNullFix.csproj
#:property PublishAot=false
using RoR2;
using VoidFieldsNullFix;

new BaseMain().Awake();
foreach (string x in args)
    new HealthComponent { teamIndex = TeamIndex.Monster }.gameObject.transform.position = new System.Numerics.Vector3(float.Parse(x), 0, 0);
new ArenaMissionController().EndRound();
foreach (HealthComponent monster in HealthComponent.GetTeamMembers(TeamIndex.Monster))
    Console.WriteLine(monster.health);

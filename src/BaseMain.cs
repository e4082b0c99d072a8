/*
 * Registers a BepInEx plugin that depends on R2API and, on Awake, sets up logging and then
 * installs the IL hook.
 */
using BepInEx;
using System.Runtime.CompilerServices;
using VoidFieldsNullFix.Changes;

namespace VoidFieldsNullFix
{
    [BepInPlugin("com.Renvirix.VoidFieldsNullFix", "VoidFieldsNullFix", "1.0.0")]
    [BepInDependency("com.bepis.r2api")]
    public class BaseMain : BaseUnityPlugin
    {
        public void Awake()
        {
            Log.Init(Logger);
            new Main().Initialize();
        }
    }
}

// Stand-in for the hooks that MonoMod generates for the game's methods (On.RoR2): the hook on
// BodyCatalog.Init, which the game's Init runs through.
namespace On.RoR2
{
    public static class BodyCatalog
    {
        public delegate void orig_Init();

        public delegate void hook_Init(orig_Init orig);

        public static event hook_Init Init;

        /// <summary>Runs the original Init through every hook, the one added last outermost.</summary>
        internal static void Run(orig_Init original)
        {
            orig_Init call = original;
            foreach (hook_Init hook in Init?.GetInvocationList() ?? new hook_Init[0])
            {
                orig_Init inner = call;
                call = () => hook(inner);
            }
            call();
        }
    }
}

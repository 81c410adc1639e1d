// Stand-in for MonoMod.RuntimeDetour's Hook, handing on to Harmony: the hook replaces `from` with `to`, which gets the original as a delegate.
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
    public class Hook
    {
        private static Harmony harmony = new Harmony("MonoMod.RuntimeDetour");
        private static Dictionary<MethodBase, Hook> applied = new Dictionary<MethodBase, Hook>();
        private static MethodInfo prefix = typeof(Hook).GetMethod(nameof(Prefix), BindingFlags.Static | BindingFlags.NonPublic);
        [ThreadStatic] private static bool callingOriginal;

        private MethodBase from;
        private MethodInfo to;
        private object target;

        /// <summary>
        /// Unlike MonoMod, which applies a hook as soon as it is built, this constructor only
        /// stores it, and nothing changes until Apply.
        /// </summary>
        public Hook(MethodBase from, MethodInfo to, object target)
        {
            this.from = from;
            this.to = to;
            this.target = target;
        }

        public void Apply()
        {
            applied[from] = this;
            harmony.Patch(from, new HarmonyMethod(prefix));
        }

        public void Undo()
        {
            harmony.Unpatch(from, prefix);
            applied.Remove(from);
        }

        private static bool Prefix(object __instance, MethodBase __originalMethod)
        {
            if (callingOriginal) return callingOriginal = false;
            var hook = applied[__originalMethod];
            var orig = Delegate.CreateDelegate(hook.to.GetParameters()[0].ParameterType, hook, typeof(Hook).GetMethod(nameof(CallOriginal), BindingFlags.Instance | BindingFlags.NonPublic));
            // Only the orig delegate and the instance reach the hook, and its return value is
            // dropped, unlike MonoMod.
            hook.to.Invoke(hook.target, new[] { orig, __instance });
            return false;
        }

        private void CallOriginal(object self)
        {
            callingOriginal = true;
            from.Invoke(self, null);
        }
    }
}

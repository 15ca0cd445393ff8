// The scenes in build order, as the engine would load them. Each is built in code with only what
// the scripts look up or bind.
using System;
using UnityEngine;
using UnityStandIn;

namespace Host
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Common.Reset();
            Engine.RegisterScene("Preloader", Preloader);
            Engine.RegisterScene("Base", Base);
            Engine.RegisterScene("Shop", Shop);
            Engine.RegisterScene("LevelChoser", LevelChoser);
            Engine.RegisterScene("Game", Game);
            Engine.RegisterScene("Mine", Mine);
            Engine.RegisterScene("Refinery", Refinery);
        }

        /// <summary>A scene whose contents are not built yet: its canvas and loader only.</summary>
        internal static void Bare()
        {
            var canvas = Build.Canvas();
            Common.Loader();
            Build.MainCamera(new Vector3(0, 0, -10));
        }
    }
}

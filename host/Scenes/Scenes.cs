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
            Engine.RegisterScene("Shop", Bare);
            Engine.RegisterScene("LevelChoser", Bare);
            Engine.RegisterScene("Game", Bare);
            Engine.RegisterScene("Mine", Bare);
            Engine.RegisterScene("Refinery", Bare);
        }

        /// <summary>A scene whose contents are not built yet: its canvas and loader only.</summary>
        static void Bare()
        {
            var canvas = Build.Canvas();
            Common.Loader();
            Build.MainCamera(new Vector3(0, 0, -10));
        }
    }
}

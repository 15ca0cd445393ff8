// The scenes in build order, as the engine would load them. Each is built in code with only what
// the scripts look up or bind.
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
    }
}

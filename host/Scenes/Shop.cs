// The Shop scene: not built yet, so it is bare.
namespace Host
{
    public static partial class Scenes
    {
        static void Shop()
        {
            Bare();
        }
    }
}

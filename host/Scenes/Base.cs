// The Base scene: canvas, loader, camera and resources panel.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void Base()
        {
            var canvas = Build.Canvas();
            Common.Loader();
            Build.MainCamera(new Vector3(0, 0, -10));
            Common.ResourcesPanel(canvas.transform);
        }
    }
}

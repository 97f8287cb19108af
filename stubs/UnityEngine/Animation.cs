// Stand-in for the Unity engine (UnityEngine): the animation components the game declares (Enemy.cs keeps fields of them; nothing plays them).
namespace UnityEngine
{
    public class Animation : Behaviour { }

    public class Animator : Behaviour { }

    public struct AnimatorStateInfo { }
}

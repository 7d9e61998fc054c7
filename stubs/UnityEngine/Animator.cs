// Stand-in for Unity's engine (UnityEngine.Animator), not rebuilt: a plain version that lets the game's scripts run on .NET.
namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2,
    }

    /// <summary>A state machine asset for an Animator; nothing in it runs here.</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>Keeps its controller and update mode; it animates nothing.</summary>
    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorUpdateMode updateMode;
    }
}

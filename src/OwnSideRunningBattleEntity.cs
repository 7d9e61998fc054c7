using UnityEngine;

/// <summary>
/// A running character on the player's side. It can be carried, and its character controller holds
/// the extra push a bounce gives it.
/// </summary>
public abstract class OwnSideRunningBattleEntity : CharacterEntity
{
    public enum CharacterState
    {
        Running,
        Carried
    }

    private CharacterControllerModule _controller;

    public CharacterState CurrentState { get; protected set; }

    protected CharacterControllerModule controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = GetComponent<CharacterControllerModule>();
            }
            return _controller;
        }
    }

    public bool IsGrounded
    {
        get { return controller != null && controller.isGrounded; }
    }

    /// <summary>
    /// Pushes the character by the force, e.g. (0, 10, 0) sends it up at 10 units per second; gravity
    /// and the controller's deceleration then take the push off again.
    /// </summary>
    public virtual void Bounce(Vector3 force)
    {
        if (controller != null)
        {
            controller.additionalForce = new Vector2(force.x, force.y);
        }
    }
}

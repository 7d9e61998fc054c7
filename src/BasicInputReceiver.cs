using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object the player can tap. A tap (OnClick) is passed to InputReceiverClickedListeners while
/// the receiver takes input: it is enabled on an active object and so is its input parent, if it has
/// one. A receiver registered under a parent (SetAndRegisterInputParent) takes input only while the
/// parent does, so hiding a sequence also stops taps on the objects it spawned.
/// </summary>
public class BasicInputReceiver : MonoBehaviour
{
    public delegate void InputReceiverClicked(BasicInputReceiver receiver);

    public event InputReceiverClicked InputReceiverClickedListeners;

    protected BasicInputReceiver inputParent;
    protected readonly List<BasicInputReceiver> inputChildren = new List<BasicInputReceiver>();

    protected bool TakesInput
    {
        get
        {
            return enabled && gameObject.activeInHierarchy && (inputParent == null || inputParent.TakesInput);
        }
    }

    public void SetAndRegisterInputParent(BasicInputReceiver parent)
    {
        if (inputParent != null)
        {
            inputParent.inputChildren.Remove(this);
        }
        inputParent = parent;
        if (parent != null && !parent.inputChildren.Contains(this))
        {
            parent.inputChildren.Add(this);
        }
    }

    /// <summary>
    /// The player tapped this object; ignored while it takes no input.
    /// </summary>
    public virtual void OnClick()
    {
        if (!TakesInput)
        {
            return;
        }
        if (InputReceiverClickedListeners != null)
        {
            InputReceiverClickedListeners(this);
        }
    }

    protected virtual void OnDestroy()
    {
        if (inputParent != null)
        {
            inputParent.inputChildren.Remove(this);
        }
    }
}

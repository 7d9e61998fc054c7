using UnityEngine;

/// <summary>
/// The guided tutorial of the exercise run. It counts as an active custom sequence, under its type
/// name, from StartSequence until it ends or its object goes away.
/// </summary>
public class IngameTutorialSequence : MonoBehaviour
{
    public bool IsRunning { get; private set; }

    public void StartSequence()
    {
        IsRunning = true;
        Singleton<CustomSequenceManager>.Instance.StartCustomSequence(typeof(IngameTutorialSequence).ToString());
    }

    public void EndSequence()
    {
        if (!IsRunning)
        {
            return;
        }

        IsRunning = false;
        Singleton<CustomSequenceManager>.Instance.EndCustomSequence(typeof(IngameTutorialSequence).ToString());
    }

    void OnDisable()
    {
        EndSequence();
    }
}

using UnityEngine;

/// <summary>
/// Starts the tutorial of the exercise run once the run has started.
/// </summary>
public class IngameTutorialManager : SceneSingletonRequireExisting<IngameTutorialManager>
{
    public IngameTutorialSequence tutorialSequence;

    public void StartTutorialRunning()
    {
        if (tutorialSequence == null)
        {
            tutorialSequence = gameObject.AddComponent<IngameTutorialSequence>();
        }

        tutorialSequence.StartSequence();
    }
}

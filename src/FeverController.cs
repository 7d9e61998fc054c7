using System.Collections;
using UnityEngine;

/// <summary>
/// The run's fever mode. Diamonds collected fill the fever gauge; when it is full the world
/// generator swaps the parts ahead for a fever section for feverDuration seconds, then brings the
/// world back and the gauge starts again from empty.
/// </summary>
public class FeverController : SceneSingleton<FeverController>
{
    public float feverGaugeMax = 100.0f;
    public float feverDuration = 8.0f;

    private bool listening;

    /// <summary>
    /// Times the run has gone into fever.
    /// </summary>
    public int IntoFeverCount { get; private set; }

    public float FeverGauge { get; private set; }

    public bool InFever { get; private set; }

    /// <summary>
    /// Extra rate the gauge fills at: 0.5 fills it half as fast again.
    /// </summary>
    public float FeverModifier { get; private set; }

    /// <summary>
    /// Starts watching the run's collection with an empty gauge.
    /// </summary>
    public void StartFeverController()
    {
        FeverGauge = 0.0f;
        InFever = false;
        IntoFeverCount = 0;
        if (!listening && SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            SceneSingletonRequireExisting<IngameController>.Instance.ResourceCollectionListeners += ResourceCollected;
            listening = true;
        }
    }

    public void ChangeFeverModifier(float modifier)
    {
        FeverModifier = modifier;
    }

    private void ResourceCollected(IngameCollectables resourceType, int count)
    {
        if (InFever || (resourceType != IngameCollectables.Diamond && resourceType != IngameCollectables.AdditionDiamond))
        {
            return;
        }

        FeverGauge = Mathf.Min(feverGaugeMax, FeverGauge + count * (1.0f + FeverModifier));
        if (FeverGauge >= feverGaugeMax)
        {
            StartCoroutine(FeverSequence());
        }
    }

    private IEnumerator FeverSequence()
    {
        InFever = true;
        ++IntoFeverCount;
        Singleton<EventController>.Instance.EventOccurred(GameEvent.FeverStartedEvent, null);

        WorldGenerator generator = SceneSingleton<GameInitializer>.DoesInstanceExist ? SceneSingleton<GameInitializer>.Instance.WorldGenerator : null;
        if (generator != null)
        {
            generator.SwitchToFeverSection();
        }

        yield return new WaitForSeconds(feverDuration);

        if (generator != null)
        {
            generator.RecoverFromFeverSection();
        }
        FeverGauge = 0.0f;
        InFever = false;
    }
}

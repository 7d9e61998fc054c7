using UnityEngine;

/// <summary>
/// Lays ground over the gaps in front of the hero. While filling is active the gap filler (a
/// ground piece with a collider) covers fillLength units ahead of the hero and moves along with
/// him; once the last activation is released it stays where it was laid until the hero has run
/// past it. Activating and releasing at once lays one stretch of ground.
/// </summary>
public class GapFillController : MonoBehaviour
{
    public GameObject gapFiller;

    public float fillLength = 30.0f;

    private int activeCount;

    public bool IsFilling
    {
        get { return activeCount > 0; }
    }

    public void ActivateFillGaps()
    {
        ++activeCount;
        LayFiller();
    }

    public void DeactivateFillGaps()
    {
        activeCount = Mathf.Max(0, activeCount - 1);
    }

    void LateUpdate()
    {
        if (gapFiller == null || !gapFiller.activeSelf)
        {
            return;
        }

        if (IsFilling)
        {
            LayFiller();
            return;
        }

        Transform hero = HeroTransform();
        // The filler's far end lies fillLength beyond where it was laid, toward -X.
        if (hero == null || hero.position.x < gapFiller.transform.position.x - fillLength)
        {
            gapFiller.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the filler's near end at the hero's x; its height and depth stay as set up.
    /// </summary>
    private void LayFiller()
    {
        Transform hero = HeroTransform();
        if (gapFiller == null || hero == null)
        {
            return;
        }

        Vector3 position = gapFiller.transform.position;
        position.x = hero.position.x;
        gapFiller.transform.position = position;
        gapFiller.SetActive(true);
    }

    private static Transform HeroTransform()
    {
        if (!SceneSingletonRequireExisting<IngameController>.DoesInstanceExist)
        {
            return null;
        }

        BoostablePlayerCharacter player = SceneSingletonRequireExisting<IngameController>.Instance.Player;
        return player == null ? null : player.transform;
    }
}

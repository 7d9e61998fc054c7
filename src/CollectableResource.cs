/// <summary>
/// A resource of the run (a diamond, a gem, ...): collecting it counts amount of its kind. Only
/// attractable ones are pulled in by carriers.
/// </summary>
public class CollectableResource : Collectable
{
    public IngameCollectables ingameCollectables = IngameCollectables.Diamond;
    public int amount = 1;
    public bool attractable = true;

    public override void Collect()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        base.Collect();
        SceneSingletonRequireExisting<IngameController>.Instance.ResourceCollected(ingameCollectables, amount);
    }
}

using System;
using System.Globalization;

/// <summary>
/// A stock (the hearts) that grows by one every regeneration interval until it reaches the
/// regeneration cap. An amount at or above the cap, from purchases or rewards, is kept as it is and
/// does not regenerate. The stock is held as an amount at a known time, and the current amount is
/// worked out from the time passed since then on the server clock of TimeManager.
/// </summary>
public class RegeneratingStorage
{
    private float regenerationTimeInSeconds;

    private int maxRegeneratedAmount;

    private int amountAtTime;

    private DateTime amountTime;

    /// <summary>
    /// A negative initial amount starts the storage full, at the regeneration cap.
    /// </summary>
    public RegeneratingStorage(float regenerationTimeInSeconds, int maxRegeneratedAmount, int initialAmount)
    {
        this.regenerationTimeInSeconds = regenerationTimeInSeconds;
        this.maxRegeneratedAmount = maxRegeneratedAmount;
        this.amountAtTime = initialAmount < 0 ? maxRegeneratedAmount : initialAmount;
        this.amountTime = TimeManager.Instance.GetCurrentTime();
    }

    /// <summary>
    /// time is the server time at which the storage held amount; regeneration counts from it. A
    /// missing or unreadable time counts from now.
    /// </summary>
    public void SetData(string time, int amount)
    {
        DateTime parsedTime;
        if (string.IsNullOrEmpty(time) ||
            !DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out parsedTime))
        {
            parsedTime = TimeManager.Instance.GetCurrentTime();
        }
        this.amountTime = parsedTime;
        this.amountAtTime = amount;
    }

    /// <summary>
    /// For example, 2 hearts set 25 minutes ago with a 10 minute interval and a cap of 5 give 4.
    /// </summary>
    public int GetCurrentAmountInStorage()
    {
        if (this.amountAtTime >= this.maxRegeneratedAmount || this.regenerationTimeInSeconds <= 0f)
        {
            return this.amountAtTime;
        }
        double elapsedSeconds = (TimeManager.Instance.GetCurrentTime() - this.amountTime).TotalSeconds;
        if (elapsedSeconds <= 0)
        {
            return this.amountAtTime;
        }
        double regenerated = Math.Floor(elapsedSeconds / this.regenerationTimeInSeconds);
        return (int)Math.Min(this.maxRegeneratedAmount, this.amountAtTime + regenerated);
    }

    public bool CanAfford(int amount)
    {
        return GetCurrentAmountInStorage() >= amount;
    }
}

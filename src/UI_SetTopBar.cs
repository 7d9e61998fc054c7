using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's top bar: the player's coins, gems and hearts.
/// </summary>
public class UI_SetTopBar : MonoBehaviour
{
    public Text coinsText;

    public Text gemsText;

    public Text heartsText;

    /// <summary>
    /// Shows the profile's current balances.
    /// </summary>
    public void ReNew()
    {
        GameState state = Singleton<GameState>.Instance;
        SetText(coinsText, state.Wallet.GetBalanceForCurrency(Wallet.Currency.COINS));
        SetText(gemsText, state.Wallet.GetBalanceForCurrency(Wallet.Currency.GEMS));
        SetText(heartsText, state.GameTickets.GetCurrentAmountInStorage());
    }

    private static void SetText(Text label, int amount)
    {
        if (label != null)
        {
            label.text = amount.ToString();
        }
    }
}

using System.Collections;
using UnityEngine;

/// <summary>
/// A saver that catches the hero when it takes damage: it flies to the hero, brings it back to the
/// player target and lets go. A save asked for while one is under way is ignored.
/// </summary>
public class SavePlayerWhenPlayerTakeDamage : MonoBehaviour
{
    public SaverLogic saverLogic;

    public bool IsSaving { get; private set; }

    public void SavePlayer(BoostablePlayerCharacter player)
    {
        if (IsSaving || player == null || saverLogic == null)
        {
            return;
        }

        StartCoroutine(SaveSequence(player));
    }

    private IEnumerator SaveSequence(BoostablePlayerCharacter player)
    {
        IsSaving = true;
        yield return StartCoroutine(saverLogic.GoToRescue(player));
        yield return StartCoroutine(saverLogic.RescuePlayer());
        yield return StartCoroutine(saverLogic.LetGoOfPlayer());
        IsSaving = false;
    }
}

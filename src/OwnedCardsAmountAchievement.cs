/*
 * Counts cards the player receives toward an achievement. Each ReceiveNewCards event adds one per
 * distinct card id in its set, and the quest completes once the count reaches the target.
 */
using System;
using System.Collections.Generic;

public class OwnedCardsAmountAchievement : AccumulateEventAchievement
{
    public OwnedCardsAmountAchievement() : base(GameEvent.ReceiveNewCards)
    {
    }

    public override void EventOccurred(GameEvent e, object data)
    {
        if (e != this.trackEvent || !this.IsActive)
        {
            return;
        }
        // The event data must be a HashSet of card ids; a set of three ids adds three.
        HashSet<string> newCards = data as HashSet<string>;
        HashSet<string> countedCards = new HashSet<string>();
        foreach (string card in newCards)
        {
            if (countedCards.Contains(card))
            {
                continue;
            }
            countedCards.Add(card);
            base.CurrentCount = base.CurrentCount + 1;
        }
        // Checked after every tracked event, even one that added nothing.
        if (base.CurrentCount >= base.CompletedCount)
        {
            this.QuestCompleted();
        }
    }
}

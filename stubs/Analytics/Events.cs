// Stands in for the analytics service client's event classes (Monsu.Analytics.Event): each event
// is a category name plus the values it was built with, in order. Game types reach the events as
// object, Enum or IEnumerable, as a client library that knows nothing of the game would take them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Monsu.Analytics.Event
{
    public abstract class AnalyticsEvent
    {
        private readonly List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();

        public string Category { get; private set; }

        protected AnalyticsEvent(string category)
        {
            Category = category;
        }

        /// <summary>
        /// The values in the order they were set; setting a name again replaces its value.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, object>> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// The value set under the name, or null.
        /// </summary>
        public object Get(string name)
        {
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                if (pair.Key == name)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        protected void Set(string name, object value)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i].Key == name)
                {
                    parameters[i] = new KeyValuePair<string, object>(name, value);
                    return;
                }
            }
            parameters.Add(new KeyValuePair<string, object>(name, value));
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(Category);
            sb.Append(" {");
            for (int i = 0; i < parameters.Count; i++)
            {
                sb.Append(i == 0 ? " " : ", ");
                sb.Append(parameters[i].Key).Append('=').Append(Show(parameters[i].Value));
            }
            sb.Append(" }");
            return sb.ToString();
        }

        private static string Show(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string)
            {
                return (string)value;
            }
            IEnumerable items = value as IEnumerable;
            if (items != null)
            {
                List<string> shown = new List<string>();
                foreach (object item in items)
                {
                    shown.Add(Show(item));
                }
                return "[" + string.Join(", ", shown) + "]";
            }
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public class CommonEvent : AnalyticsEvent
    {
        public CommonEvent(string userId, string eventId, bool isTutorial) : base("common")
        {
            Set("userId", userId);
            Set("eventId", eventId);
            Set("isTutorial", isTutorial);
        }
    }

    public class PVELevelEvent : AnalyticsEvent
    {
        public PVELevelEvent() : base("pve_level")
        {
        }
    }

    public class EndlessLevelEvent : AnalyticsEvent
    {
        public EndlessLevelEvent() : base("endless_level")
        {
        }
    }

    /// <summary>
    /// Built when a match starts; SetInfo and SetResultAndSend fill it in at the end, and the
    /// latter logs it with AnalyticsController.Current.
    /// </summary>
    public class PVPLevelEvent : AnalyticsEvent
    {
        public PVPLevelEvent(object playerRank, object opponent, bool isTutorial) : base("pvp_level")
        {
            Set("player", playerRank);
            Set("opponent", opponent);
            Set("isTutorial", isTutorial);
        }

        public void SetInfo(int finalScore, int distance, float runTime)
        {
            Set("finalScore", finalScore);
            Set("distance", distance);
            Set("runTime", runTime);
        }

        /// <summary>
        /// With no AnalyticsController made yet, the event is only written to the console.
        /// </summary>
        public void SetResultAndSend(int result)
        {
            Set("result", result);
            AnalyticsController controller = AnalyticsController.Current;
            if (controller != null)
            {
                controller.LogEvent(this);
            }
            else
            {
                Console.WriteLine("[Analytics] no controller, not sent: " + this);
            }
        }
    }

    public class LotteryCardEvent : AnalyticsEvent
    {
        public LotteryCardEvent(IEnumerable<string> cardIds, string userId, string dealType, bool isFree) : base("lottery_card")
        {
            Set("cardIds", cardIds == null ? null : new List<string>(cardIds));
            Set("userId", userId);
            Set("dealType", dealType);
            Set("isFree", isFree);
        }
    }

    public class TasksEvent : AnalyticsEvent
    {
        public TasksEvent(string taskId, string taskType, string userId, string eventId, bool isTutorial) : base("task")
        {
            Set("taskId", taskId);
            Set("taskType", taskType);
            Set("userId", userId);
            Set("eventId", eventId);
            Set("isTutorial", isTutorial);
        }
    }

    public class ConsumablesEvent : AnalyticsEvent
    {
        public ConsumablesEvent(Enum consumable, string userId, string eventId, bool isFree) : base("consumable")
        {
            Set("consumable", consumable == null ? null : consumable.ToString());
            Set("userId", userId);
            Set("eventId", eventId);
            Set("isFree", isFree);
        }
    }

    public class ClaimGiftEvent : AnalyticsEvent
    {
        public ClaimGiftEvent(IEnumerable rewards, string userId, bool withAd) : base("claim_gift")
        {
            List<object> copy = null;
            if (rewards != null)
            {
                copy = new List<object>();
                foreach (object reward in rewards)
                {
                    copy.Add(reward);
                }
            }
            Set("rewards", copy);
            Set("userId", userId);
            Set("withAd", withAd);
        }
    }

    public class HandleCardEvent : AnalyticsEvent
    {
        public HandleCardEvent(string cardId, bool isBoss, string userId, string eventId) : base("card")
        {
            Set("cardId", cardId);
            Set("isBoss", isBoss);
            Set("userId", userId);
            Set("eventId", eventId);
        }
    }

    public class CurrencyModifiedEvent : AnalyticsEvent
    {
        public CurrencyModifiedEvent(string userId, int gems, int coins, int hearts, int points) : base("currency_modified")
        {
            Set("userId", userId);
            Set("gems", gems);
            Set("coins", coins);
            Set("hearts", hearts);
            Set("points", points);
        }
    }

    public class IngamePurchaseEvent : AnalyticsEvent
    {
        public IngamePurchaseEvent(string userId, string itemType, int itemAmount, string currency, int currencyUsed) : base("ingame_purchase")
        {
            Set("userId", userId);
            Set("itemType", itemType);
            Set("itemAmount", itemAmount);
            Set("currency", currency);
            Set("currencyUsed", currencyUsed);
        }
    }

    public class PurchaseEvent : AnalyticsEvent
    {
        public PurchaseEvent(string itemType, string categorySpecifier, Money money, int sequenceNumber) : base("purchase")
        {
            Set("itemType", itemType);
            Set("category", categorySpecifier);
            Set("money", money);
            Set("sequenceNumber", sequenceNumber);
        }
    }

    public class OrderRequestEvent : AnalyticsEvent
    {
        public OrderRequestEvent(Enum itemType, decimal price, string orderId) : base("order_request")
        {
            Set("itemType", itemType == null ? null : itemType.ToString());
            Set("price", price);
            Set("orderId", orderId);
        }
    }

    public class OrderDoneEvent : AnalyticsEvent
    {
        public OrderDoneEvent(string orderId) : base("order_done")
        {
            Set("orderId", orderId);
        }
    }
}

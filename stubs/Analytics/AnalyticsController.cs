// Stands in for the analytics service client (Monsu.Analytics): nothing is sent anywhere. Each
// event is written to the console and kept, in order, in the controller's Events list.
using System;
using System.Collections.Generic;
using Monsu.Analytics.Event;

namespace Monsu.Analytics
{
    public class AnalyticsController
    {
        /// <summary>
        /// The controller made last. Events that send themselves (PVPLevelEvent.SetResultAndSend)
        /// go to it.
        /// </summary>
        public static AnalyticsController Current { get; private set; }

        private readonly List<AnalyticsEvent> events = new List<AnalyticsEvent>();

        /// <summary>
        /// Every event logged through this controller, oldest first.
        /// </summary>
        public IReadOnlyList<AnalyticsEvent> Events
        {
            get { return events; }
        }

        public AnalyticsController()
        {
            Current = this;
        }

        public void LogEvent(AnalyticsEvent analyticsEvent)
        {
            if (analyticsEvent == null)
            {
                throw new ArgumentNullException("analyticsEvent");
            }
            events.Add(analyticsEvent);
            Console.WriteLine("[Analytics] " + analyticsEvent);
        }
    }

    /// <summary>
    /// A real-money amount with its currency code, as reported with an in-app purchase.
    /// </summary>
    public class Money
    {
        public decimal Amount { get; private set; }
        public string Currency { get; private set; }

        public Money(decimal amount, string currency)
        {
            Amount = amount;
            Currency = currency;
        }

        public override string ToString()
        {
            return Amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + Currency;
        }
    }
}

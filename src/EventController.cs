/// <summary>
/// The game's event hub: EventOccurred hands each event, with its data, to every listener.
/// </summary>
public class EventController : Singleton<EventController>
{
    public delegate void ReceivedEvent(GameEvent e, object data);

    public event ReceivedEvent EventListeners;

    public void EventOccurred(GameEvent e, object data)
    {
        ReceivedEvent listeners = EventListeners;
        if (listeners != null)
        {
            listeners(e, data);
        }
    }
}

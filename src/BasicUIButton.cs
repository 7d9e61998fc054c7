using UnityEngine.UI;

/// <summary>
/// A tap receiver on a UI button: a press of the button on the same object is a tap.
/// </summary>
public class BasicUIButton : BasicInputReceiver
{
    protected virtual void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }
}

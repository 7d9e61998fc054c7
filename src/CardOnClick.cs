/*
 * Component that implements IBeginDragHandler, so the event system sends it drag-start callbacks.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class CardOnClick :MonoBehaviour,IBeginDragHandler
{


	void Start () {
	
	}
	
	void Update () {
	
	}



	public void OnBeginDrag (PointerEventData eventData)
	{
	}

	
}

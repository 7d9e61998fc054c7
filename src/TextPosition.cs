/*
 * Mesh effect on a text graphic that, on each mesh rebuild, records the position of the last
 * vertex in the triangle stream and moves `star` there, placing it after the text's end.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;



using UnityEngine.UI;



public class TextPosition : BaseMeshEffect {

	private Vector3  lastTextPos;

	public RectTransform star;
	


	public override void ModifyMesh(VertexHelper vh)
	{

		if (!IsActive ()||vh.currentVertCount==0)
		{
			return;
		}

		List<UIVertex> vertices= new List<UIVertex>();
		vh.GetUIVertexStream(vertices);

		// GetUIVertexStream writes one vertex per index, so count - 1 is the stream's final
		// element.
		int count = vh.currentIndexCount;

		lastTextPos = vertices [count - 1].position;
		if (star == null) {
			return;
		}
		SetInLastPos (star, lastTextPos);

	}



	public void SetInLastPos(RectTransform t, Vector3 pos)
	{
		t.localPosition = pos;
	}



	IEnumerator getpos(RectTransform _picture)
	{
		
		while(lastTextPos==Vector3.zero)
			yield return null;
		_picture.localPosition = lastTextPos;
	}

}

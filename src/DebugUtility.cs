using UnityEngine;
#if UNITY_STANDALONE
using CG.Ext;
#endif

public class DebugUtility : MonoBehaviour
{
	public DebugUtility()
	{
	}
}

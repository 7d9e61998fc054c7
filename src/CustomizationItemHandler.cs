/*
 * Dresses a Spine skeleton with customization items found by prefab ID. Setting an item writes its
 * attachments into one shared skin and onto the matching slots, after first removing any clothing
 * already worn in the same category. Equipment is tracked as active but not by category, so it
 * never replaces anything. Removing an item clears its slots.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class CustomizationItemHandler : MonoBehaviour
{
	[SerializeField]
	[Tooltip("目标身上的Skeleton Animation")]
	public SkeletonRenderer skeletonRenderer;//角色或者胖子

	private Skin customSkin;// 保存目前的装饰（不包含装备
	/// <summary>
	/// Every part is stored in the skin under this single name, so adding a part for a slot
	/// replaces whatever the skin held for that slot.
	/// </summary>
	private string attachmentName = "Customization";// attachment的名字

	private Skeleton _skeleton;
	/// <summary>
	/// Reads the skeleton from the renderer on first use and caches it; if it is still null, the
	/// getter logs, returns null, and tries again on the next access.
	/// </summary>
	private Skeleton skeleton
	{
		get
		{
			if (_skeleton == null)
			{
				_skeleton = skeletonRenderer.skeleton;
				if (_skeleton == null)
				{
					Logger.Error("Can't get skeleton", false);
				}
			}
			return _skeleton;
		}
	}

	private List<CustomizationItem> activeCustomizations = new List<CustomizationItem>();//包含衣服和装备
	private Dictionary<customizationCategory, CustomizationItem> clothes = new Dictionary<customizationCategory, CustomizationItem>();//只包含衣服

	void Awake()
	{
		customSkin = new Skin("customizations");
	}

	public void SetCustomizationItem(string prefabID, bool equipment = false)
	{
		CustomizationItem item = SceneSingleton<CustomizationItemList>.Instance.GetItemPrototypeForprefabID(prefabID);
		if (item == null)
		{
			Logger.Error("no prototype found for prefabID " + prefabID, false);
			return;
		}

		if (clothes.ContainsKey(item.category))
		{
			// The old item in this category loses its slots before the new parts go on, so any
			// slot they share ends up with the new attachment.
			activeCustomizations.Remove(clothes[item.category]);
			RemoveCustomizationItem(clothes[item.category]);
		}

		foreach (var part in item.parts)
		{
			customSkin.AddAttachment(skeleton.FindSlotIndex(part.Key), attachmentName, part.Value);
		}

		skeleton.SetSkin(customSkin);

		foreach (var part in item.parts)
		{
			skeleton.FindSlot(part.Key).Attachment = part.Value;
		}

		activeCustomizations.Add(item);
		// Only clothing is recorded per category; equipment lives in activeCustomizations alone.
		if (!equipment)
			clothes[item.category] = item;
	}

	public void RemoveCustomizationItem(string prefabID)
	{
		CustomizationItem item = SceneSingleton<CustomizationItemList>.Instance.GetItemPrototypeForprefabID(prefabID);
		if (item == null)
		{
			Logger.Error("no prototype found for prefabID " + prefabID, false);
			return;
		}


		// Only an item still worn clears its slots; a replaced one no longer holds them.
		if (activeCustomizations.Contains(item))
		{
			activeCustomizations.Remove(item);
			RemoveCustomizationItem(item);
		}
	}

	/// <summary>
	/// Clears only the slot attachments; the parts stay in customSkin.
	/// </summary>
	private void RemoveCustomizationItem(CustomizationItem item)
	{
		foreach (var part in item.parts)
		{
			skeleton.FindSlot(part.Key).Attachment = null;
		}
	}

	public void ClearCustomizations()
	{
		if (activeCustomizations != null && activeCustomizations.Count > 0)
		{
			foreach (var item in activeCustomizations)
			{
				RemoveCustomizationItem(item);
			}
			activeCustomizations.Clear();
		}
	}
}

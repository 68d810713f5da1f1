/*
 * A tab strip in which each TabInfo pairs a TouchButton header with a content object. Awake gives
 * every tab a back-reference to this controller and subscribes it to its header's ButtonDownEvent.
 * Pressing a header makes it non-interactable, sets it to selectedTabHeight and shows its content.
 * Every other tab then gets its header re-enabled, returns to normalTabHeight and has its content
 * hidden.
 */
using System;
using System.Collections.Generic;
using Rewired.ComponentControls;
using UnityEngine;

public class TabController : CustomMonoBehaviour
{

	#region Nested types

	[Serializable]
	public class TabInfo
	{
		public TouchButton header;
		public GameObject content;

		private RectTransform headerRectTransform;

		public TabController TabController { get; set; }

		private RectTransform HeaderRectTransform
		{
			get
			{
				// The RectTransform is fetched on first use and then cached.
				if (headerRectTransform == null)
					headerRectTransform = header.GetComponent<RectTransform>();
				return headerRectTransform;
			}
		}

		public void OnHeaderTapped()
		{
			header.interactable = false;
			SetHeaderSize(HeaderRectTransform, true);
			content.SetActive(true);
			DisableOtherTabs();
		}

		private void DisableOtherTabs()
		{
			// Tabs are compared by reference, so every entry in tabInfoList except the tapped one
			// is reset.
			TabController.tabInfoList.ForEach(tab =>
			{
				if (tab != this)
				{
					tab.header.interactable = true;
					SetHeaderSize(tab.HeaderRectTransform, false);
					tab.content.SetActive(false);
				}
			});
		}

		private void SetHeaderSize(RectTransform rectTransform, bool isTapped)
		{
			var sizeDelta = rectTransform.sizeDelta;
			// Only the height changes; the width in sizeDelta is kept.
			sizeDelta.y = (isTapped == true) ? TabController.selectedTabHeight : TabController.normalTabHeight;
			rectTransform.sizeDelta = sizeDelta;
		}
	}
	#endregion


	[Header("Tab properties:")]
	public float normalTabHeight;
	public float selectedTabHeight;

	[Space]
	public List<TabInfo> tabInfoList;


	private void Awake()
	{
		tabInfoList.ForEach(tabInfo =>
		{
			tabInfo.TabController = this;
			tabInfo.header.ButtonDownEvent += tabInfo.OnHeaderTapped;
		});
	}


}

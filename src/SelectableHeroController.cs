/*
 * Represents one hero standing on the rotating selection platform, swapping between normal and
 * selected sprites and shading itself by depth. SetChanges and SetRadius must be called before
 * SetHeroFrontValue, which the switcher calls after every platform rotation to rescale and tint
 * the hero according to how far along z it stands. Locked heroes show a padlock and a fixed tint.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class SelectableHeroController : CustomMonoBehaviour
{
	#region Headers Fields 1st convention
	[Space]
	public Sprite normalSprite;
	public Sprite selectedSprite;

	[Space]
	public string heroName;
	public PlayableCharacter playableCharacter;

	[Header("References:")]
	public SpriteRenderer padlockRenderer;

	[Space]
	public Color originalPadlockColor;
	#endregion
	
	#region Variables
	private SpriteRenderer heroRenderer;

	private ShowedHeroChanges changes;

	private Vector3 tmpVec = new Vector3();

	private float radius;

	private bool selected;
	#endregion

	#region Public Variables
	[NonSerialized]
	public bool isLocked = true;
	#endregion

	#region Properties
	public bool Selected
	{
		get { return selected; }

		set
		{
			selected = value;

			if (value)
				Renderer.sprite = selectedSprite;
			else
				Renderer.sprite = normalSprite;
		}
	}

	public SpriteRenderer Renderer
	{
		get
		{
			if (!heroRenderer)
				heroRenderer = GetComponent<SpriteRenderer>();

			return heroRenderer;
		}
	}
	#endregion

	#region Events
	void OnEnable()
	{
		if (!Renderer)
			heroRenderer = GetComponent<SpriteRenderer>();

		Selected = false;
	}

	private void Awake()
	{
		if (!Renderer)
			heroRenderer = GetComponent<SpriteRenderer>();
	}
	#endregion

	#region Public Methods
	public void SetChanges(ShowedHeroChanges changes)
	{
		this.changes = changes;
	}

	public void SetRadius(float radius)
	{
		this.radius = radius;
	}

	public void SetHeroFrontValue()
	{
		// Maps world z from -radius to +radius onto 0 to 1, clamped; with radius 0.5, a hero at z
		// 0 gets 0.5.
		float frontValue = Mathf.InverseLerp(-radius, radius, transform.position.z);

		// If we have to change size, modify the scale
		if (changes.useScale)
		{
			// With scaleChangeAmout 1, a hero at z +radius gets scale 1 and a hero at -radius gets
			// scale 2.
			float newScale = 2 - frontValue * changes.scaleChangeAmout;
			tmpVec.x = tmpVec.y = tmpVec.z = newScale;
			transform.localScale = tmpVec;
		}

		// If the hero is locked, show the padlock
		if (isLocked)
		{
			if (!padlockRenderer.gameObject.activeSelf)
				padlockRenderer.gameObject.SetActive(true);

			// Change the color
			Renderer.color = changes.lockedCharacterColor;

			// If we have to change the padlock color, modify its them
			if (changes.useDark)
			{
				// With darkChangeAmount 0.4 and frontValue 1, the padlock drops to 60 percent of
				// its color, with alpha 1.
				float colorValue = 1 - frontValue * changes.darkChangeAmount;
				padlockRenderer.color = new Color(originalPadlockColor.r * colorValue, originalPadlockColor.g * colorValue, originalPadlockColor.b * colorValue);
			}
			
		}
		else  // If not locked, disable the padlock
		{
			// Disable the padlock
			if (padlockRenderer.gameObject.activeSelf)
				padlockRenderer.gameObject.SetActive(false);

			// If we have to change the renderer color, modify it
			if (changes.useDark)
			{
				float colorValue = 1 - frontValue * changes.darkChangeAmount;
				Renderer.color = new Color(colorValue, colorValue, colorValue);
			}
			
		}
	}
	#endregion
}

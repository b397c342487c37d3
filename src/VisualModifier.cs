/*
 * Base for per-creature GUI tint effects. The flash subclass toggles visibility every FlashRate
 * seconds and sets GUI.color, fully transparent while hidden.
 */
using UnityEngine;

class VisualModifier
{
	public Creature Target;
	public float StartTime;
	public float Duration;

	public virtual void Apply()
	{
	}
}

class VisualModifierFlash : VisualModifier
{
	public bool Visible;
	public float NextFlash;
	public float FlashRate;
	public Color Color;

	public override void Apply()
	{
		if (NextFlash <= Time.time)
		{
			Visible = !Visible;
			NextFlash += FlashRate;
		}

		Color c = Color;

		if (!Visible)
		{
			c.a = 0f;
		}

		GUI.color = c;
	}
}

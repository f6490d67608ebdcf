/*
 * Eases a value between 0 and 1 toward shown or hidden at a fixed rate and plays the slide sound
 * when the state changes. At the default speed of 5, each Update moves 0.02 × 5 = 0.1, so a full
 * open takes ten calls.
 */
using UnityEngine;

public class Slider
{
	float value;
	bool show;
	public float Value
	{
		get
		{
			return value;
		}
	}

	public float UnValue
	{
		get
		{
			return 1 - value;
		}
	}


	public Slider()
	{
		speed = 5;
	}

	public Slider(float speed)
	{
		this.speed = speed;
	}

	public bool Show
	{
		get
		{
			return show;
		}
		set
		{
			// The sound plays only on a real state change, so setting the same value again stays
			// silent.
			if(value != show)
			{
				SoundManager.inst.Slide(value);
			}
			show = value;
		}
	}

	private float speed;

	public void SetInstant(float val)
	{
		value = val;
	}

	public void Update()
	{
		if(Show)
		{
			value += Options.FixedDeltaTime * speed;
			if(value > 1) value = 1;
		}
		else
		{
			value -= Options.FixedDeltaTime * speed;
			if(value < 0) value = 0;
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screens registered by name, one of them current. A change draws the leaving screen and the
/// coming one while the Slider runs (Update, from FixedUpdate, advances it); each draw method gets
/// the change's progress, which is exactly 1 once the change is over. Transparent fades through
/// GUI.color, the Slide types move the screen: SlideLeft comes in from the right and leaves to the
/// left, SlideTop comes in from the bottom and leaves to the top.
/// </summary>
public class Windows
{
	class Window
	{
		public Action<float> Content;
		public Action<float> Panels;
		public AnimationType ContentAnimation;
		public AnimationType PanelsAnimation;
	}

	Dictionary<string, Window> windows = new Dictionary<string, Window>();
	// Runs from 1 down to 0 during a change, so its UnValue is the progress.
	Slider slider = new Slider();
	string current;
	string previous;
	// Set by SlideTo: the content slides instead of playing its own animation.
	AnimationType? move;

	public string CurrentWindow
	{
		get
		{
			return current;
		}
	}

	float Progress
	{
		get
		{
			return slider.UnValue;
		}
	}

	public void Add(string name, Action draw, AnimationType animation)
	{
		Add(name, slide => draw(), animation);
	}

	public void Add(string name, Action<float> draw, AnimationType animation)
	{
		Add(name, draw, null, animation, animation);
	}

	public void Add(string name, Action<float> content, Action<float> panels, AnimationType contentAnimation, AnimationType panelsAnimation)
	{
		windows[name] = new Window { Content = content, Panels = panels, ContentAnimation = contentAnimation, PanelsAnimation = panelsAnimation };
	}

	public void ShowWindowInstant(string name)
	{
		current = name;
		previous = null;
		slider.SetInstant(0);
	}

	/// <summary>
	/// Changes with the window's own animation, or at once when animate is false. Showing the
	/// current window again plays its coming in again.
	/// </summary>
	public void ShowWindow(string name, bool animate)
	{
		if (animate)
		{
			Change(name, null);
		}
		else
		{
			ShowWindowInstant(name);
		}
	}

	/// <summary>
	/// Slides in from the right, or from the left when going back.
	/// </summary>
	public void SlideTo(string name, bool back)
	{
		Change(name, back ? AnimationType.SlideRight : AnimationType.SlideLeft);
	}

	void Change(string name, AnimationType? animation)
	{
		previous = name == current ? null : current;
		current = name;
		move = animation;
		slider.SetInstant(1);
	}

	public void Update()
	{
		slider.Update();
		if (Progress == 1)
		{
			previous = null;
		}
	}

	/// <summary>
	/// The leaving window takes no input.
	/// </summary>
	public void Draw()
	{
		if (previous != null)
		{
			bool enabled = GUI.enabled;
			GUI.enabled = false;
			DrawWindow(windows[previous], 1 - Progress, true);
			GUI.enabled = enabled;
		}
		if (current != null)
		{
			DrawWindow(windows[current], Progress, false);
		}
	}

	void DrawWindow(Window window, float slide, bool leaving)
	{
		Animate(window.Content, move ?? window.ContentAnimation, slide, leaving);
		if (window.Panels != null)
		{
			Animate(window.Panels, window.PanelsAnimation, slide, leaving);
		}
	}

	void Animate(Action<float> draw, AnimationType animation, float slide, bool leaving)
	{
		// How far the screen still is from its place; a leaving one moves out the other side.
		float x = 0, y = 0, away = (1 - slide) * (leaving ? -1 : 1);
		Color color = GUI.color;
		switch (animation)
		{
			case AnimationType.Transparent:
				GUI.color = new Color(color.r, color.g, color.b, color.a * slide);
				break;
			case AnimationType.SlideLeft:
				x = Screen.width * away;
				break;
			case AnimationType.SlideRight:
				x = -Screen.width * away;
				break;
			case AnimationType.SlideTop:
				y = Screen.height * away;
				break;
			case AnimationType.SlideBottom:
				y = -Screen.height * away;
				break;
		}
		GUI.BeginGroup(new Rect(x, y, Screen.width, Screen.height));
		draw(slide);
		GUI.EndGroup();
		GUI.color = color;
	}
}

/*
 * Turns Unity touch input into down, drag and up events by comparing this frame's touches, keyed
 * by fingerId, with last frame's. It also tracks the last touch position, a decaying inertia
 * vector set by drags, and scroll, which is how far that position moved since the previous Update.
 * Instance points to the last component to run Awake.
 */
using UnityEngine;
using System.Collections.Generic;


public class TouchHelper : MonoBehaviour
{
	Vector2 prevDrag;

	public event System.Action<Vector2, int> OnDragEvent;
	public event System.Action<Vector2, int> OnTouchDownEvent;
	public event System.Action<Vector2, int> OnTouchUpEvent;

	public Vector2 InputPosition
	{
		get
		{
			return prevDrag;
		}
	}
	Dictionary<int, Touch> touches;
	public Vector2 inertia;
	
	public Vector2 scroll;
	Vector2 scrollPos;

	public float Fading;
	
	static TouchHelper instance;
	public static TouchHelper Instance
	{
		get
		{
			return instance;
		}
	}
	
	void Awake()
	{
		Fading = 1;
		instance = this;

		touches = new Dictionary<int, Touch>();
	}
	
	int button_down = -1;

	void Update()
	{
		Dictionary<int, Touch> newTouches = new Dictionary<int, Touch>();

		foreach(Touch t in Input.touches)
		{
			newTouches.Add(t.fingerId, t);
			// A finger seen for the first time fires only OnTouchDown this frame, since touches
			// still holds last frame's set; on later frames it fires OnDrag whenever it has moved.
			if(!touches.ContainsKey(t.fingerId))
			{
				OnTouchDown(t.position, t.fingerId);
			}

			if(touches.ContainsKey( t.fingerId))
			{
				if(t.deltaPosition.magnitude > 0)
				{
					OnDrag(t.position, t.fingerId);
				}
			}
		}
		
		// Fingers that were in last frame's set but are absent now fire OnTouchUp with their last
		// known position.
		foreach (KeyValuePair<int, Touch> pair in touches)
		{
			if(GetTouchByFinger(Input.touches, pair.Key) < 0)
			{
				OnTouchUp(pair.Value.position, pair.Value.fingerId);
			}
		}
		
		touches = newTouches;


		// Decays inertia toward zero; with Fading 1 at 0.02 s per frame it keeps 98% each frame,
		// and once its magnitude drops below 0.1 it snaps to zero.
		inertia = Vector2.Lerp(inertia, Vector3.zero, Time.deltaTime * Fading);

		if (inertia.magnitude < 0.1f)
			inertia = Vector2.zero;

		// scroll is zero on a touch-down frame, because OnTouchDown resets scrollPos to the new
		// position.
		scroll = prevDrag - scrollPos;
		scrollPos = prevDrag;
	}

	void OnTouchUp(Vector2 pos, int id)
	{
		if (OnTouchUpEvent != null)
		{
			OnTouchUpEvent(pos, id);
		}
	}
	
	void OnTouchDown(Vector2 pos, int id)
	{
		prevDrag = pos;
		scrollPos = prevDrag;
		if (OnTouchDownEvent != null)
		{
			OnTouchDownEvent(pos, id);
		}
	}
	
	void OnDrag(Vector2 pos, int id)
	{		
		// Scales the move since the last position by deltaTime, so 10 px at 0.02 s gives 0.2.
		inertia = (pos - prevDrag) * Time.deltaTime;
		prevDrag = pos;
		if(OnDragEvent != null)
		{
			OnDragEvent(pos, id);
		}
	}

	int GetTouchByFinger(Touch[] array, int fingerId)
	{
		for(int i = 0; i < array.Length; i++)
		{
			if(array[i].fingerId == fingerId)
				return i;
		}
		return -1;
	}
	
	public static Vector2 MouseToGUIPosition(Vector2 pos)
	{		
		// Flips y from bottom-origin screen space to top-origin GUI space, so y 100 on a 1080-high
		// screen becomes 980.
		return new Vector2(pos.x, Screen.height-pos.y);
	}
}

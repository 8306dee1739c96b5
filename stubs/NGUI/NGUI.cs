// Stand-in for the NGUI user-interface plug-in: labels hold text and colour, a table stacks its
// children, a colour tween fades its object's label and then sends its message. Nothing is drawn.
using System;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}

public class UITable : MonoBehaviour
{
	public float cellHeight = 1.0f;

	// Lays the children out in a column, top down.
	public void Reposition()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).position = transform.position - new Vector3(0, i * cellHeight, 0);
		}
	}
}

public class TweenColor : MonoBehaviour
{
	public Color from = Color.white;
	public Color to = new Color(1, 1, 1, 0);
	public float duration = 1.0f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	private DateTime m_Start;
	private bool m_Forward = true;

	public void Play(bool forward)
	{
		m_Forward = forward;
		m_Start = DateTime.UtcNow;
		enabled = true;
	}

	private void Update()
	{
		float t = Math.Min(1.0f, (float)(DateTime.UtcNow - m_Start).TotalSeconds / duration);
		Color a = m_Forward ? from : to;
		Color b = m_Forward ? to : from;
		UILabel label = GetComponent<UILabel>();
		if (label != null)
		{
			label.color = new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}
		if (t >= 1.0f)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished);
			}
		}
	}
}

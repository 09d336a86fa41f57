// Stands in for NGUI's EventDelegate: a callback kept in a component's list and run when the event fires.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback m_callback;

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate eventDelegate = new EventDelegate(callback);
		list.Add(eventDelegate);
		return eventDelegate;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate eventDelegate in list.ToArray())
			eventDelegate.m_callback();
	}
}

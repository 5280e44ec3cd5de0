// Stand-in for the social sharing plug-in's event dispatch: listeners added by event name, called at once when it is raised.
using System.Collections.Generic;

public class SocialEventDispatcher
{
	private Dictionary<string, DataEventHandlerFunction>	listeners	= new Dictionary<string, DataEventHandlerFunction>();
	private int												lastId;

	public void addEventListener(string eventName, DataEventHandlerFunction handler)
	{
		DataEventHandlerFunction current;
		listeners.TryGetValue(eventName, out current);
		listeners[eventName]	= current + handler;
	}

	protected void dispatch(string eventName, object data)
	{
		DataEventHandlerFunction handlers;
		if(listeners.TryGetValue(eventName, out handlers) && handlers != null)
		{
			lastId++;
			handlers(new CEvent(lastId, eventName, data, this));
		}
	}
}

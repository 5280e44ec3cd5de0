// Stand-in for the social sharing plug-in's CEvent: an event passed to listeners, with its id, name and data.

public class CEvent
{
	public int		id;
	public string	name;
	public object	data;

	public CEvent(int id, string name, object data, object dispatcher)
	{
		this.id			= id;
		this.name		= name;
		this.data		= data;
	}
}

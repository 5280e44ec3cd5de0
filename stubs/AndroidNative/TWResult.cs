// Stand-in for the social sharing plug-in's TWResult: the answer of a Twitter call.

public class TWResult
{
	public string	data;

	public TWResult(string data)
	{
		this.data	= data;
	}
}

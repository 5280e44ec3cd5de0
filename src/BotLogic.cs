/// <summary>
/// Kinds of bot logic, as stored in SpinePerson.logic_type.
/// </summary>
public class BotLogic
{
	public enum BotType
	{
		Prize = 1,
	}
}

/// <summary>
/// Values of SpinePerson.game_group.
/// </summary>
public enum BotGroups
{
	player = 1,
	bot,
}

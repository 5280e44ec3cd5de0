/// <summary>
/// Prize ids: abilities 0 to 5, then five steps each of armor, sword and molot.
/// </summary>
public enum PrizeTypes
{
	Elixir = 0,
	Shield = 1,
	FireRain = 2,
	IceWawes = 3,
	LightStorm = 4,
	Berserk = 5,
	Armor1 = 6,
	Armor2 = 7,
	Armor3 = 8,
	Armor4 = 9,
	Armor5 = 10,
	Sword1 = 11,
	Sword2 = 12,
	Sword3 = 13,
	Sword4 = 14,
	Sword5 = 15,
	Molot1 = 16,
	Molot2 = 17,
	Molot3 = 18,
	Molot4 = 19,
	Molot5 = 20,
}

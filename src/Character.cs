/*
 * Holds a character's named integer state; GetValue throws for an absent key.
 */
using System.Collections.Generic;

public class CharacterInfo
{
	public Dictionary<string, int> State = new Dictionary<string, int>();

	public int GetValue(string key)
	{
		return State[key];
	}
}

public class Character
{
	public CharacterInfo Info = new CharacterInfo();
}

/*
 * Models a party as a list of creatures with health and named skills. In Start it adds the party
 * object's transform to Dungeon.Players.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Skill
{
	public string Name;
}

public class Creature
{
	public int Health;
	public List<Skill> Skills = new List<Skill>();
}

public class Party
{
	public List<Creature> Members = new List<Creature>();

	/// <summary>
	/// Filtered lazily, so a health change shows on the next enumeration; zero health counts as not
	/// living.
	/// </summary>
	public IEnumerable<Creature> LivingMembers { get { return Members.Where(c => c.Health > 0); } }
}

public class PartyComponent : MonoBehaviour
{
	public Party Party;

	void Start()
	{
		Dungeon.Instance.Players.Add(transform);
	}
}

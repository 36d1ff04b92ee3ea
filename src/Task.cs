/*
 * Serializable task definitions. The base holds the required amount, and each nested subclass adds
 * what must be matched and reports its kind through GetStaticType, so callers can branch without
 * type checks.
 */
using System;

[Serializable]
public class Task
{

	public enum Type
	{
		Extermination,
		Gathering,
		Valaba,
		Base
	}

	public int amount = 1;

	/// <summary>
	/// Only amount is copied; subclass fields such as itemID or NPC_Name are left as they were.
	/// </summary>
	public void Copy(Task other)
	{
		this.amount = other.amount;
	}

	public virtual Type GetStaticType()
	{
		return Type.Base;
	}

	[Serializable]
	public class Extermination: Task
	{
		/// <summary>
		/// Compared with the killed enemy's runtime class name in TaskProgress, so it must hold an
		/// exact class name; nameof ties the default to the Slime class.
		/// </summary>
		public string enemyTypeAssemblyName = nameof(Slime);
		public override Type GetStaticType()
		{
			return Type.Extermination;
		}
	}

	[Serializable]
	public class Gathering: Task
	{
		public string itemID;
		public override Type GetStaticType()
		{
			return Type.Gathering;
		}
	}

	[Serializable]
	public class Valaba : Task
	{
		public enum ValabaType
		{
			NPC,
			Collider,
		}

		public ValabaType type;
		public string NPC_Name;
		public override Type GetStaticType()
		{
			return Type.Valaba;
		}
	}
}

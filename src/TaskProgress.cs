/*
 * Tracks progress on one Task. Each nested subclass pairs with a Task subclass and updates a count
 * or flag from an event callback. Once complete, it calls NextTask on its quest data, and it
 * raises OnTrackedQuestChanged so the tracked-quest display is rebuilt. ProgressionString gives
 * the text for the current progress.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class TaskProgress
{
	public enum Type
	{
		Extermination,
		Gathering,
		Valaba,
		Base
	}

	public QuestManager.QuestDatas questDatas;
	public Task task;

	bool isCompleted = false;
	public bool IsCompleted { get => isCompleted; }


	public virtual Type GetStaticType()
	{
		return Type.Base;
	}

	public virtual string ProgressionString()
	{
		return "Base task";
	}

	[Serializable]
	public class Extermination : TaskProgress
	{
		/// <summary>
		/// Declared with new, this is a separate field from the base task, so code holding a
		/// TaskProgress reference reads the base field rather than this one.
		/// </summary>
		public new Task.Extermination task;
		int count = 0;

		public override Type GetStaticType()
		{
			return Type.Extermination;
		}
		public override string ProgressionString()
		{
			string name = "Enemy";

			// Maps known enemy class names to display names, e.g. Palourde with 1 of 3 killed
			// gives "Kill Clam: 1/3"; unknown names show "Enemy".
			if (task.enemyTypeAssemblyName == nameof(Crabibi))
				name = "Crabibi";
			else if (task.enemyTypeAssemblyName == nameof(GobelinSword))
				name = "Zoblin";
			else if (task.enemyTypeAssemblyName == nameof(Palourde))
				name = "Clam";
			else if (task.enemyTypeAssemblyName == nameof(Slime))
				name = "Slime";
			else if (task.enemyTypeAssemblyName == nameof(SlimeBoue))
				name = "Lava Slime";

			return $"Kill {name}: {count}/{task.amount}";
		}

		public void OnEnemyDeath(ParamList paramList)
		{
			if (isCompleted)
				return;

			// Only the event's "Enemy" entry counts, and only when its runtime class name exactly
			// equals the task's name, so a subclass of the target does not match.
			Ennemies ennemy = paramList["Enemy"] as Ennemies;
			if (ennemy != null && ennemy.GetType().Name.Equals(task.enemyTypeAssemblyName))
			{
				count++;

				// Completion happens on the kill that makes count equal amount, e.g. amount 3
				// completes on the third matching kill; later calls return early.
				if (count == task.amount)
				{
					isCompleted = true;
					questDatas.NextTask();
				}

				// rebuild ui
				EventManager.TriggerEvent("OnTrackedQuestChanged");
			}
		}
	}

	[Serializable]
	public class Gathering: TaskProgress
	{
		public new Task.Gathering task;
		int count = 0;

		public override Type GetStaticType()
		{
			return Type.Gathering;
		}
		public override string ProgressionString()
		{
			string name = QuestManager.Instance.ItemDatabase.items
				.Where(x => x.ID == task.itemID)
				.Select(x => x.name)
				.First();
			return $"Gather {name}: {count}/{task.amount}";
		}

		/// <summary>
		/// The count is re-read from the inventory on each change rather than incremented, so it
		/// follows current holdings; "gold" reads the gold total instead of an item count.
		/// </summary>
		public void OnInventoryChanged(ParamList param)
		{
			if (string.Equals(task.itemID, "gold"))
				count = Inventory.GetGoldCount();
			else
			{
				// First requires itemID to exist in the item database; otherwise it throws.
				Item item = QuestManager.Instance.ItemDatabase.items
					.Where(x => x.ID == task.itemID)
					.First();

				count = Inventory.GetItemCount(item);
			}

			isCompleted = count >= task.amount;

			if (isCompleted)
				questDatas.NextTask();

			// rebuild ui
			EventManager.TriggerEvent("OnTrackedQuestChanged");
		}
	}

	[Serializable]
	public class Valaba : TaskProgress
	{
		public new Task.Valaba task;
		public override Type GetStaticType()
		{
			return Type.Valaba;
		}
		public override string ProgressionString()
		{
			// Only NPC tasks have progress text; Collider tasks show an empty string.
			if (task.type == Task.Valaba.ValabaType.NPC)
				return "Talk to the " + task.NPC_Name;
			return "";
		}

		public void OnNPCTalk(ParamList paramList)
		{
			if (isCompleted)
				return;

			// Completes only when the event's "Name" entry equals NPC_Name exactly, including
			// case.
			if (task.NPC_Name.Equals((string)paramList["Name"]))
			{
				isCompleted = true;
				questDatas.NextTask();

				// rebuild ui
				EventManager.TriggerEvent("OnTrackedQuestChanged");
			}
		}
	}
}

/*
 * Keeps the player's activity tasks in step with the server. RefreshActTasks replaces the whole
 * list, UpdateActTasks merges entries by id, and DeleteActTasks removes entries by id. Every
 * lookup is a linear search of the list.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的活动任务
/// </summary>
public class PlayerActTasks
{
    public PlayerActTasks()
    {
        mPlayerActTasks = new List<ActTask>();
    }

    public List<ActTask> mPlayerActTasks { get; private set; }

    public void RefreshActTasks(JsonData playerActTasks)
    {
        mPlayerActTasks.Clear();
        for (int i = 0; i < playerActTasks.Count; i++)
        {
            ActTask actTask = new ActTask();
            actTask.Parse(playerActTasks[i]);
            mPlayerActTasks.Add(actTask);
        }
    }

    /// <summary>
    /// Known ids are parsed again in place (an entry may carry the progress only), new ids are
    /// appended.
    /// </summary>
    public void UpdateActTasks(JsonData updatedPlayerActTasks)
    {
        for (int i = 0; i < updatedPlayerActTasks.Count; i++)
        {
            JsonData taskData = updatedPlayerActTasks[i];
            ActTask actTask = GetActTaskById((string)taskData["id"]);
            if (actTask == null)
            {
                actTask = new ActTask();
                // The new task is added before Parse; Parse fills it right after.
                mPlayerActTasks.Add(actTask);
            }
            actTask.Parse(taskData);
        }
    }

    public void DeleteActTasks(JsonData deletedPlayerActTasks)
    {
        for (int i = 0; i < deletedPlayerActTasks.Count; i++)
        {
            string id = (string)deletedPlayerActTasks[i]["id"];
            // RemoveAll drops every task with that id, duplicates included; an unknown id removes
            // nothing.
            mPlayerActTasks.RemoveAll(t => t.Id == id);
        }
    }

    private ActTask GetActTaskById(string id)
    {
        // Returns the first task with the id, or null when there is none.
        return mPlayerActTasks.Find(t => t.Id == id);
    }
}

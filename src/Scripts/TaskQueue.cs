/*
 * Holds a character's tasks in a root TaskQueueTask created in Awake, and drives that root from
 * Update while performing is enabled. The public methods add, remove, abort and inspect tasks
 * through the root, and changes renumber the task markers. The positions used by Remove count 0 as
 * the task being performed and 1 onward as queued children. Saving and loading forward to the root
 * task's own serialization.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TaskQueue : Serializable
{

    protected BaseTask Queue;

    protected BaseCharacter Character;

    private bool IsPerforming = true;

    protected void Awake()
    {
        Character = GetComponent<BaseCharacter>();
        // The root is built with the BaseCharacter on the same object, and every other method uses
        // Queue, so Awake must run first.
        Queue = new TaskQueueTask(Character, this);
    }

    protected void Update()
    {
        if (IsPerforming)
        {
            Queue.Update ();
        }
    }

    public virtual void Add(BaseTask task, bool forceEnqueue = false, bool ignoreEnabled = false)
    {
        // Appends the task as the last child of the root, then renumbers the markers.
        Queue.AddChild(task);
        
        UpdateMarkerNumbers();
    }
    
    public virtual void AddToFront(BaseTask task)
    {
        Queue.AddChildToFront(task);
        
        UpdateMarkerNumbers();
    }

    public void Remove(int index)
    {
        // Index 0 aborts the task in progress. A higher index removes queued child index - 1, so 2
        // removes the second queued child.
        if (index == 0)
        {
            Queue.AbortCurrentTask(false);
        }
        else
        {
            Queue.RemoveChild(index-1, true);
        }
        OnTasksChanged();
    }

    public void RemoveLast()
    {
        Queue.RemoveLastChild();
    }

    public void AbortAllTasks(bool forceInstantAbort = false)
    {
        Queue.AbortCurrentTask(forceInstantAbort);

        List<BaseTask> children = Queue.GetChildren();
        foreach (BaseTask child in children)
        {
            // TaskQueueTask children are skipped. Every other child is marked aborted without
            // forcing an instant abort.
            if (child.GetType() != typeof(TaskQueueTask))
            {
                child.MarkAborted(false);
            }
        }
    }

    public void AbortCurrentTask()
    {
        Queue.AbortCurrentTask(false);
    }

    public BaseTask GetCurrentTask()
    {
        return Queue.GetCurrentTask();
    }

    public bool IsEmpty()
    {
        // A current task whose type is exactly TaskQueueTask, such as the root itself when idle,
        // counts as empty.
        return Queue.GetCurrentTask() == null
                || Queue.GetCurrentTask().GetType() == typeof(TaskQueueTask);
    }

    public BaseTask GetChild(int index)
    {
        return Queue.GetChild(index);
    }

    public int GetNumberOfChildren()
    {
        return Queue.GetNumChildren();
    }

    // Includes the currently performed tasks
    public int GetNumberOfTasks()
    {
        int numCurTasks = 0;
        // When the root reports itself as the current task, nothing is running, so only a real
        // current task adds one.
        if (Queue.GetCurrentTask() != null && Queue.GetCurrentTask() != Queue)
        {
            numCurTasks = 1;
        }
        return Queue.GetNumChildren() + numCurTasks;
    }

    public List<BaseTask> GetTasks()
    {
        List<BaseTask> tasks = new List<BaseTask>();

        if (Queue.GetCurrentTask() != null)
        {
            tasks.Add (Queue.GetCurrentTask());
        }

        List<BaseTask> children = Queue.GetChildren();
        foreach (BaseTask child in children)
        {
            tasks.Add (child);
        }

        return tasks;
    }

    public int GetLastTaskIndex()
    {
        // Returns the last position in Remove's numbering. With 3 queued children and a running
        // task this gives 3; with the root idle it gives 2.
        int numCurTasks = Queue.GetNumChildren() - 1;
        if (Queue.GetCurrentTask() != Queue)
        {
            numCurTasks++;
        }
        return numCurTasks;
    }

    public BaseTask GetLastTask()
    {
        return Queue.GetLastTaskInQueue();
    }

    public virtual void OnTasksChanged()
    {
        UpdateMarkerNumbers();
        GetComponent<BaseCharacter>().OnTasksChanged();
    }

    protected void UpdateMarkerNumbers()
    {
        // Markers are numbered from 1 through the task tree using the shared counter, and
        // overlapping markers are handled afterwards.
        int markerNumber = 1;
        Queue.SetMarkerNumber(ref markerNumber);
        Queue.HandleMarkerOverlap();
    }

    public void SetIsPerforming(bool isPerforming)
    {
        IsPerforming = isPerforming;
    }

#region Serialize
    public override string GetSerializationName ()
    {
        return "TaskQueue";
    }

    public override int GetSerializationVersion ()
    {
        return 1;
    }

    protected override void OnSerialize (SerializerBaseWriter writer) 
    {
        Queue.Serialize(writer);    
    }

    protected override void OnPreDeserialize ()
    {
        // The existing marker is removed before the loaded tasks are read in.
        Queue.RemoveMarker();
    }

    protected override void OnDeserialize (SerializerBaseReader reader, int id, int version) 
    {
        // Find QueueTask
        if (!reader.ReadToFollowing("TaskQueue"))
        {
            return;
        }
        if (!reader.ReadToFollowing("Task"))
        {
            return;
        }
        // Reached only if both a TaskQueue element and a following Task element are found;
        // otherwise the queue is left as it was.
        Queue.DeserializeChildren(reader, Character);
    }

    public override void OnDeserializationComplete ()
    {
        Queue.DeserializationComplete();
    }
#endregion
}

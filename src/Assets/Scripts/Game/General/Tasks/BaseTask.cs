/*
 * Runs a character's work as a tree of tasks, advanced one step per Update. Each task holds an
 * ordered list of child tasks and a CurrentTask. Update moves the first child into CurrentTask and
 * forwards updates to it until it finishes. With no children left, the task runs itself
 * (CurrentTask == this): OnTaskStarted is called once, then Perform each frame. Finishing,
 * aborting, marker numbering and serialization all recurse through CurrentTask and ChildTasks, and
 * the CurrentTask != this checks keep that recursion from looping on a task that is running
 * itself. The owning TaskQueue is handed down the tree through SetParentQueue and is told of
 * changes via OnTasksChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public abstract class BaseTask
{
    protected string						Name;
	protected Texture2D						Icon;
    protected bool                          isFinished;
    protected bool                          isAborted;
    /// <summary>
    /// Set the first time Update finds no running step, so OnTaskConsidered fires once per task,
    /// before any child is taken; a subclass can still add children from that hook.
    /// </summary>
    protected bool                          isConsidered;
    /// <summary>
    /// Game time at which OnTaskStarted ran; Perform receives the time elapsed since this moment.
    /// </summary>
    protected float                         TaskStartTime;
    private List<BaseTask>                  ChildTasks;
    /// <summary>
    /// Null means the next Update picks a new step; equal to this means the task is performing
    /// itself; anything else is a child being forwarded updates.
    /// </summary>
    private BaseTask                        CurrentTask;
    private GameObject                      Marker;
    protected TaskQueue                     ParentQueue;
    protected BaseCharacter                 Owner;
    /// <summary>
    /// A value of -1 means progress is not tracked; SetTaskProgress clamps into 0..1, and
    /// MarkFinished only raises it to 1 when it is tracked.
    /// </summary>
    protected float                         TaskProgress = -1.0f;
    /// <summary>
    /// Keeps OnTaskStarted to one call, even when Perform pulls in children and the task later
    /// resumes after they finish.
    /// </summary>
    private bool                            HasTaskStarted;
    protected bool                          isHidden;

    public BaseTask(string name, string iconName, BaseCharacter owner, TaskQueue queue = null)
    {
        Name            = name;
        ParentQueue     = queue;

        LoadIcon(iconName);
        ChildTasks = new List<BaseTask>();

        Owner = owner;
        // A task without an owner is aborted at once, so its first Update goes to PerformCleanup
        // instead of Perform.
        if(Owner == null)
        {
            Debug.LogError("BaseCharacter could not be found");
            MarkAborted();
            return;
        }
    }

    //Called on enqueue. Use this to update the states according to the current task
    public abstract void UpdateEstimatedStates(ref Vector3 estimatedPosition, ref ItemType estimatedObjectInHand, ref int estimatedItemAmount);

    public bool IsTaskPerforming()
    {
        return HasTaskStarted;
    }

    public virtual bool IsInvisible()
    {
        return false;
    }

    protected int GetChildLimit()
    {
        // For the player the limit comes from the screen width in 64-pixel slots, using integer
        // division: a width of 1280 gives 20, minus 1, so 19 visible children. Other owners get
        // 99999.
        if(Owner != Control.GetPlayer())
        {
            return 99999;
        }
        else
        {
            return Mathf.FloorToInt(Screen.width / 64) - 1;
        }
    }

    protected void LoadIcon(string iconName)
    {
        // The icon is loaded from the TaskIcons resource folder; a missing icon only logs an error
        // and leaves Icon null.
        Icon = (Texture2D)Resources.Load("TaskIcons/" + iconName, typeof(Texture2D));
        if(Icon == null)
        {
            Debug.LogError("Icon '" + iconName + "' was not found by task '" + Name + "'");
        }
    }

    public Texture2D GetIcon()
    {
        return Icon;
    }

    public virtual ItemType GetIconItemType()
    {
        return ItemType.None;
    }

    public TaskQueue GetParentQueue()
    {
        return ParentQueue;
    }

    public void SetParentQueue(TaskQueue queue)
    {
        ParentQueue = queue;
    }

    protected void CreateMarker(BaseCharacter character)
    {
        // The marker follows the character at 3.3 units above its transform.
        CreateMarker(character.transform, new Vector3(0, 3.3f, 0));
    }

    protected void CreateMarker(Vector3 position)
    {
        // RemoveMarker also clears the markers of CurrentTask and every child, so a marker should
        // be created before children are added.
        RemoveMarker();

        DebugUtil.Log(DebugType.Velretro);
        Marker = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TaskMarker", typeof(GameObject)));
        Marker.transform.position = position;
    }

    protected void CreateMarker(Transform parent, Vector3 offset)
    {
        RemoveMarker();

        DebugUtil.Log(DebugType.Velretro);
        Marker = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TaskMarker", typeof(GameObject)));
        // The marker is handed to TaskMarker.SetParent with the offset instead of being placed at
        // a fixed position.
        Marker.GetComponent<TaskMarker>().SetParent(parent, offset);
    }

    public bool HasMarker()
    {
        return Marker != null;
    }

    //Set the numbers to represent the queue
    public void SetMarkerNumber(ref int number)
    {
        // Numbers follow run order through a counter shared by ref: the running subtask's tree
        // first, then the queued children, then this task. For example, with current child A,
        // children B and C, and a start of 1, A gets 1, B 2, C 3, and this task 4.
        if(CurrentTask != null && CurrentTask != this)
        {
            CurrentTask.SetMarkerNumber(ref number);
        }

        foreach(BaseTask task in ChildTasks)
        {
            task.SetMarkerNumber(ref number);
        }

        // Hidden tasks neither get a number nor use one up.
        if(!isHidden)
        {
            SetMarkerNumber(number);
            number++;
        }

    }

    //Set the number of a single task
    public void SetMarkerNumber(int number)
    {
        if(Marker != null)
        {
            Marker.GetComponent<TaskMarker>().SetMarkerNumber(number);
        }
    }

    public void HandleMarkerOverlap()
    {
        foreach (BaseTask task in ChildTasks)
        {
            task.HandleMarkerOverlap();
        }

        if(Marker != null)
        {
            Marker.GetComponent<TaskMarker>().HandleMarkerOverlap();
        }
    }

    public void RemoveMarker()
    {
        if(Marker != null)
        {
            // The marker is hidden first because Unity's Destroy only takes effect at the end of
            // the frame.
            Marker.GetComponent<TaskMarker>().SetVisibility(false);
            UnityEngine.Object.Destroy(Marker);
        }

        if(CurrentTask != null && CurrentTask != this)
            CurrentTask.RemoveMarker();

        foreach(BaseTask task in ChildTasks)
        {
            task.RemoveMarker();
        }
    }

    public void SetMarkerVisibility(bool enabled)
    {
        if(Marker != null)
        {
            Marker.GetComponent<TaskMarker>().SetVisibility(enabled);
        }
    }

    public void MarkFinished()
    {
        //set progress to 100 on finish
        if (TaskProgress >= 0.0f)
        {
            TaskProgress = 1.0f;
        }

        // OnTaskFinished runs before isFinished is set, so the hook still sees the task as
        // unfinished.
        RemoveMarker();
        OnTaskFinished();
        isFinished = true;
    }

    public void MarkAborted(bool hideTask = false)
    {
        // The abort spreads to the running subtask and every queued child, but hideTask only hides
        // this task.
        if (CurrentTask != null && CurrentTask != this)
            CurrentTask.MarkAborted();

        for (int i = 0; i < ChildTasks.Count; ++i)
        {
            ChildTasks[i].MarkAborted();
        }

        if (hideTask)
        {
            RemoveMarker();
            isHidden = true;
        }

        isAborted = true;
        OnTaskAborted();
    }

    public bool IsHidden()
    {
        return isHidden;
    }

    public bool IsFinished()
    {
        return isFinished;
    }

    public bool IsAborted()
    {
        return isAborted;
    }

    /// <summary>
    /// Called each frame. Children run first, one at a time, before the task performs itself, and
    /// an aborted task runs PerformCleanup in place of Perform until it finishes.
    /// </summary>
    public void Update()
    {
        //Only deserialize World
        if (GameState.IsDeserializing)
        {
            return;
        }        

        //Finished tasks should not be updated
        if (IsFinished())
        {
            return;
        }

        //Current Task should be removed after finished
        if(CurrentTask != null && CurrentTask.IsFinished())
        {
            // Clearing lets the block below take the next child, or fall back to running this
            // task.
            CurrentTask = null;
        }

        //Extract first task of child tasks to perform it
        if(CurrentTask == null)
        {
            //Trigger event
            if (!isConsidered)
            {
                OnTaskConsidered();
                isConsidered = true;
            }

            if (ChildTasks.Count > 0)
            {
                //get first child as current task
                CurrentTask = ChildTasks[0];
                // The child keeps its marker while it runs; the marker is removed when the child
                // finishes.
                RemoveChild(0, false);
            }
            else
            {
                CurrentTask = this;
            }
            UpdateQueue();
        }
        //CurrentTask is either this or has child
        if (CurrentTask == this)
        {

            // An aborted task never gets OnTaskStarted.
            if (!CurrentTask.IsTaskPerforming() && !CurrentTask.IsAborted())
            {
                CurrentTask.OnTaskStarted();
                HasTaskStarted = true;
                TaskStartTime = GameState.Time;
            }

            if(CurrentTask.IsAborted())
            {
                CurrentTask.PerformCleanup();
            }
            else if (!CurrentTask.IsFinished())
            {
                // The elapsed time is measured from the start: a task started at 10.0 with
                // GameState.Time at 12.5 gets 2.5.
                CurrentTask.Perform(GameState.Time - TaskStartTime);
            }
        }
        else
        {
            CurrentTask.Update();
        }
    }

    public int GetNumChildren()
    {
        return ChildTasks.Count;
    }

    public void UpdateQueue()
    {
        if(ParentQueue != null)
        ParentQueue.OnTasksChanged();
    }

    /// <summary>
    /// Hidden and invisible children do not count toward the child limit.
    /// </summary>
    private int GetVisibleChildTasksCount()
    {
        int count = 0;

        foreach(BaseTask child in ChildTasks)
        {
            if(!child.IsHidden() && !child.IsInvisible())
            {
                count++;
            }
        }

        return count;
    }

    public void AddChild(BaseTask task)
    {
        // A task over the limit is marked finished, which removes its marker and runs
        // OnTaskFinished, and is not added. This also applies to children added in constructors,
        // in OnTaskConsidered and during loading.
        if (GetVisibleChildTasksCount() >= GetChildLimit())
        {
            task.MarkFinished();
            task = null;
            return;
        }

        task.SetParentQueue(ParentQueue);
        ChildTasks.Add(task);
    }

    /// <summary>
    /// Skips the child limit; the task becomes the next one to run.
    /// </summary>
    public void AddChildToFront(BaseTask task)
    {
        task.SetParentQueue(ParentQueue);
        ChildTasks.Insert(0, task);
    }

    public void RemoveChild(int index, bool removeMarker = true)
    {
        if(removeMarker) ChildTasks[index].RemoveMarker();
        ChildTasks.RemoveAt(index);
    }

    public void AbortCurrentTask(bool forceInstantAbort = false)
    {
        if(CurrentTask != null)
        {
            // A current task of type TaskQueueTask is left running.
            if (CurrentTask.GetType() != typeof(TaskQueueTask))
            {
                //abort
                CurrentTask.MarkAborted();
                CurrentTask.RemoveMarker();
                // This call needs ParentQueue to be set.
                ParentQueue.OnTasksChanged();

                // Without force, the aborted task goes through its own cleanup on later Updates.
                // With force, the queued children are dropped and CurrentTask is cleared, so the
                // next Update falls back to this task itself.
                if(forceInstantAbort)
                {
                    RemoveAllChildren();
                    CurrentTask = null;
                }
            }
        }
    }

    public void RemoveLastChild()
    {
        if(ChildTasks.Count > 0)
        {
            // Drops the newest queued child along with its marker; only when nothing is queued is
            // the running step aborted.
            RemoveChild(ChildTasks.Count - 1);
        }
        else if(CurrentTask != null)
        {
            AbortCurrentTask();
        }
    }

    public void RemoveAllChildren()
    {
        // Markers are cleared through the whole subtree, but the children are not aborted and get
        // no finish or abort hooks.
        foreach (BaseTask task in ChildTasks)
        {
            task.RemoveMarker();
            task.RemoveAllChildren();
        }

        ChildTasks.Clear();
    }

    public List<BaseTask> GetChildren()
    {
        // Returns the live list, so changes to it alter the queue directly.
        return ChildTasks;
    }

    public BaseTask GetChild(int index)
    {
        return ChildTasks[index];
    }

    public BaseTask GetCurrentTask()
    {
        return CurrentTask;
    }

    //Returns the last task in queue that has children OR current task
    public BaseTask GetLastTaskInQueue()
    {
        // Returns the last queued child if there is one, otherwise CurrentTask, which may be this
        // task itself. It returns null only when nothing is queued and no step has been picked.
        if(ChildTasks.Count == 0)
        {
            if(CurrentTask != null)
            {
                return CurrentTask;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return ChildTasks[ChildTasks.Count - 1];
        }
    }

    public string GetName()
    {
        return Name;
    }

    public void SetTaskProgress(float value)
    {
        // Values outside 0..1 are clamped: 1.3 becomes 1 and -0.5 becomes 0. Once set, progress
        // cannot go back to the untracked -1.
        TaskProgress = Mathf.Clamp01(value);
    }

    public float GetTaskProgress()
    {
        return TaskProgress;
    }

    /// <summary>
    /// By default, Perform moves the next child into CurrentTask so that later Updates run it.
    /// HasTaskStarted stays true, so once the children are done this task resumes Perform without a
    /// second OnTaskStarted. With no children the default does nothing and the task never finishes
    /// by itself.
    /// </summary>
    public virtual void Perform(float timePassed)
    {
        if(ChildTasks.Count > 0)
        {
            CurrentTask = ChildTasks[0];
            RemoveChild(0, false);
        }
    }

    /// <summary>
    /// Called on every Update while the task is aborted. It drains the children, which MarkAborted
    /// has already aborted, one at a time so each runs its own cleanup, and finishes once none
    /// remain.
    /// </summary>
    public virtual void PerformCleanup()
    {
        if(ChildTasks.Count > 0)
        {
            CurrentTask = ChildTasks[0];
            RemoveChild(0, false);
        }
        else
        {
            MarkFinished();
        }
    }

    public virtual void OnEvent(string name)
    {
    }

    public virtual void OnTaskStarted()
    {
    }

    public virtual void OnTaskFinished()
    {
    }

	public virtual void OnTaskAborted()
    {
    }

    public virtual void OnTaskConsidered()
    {
    }

    public virtual void OnTaskImpossible()
    {

    }

	/// <summary>
	/// By default no task counts as equal to another.
	/// </summary>
	public virtual bool IsEqual(BaseTask other)
	{
		return false;
	}
	
	/*  Xml */

    protected virtual int GetSerializationVersion()
    {
        return 1;
    }

	protected virtual bool ShouldBeSerialized()
	{
		return true;
	}
	
	public void Serialize(SerializerBaseWriter writer)
	{
		// A task that opts out writes nothing, and neither does its subtree.
		if(!ShouldBeSerialized()) return;
		
		// CreateMarker holds bool.ToString output, which Convert.ToBoolean reads back when
		// loading.
		writer.WriteStartElement("Task",
				                          "Name", GetName(),
		                                  "Version", GetSerializationVersion().ToString(), 
		                                  "CreateMarker", HasMarker().ToString());

        // Subclass data comes before CurrentTask and Children, because CreateDeserialized reads it
        // from that position.
        OnSerialize(writer);
        
		WriteCurrentTask(writer);
        WriteChildren(writer);
		
		writer.WriteEndElement();
	}
	
	private void WriteCurrentTask(SerializerBaseWriter writer)
	{
        writer.WriteStartElement("CurrentTask");
        
        // A task running itself, or one with no current task, writes an empty CurrentTask element,
        // which ReadCurrentTask treats as no current task.
        if(CurrentTask != null && CurrentTask != this)
            CurrentTask.Serialize(writer);

        writer.WriteEndElement();
    }
    private void WriteChildren(SerializerBaseWriter writer)
	{
        writer.WriteStartElement("Children");
        
        foreach(BaseTask task in ChildTasks)
            task.Serialize(writer);
        
		writer.WriteEndElement();
    }
        
	public void DeserializeChildren(SerializerBaseReader reader, BaseCharacter owner)
	{
        // Reads in the same order that Serialize writes.
        ReadCurrentTask(reader, owner);
        ReadChildren(reader, owner);
	}
	
	public static BaseTask DeserializeTask(SerializerBaseReader reader, BaseCharacter owner, bool readToFollowingTask = true)
	{
        // Pass false when the reader already sits on a Task element, as ReadChildren does.
        if (readToFollowingTask && !reader.ReadToFollowing("Task")) return null;

        string taskName = reader.GetAttribute("Name");
        int version = Convert.ToInt32(reader.GetAttribute("Version"));
        bool createMarker = Convert.ToBoolean(reader.GetAttribute("CreateMarker"));

        // The factory reads the subclass payload from the reader's current position, right after
        // the Task start tag.
        BaseTask task = CreateDeserializedTask(reader, taskName, version, owner, createMarker);

                if(task != null)
        {
            task.DeserializeChildren(reader, owner);
        }
        else
        {
        // When no task is built, the reader moves to the Children element and one node further.
        // The call returns null if no Children element follows.
        if (!reader.ReadToFollowing("Children"))
            return null;

        ((SerializerXmlReader)reader).GetReader().Read();
        }
        
		// read till end of this element
        XmlHelper.ReadToEndElement(((SerializerXmlReader)reader).GetReader(), "Task", -1338);
        
        // The reader has by now moved to the end of this Task element.
        return task;
    }
    
    protected void ReadCurrentTask(SerializerBaseReader reader, BaseCharacter owner)
	{
        if (!reader.ReadToFollowing("CurrentTask"))
            return;
        
        // An empty element means no current task.
        if(((SerializerXmlReader)reader).GetReader().IsEmptyElement)
            return;

        // Searches forward for the nested Task element.
        CurrentTask = DeserializeTask(reader, owner);
                
        XmlHelper.ReadToEndElement(((SerializerXmlReader)reader).GetReader(),
                                   "CurrentTask", -1337);
    }
    
    protected void ReadChildren(SerializerBaseReader reader, BaseCharacter owner)
	{
        if (!reader.ReadToFollowing("Children"))
            return;

        // An empty Children element is stepped over so the caller continues after it.
        if(((SerializerXmlReader)reader).GetReader().IsEmptyElement)
        {
            ((SerializerXmlReader)reader).GetReader().Read();
            return;
        }

		// Scans nodes up to the closing Children tag. Only Task start elements become children,
		// and each is read with readToFollowingTask false because the reader is already on it.
		while (((SerializerXmlReader)reader).GetReader().Read())
		{
            if (((SerializerXmlReader)reader).GetReader().Name == "Children" &&
                ((SerializerXmlReader)reader).GetReader().NodeType == XmlNodeType.EndElement)
                break;
			
			if (((SerializerXmlReader)reader).GetReader().Name != "Task" ||
			    ((SerializerXmlReader)reader).GetReader().NodeType != XmlNodeType.Element)
				continue;
			
			BaseTask task = DeserializeTask(reader, owner, false);
			if (task != null)
			{
				// AddChild applies the child limit and assigns this task's ParentQueue, so a
				// player's loaded children beyond the screen-based limit are dropped as finished.
				AddChild(task);
			}
		}
	}
    
    //No "Task", "Children" and "CurrentTask" element (these will be handled separately)
    protected virtual void OnSerialize(SerializerBaseWriter writer)
    {
    }

    protected virtual void OnDeserialize(XmlReader reader)
    {
    }

    protected virtual void OnDeserializeComplete()
    {
    }

    /// <summary>
    /// The hook runs on this task before its current task and children, so a parent's hook runs
    /// before its subtree has completed.
    /// </summary>
    public void DeserializationComplete()
    {
        OnDeserializeComplete();

        if (CurrentTask != null && CurrentTask != this)
            CurrentTask.DeserializationComplete();

        foreach (BaseTask task in ChildTasks)
            task.DeserializationComplete();
    }

    private static BaseTask CreateDeserializedTask(SerializerBaseReader reader, string taskName,int version, BaseCharacter owner, bool createMarker)
    {
        // The names match the Name passed to each constructor and written by Serialize.
        switch (taskName)
        {
            // These names yield no task, so saved entries of these kinds, together with their
            // subtrees, are not restored.
            case "Goto Woods":
            case "Queue":
            case "CheckPosition":
                return null;
	        case "Goto":
	            return GotoTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "Customer Enqueue":
	            return CustomerEnqueueTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "Sit":
                return SitTask.CreateDeserialized(reader, version, owner, createMarker);
            case "Dig":
                return DigTask.CreateDeserialized(reader, version, owner, createMarker);
            case "Destroy Self":
                return DestroySelfTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "Cook":
	            return CookMenuTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "PickUpObject":
	            return PickUpObjectTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "Destroy Environment Obstacle":
	            return DestroyEnvironmentObstacleTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "Create Object in Hand":
	            return CreateObjectInHandTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "Create Object at Position":
	            return CreateObjectAtPositionTask.CreateDeserialized(reader, version, owner, createMarker);
	        case "Destroy Object in Hand":
	            // Built directly from the owner, without reading data or using createMarker.
	            return new DestroyObjectInHandTask(owner);
            case "Wait":
                return WaitTask.CreateDeserialized(reader, version, owner, createMarker);
            case "Play Animation":
                return PlayAnimationTask.CreateDeserialized(reader, version, owner, createMarker);
            case "Teleport Task":
                return TeleportTask.CreateDeserialized(reader, version, owner, createMarker);
        }

        // Any other name is logged and skipped, in the same way as the null cases above.
        Debug.LogWarning("Task Type '" + taskName + "' could not be deserialized");

        return null;
    }
}

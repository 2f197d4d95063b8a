// Stand-in for Opsive Behavior Designer's runtime (tasks, shared variables, BehaviorTree): a plain runner of a flat root sequence,
// its tree assets read from json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        protected GameObject gameObject;
        protected Transform transform;
        public Behavior Owner { get; set; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnReset() { }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal void Attach(Behavior owner)
        {
            Owner = owner;
            gameObject = owner.gameObject;
            transform = owner.transform;
        }

        internal Task Copy() { return (Task)MemberwiseClone(); }
    }

    public abstract class Action : Task { }

    public abstract class Conditional : Task { }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
        public string Tooltip { get; }
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Unity.SharedVariables
{
    [TaskCategory("Unity/SharedVariable")]
    public class CompareSharedInt : Conditional
    {
        public SharedInt variable;
        public SharedInt compareTo;

        public override TaskStatus OnUpdate()
        {
            return variable.Value.Equals(compareTo.Value) ? TaskStatus.Success : TaskStatus.Failure;
        }

        public override void OnReset() { variable = 0; compareTo = 0; }
    }

    [TaskCategory("Unity/SharedVariable")]
    public class SetSharedInt : Action
    {
        public SharedInt targetValue;
        public SharedInt targetVariable;

        public override TaskStatus OnUpdate()
        {
            targetVariable.Value = targetValue.Value;
            return TaskStatus.Success;
        }

        public override void OnReset() { targetValue = 0; targetVariable = 0; }
    }
}

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityGameObject { }
namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityString { }
namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityTransform { }

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public string Name { get; set; }
        public abstract object GetValue();
        public abstract void SetValue(object value);
        internal SharedVariable Copy() { return (SharedVariable)MemberwiseClone(); }
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        [SerializeField] protected T mValue;
        public T Value { get { return mValue; } set { mValue = value; } }
        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = value == null ? default : (T)value; }
        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
    }

    [Serializable] public class SharedInt : SharedVariable<int> { public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; } }
    [Serializable] public class SharedFloat : SharedVariable<float> { public static implicit operator SharedFloat(float value) { return new SharedFloat { mValue = value }; } }
    [Serializable] public class SharedBool : SharedVariable<bool> { public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; } }
    [Serializable] public class SharedString : SharedVariable<string> { public static implicit operator SharedString(string value) { return new SharedString { mValue = value }; } }
    [Serializable] public class SharedVector3 : SharedVariable<Vector3> { public static implicit operator SharedVector3(Vector3 value) { return new SharedVector3 { mValue = value }; } }

    // A tree asset: no editor graph here, so it carries the root tasks (run in order) and its named variables.
    // Its json (Resources/BehaviorTrees/<name>.json) gives "tasks": [{"$type": task class, its fields}] and "repeat"
    // (the sequence starts over when it completes). Instantiate copies only serialized fields, so a copy reads them
    // from the asset it was made from.
    public abstract class ExternalBehavior : ScriptableObject
    {
        [SerializeField] private ExternalBehavior origin;
        [SerializeField] private List<JObject> tasks;
        [SerializeField] private bool repeat;
        private List<Task> rootTasks;
        private List<SharedVariable> variables;

        protected ExternalBehavior() { origin = this; }

        private bool IsCopy { get { return !ReferenceEquals(origin, this) && !ReferenceEquals(origin, null); } }

        public bool Repeat { get { return repeat; } }

        public List<Task> RootTasks
        {
            get { return rootTasks ?? (IsCopy ? origin.RootTasks : rootTasks = ReadTasks()); }
            set { rootTasks = value; }
        }

        private List<Task> ReadTasks()
        {
            var list = new List<Task>();
            foreach (var data in tasks ?? new List<JObject>())
            {
                var name = (string)data["$type"];
                var type = typeof(Task).Assembly.GetTypes().FirstOrDefault(t => typeof(Task).IsAssignableFrom(t) && !t.IsAbstract && (t.Name == name || t.FullName == name));
                if (type == null)
                {
                    Debug.LogError("Behavior tree '" + name + "': no such task");
                    continue;
                }
                var task = (Task)Activator.CreateInstance(type);
                var fields = (JObject)data.DeepClone();
                fields.Remove("$type");
                JsonSerializer.Create(UnityJsonContract.Settings).Populate(fields.CreateReader(), task);
                list.Add(task);
            }
            return list;
        }

        public List<SharedVariable> Variables
        {
            get { return variables ?? (IsCopy ? origin.Variables : variables = new List<SharedVariable>()); }
            set { variables = value; }
        }

        /// <summary>
        /// Does nothing in this stub, where tasks and variables are read lazily; in Behavior
        /// Designer, Init deserializes the tree before it is used.
        /// </summary>
        public void Init() { }
    }

    public class ExternalBehaviorTree : ExternalBehavior { }

    // Runs its root tasks as one sequence, a step each frame: OnAwake once, OnStart when a task begins, OnUpdate
    // until Success/Failure (Running goes on next frame), OnEnd, then the next task; a Failure ends the pass.
    public abstract class Behavior : MonoBehaviour
    {
        public bool StartWhenEnabled = true;
        public bool RestartWhenComplete;
        public List<Task> RootTasks { get; set; } = new List<Task>();
        public List<SharedVariable> Variables { get; set; } = new List<SharedVariable>();

        [SerializeField] private ExternalBehavior external;
        private readonly Dictionary<string, SharedVariable> variables = new Dictionary<string, SharedVariable>();
        private List<Task> tasks;
        private bool running, ticking, startedOnce, taskStarted;
        private int index;

        public ExternalBehavior ExternalBehavior
        {
            get { return external; }
            set
            {
                if (external == value) return;
                var wasRunning = running;
                if (wasRunning) DisableBehavior();
                external = value;
                tasks = null;
                if (wasRunning) EnableBehavior();
            }
        }

        public void EnableBehavior()
        {
            if (running) return;
            startedOnce = true;
            if (tasks == null) Load();
            running = true;
            index = 0;
            taskStarted = false;
            if (!ticking)
            {
                ticking = true;
                EngineLoop.Register(Tick);
            }
        }

        public void DisableBehavior()
        {
            if (!running) return;
            running = false;
            if (taskStarted && index < tasks.Count)
            {
                taskStarted = false;
                tasks[index].OnEnd();
            }
        }

        public SharedVariable GetVariable(string name)
        {
            Collect();
            return variables.TryGetValue(name, out var v) ? v : null;
        }

        public void SetVariable(string name, SharedVariable item)
        {
            Collect();
            if (item == null) return;
            if (variables.TryGetValue(name, out var existing) && existing != item && existing.GetType() == item.GetType())
            {
                existing.SetValue(item.GetValue());
                return;
            }
            item.Name = name;
            variables[name] = item;
            if (tasks != null)
                foreach (var task in tasks) Bind(task, name);
        }

        protected void Start()
        {
            if (StartWhenEnabled) EnableBehavior();
        }

        protected void OnEnable()
        {
            if (StartWhenEnabled && startedOnce) EnableBehavior();
        }

        /// <summary>
        /// There is no pause option in this stub: disabling always stops the pass, and a later
        /// EnableBehavior starts again at the first task, as Behavior Designer does when
        /// pauseWhenDisabled is off.
        /// </summary>
        protected void OnDisable() { DisableBehavior(); }

        protected void OnDestroy() { DisableBehavior(); }

        private void Collect()
        {
            foreach (var v in Variables)
                if (v != null && !string.IsNullOrEmpty(v.Name) && !variables.ContainsKey(v.Name)) variables[v.Name] = v;
            if (external == null) return;
            foreach (var v in external.Variables)
                if (v != null && !string.IsNullOrEmpty(v.Name) && !variables.ContainsKey(v.Name)) variables[v.Name] = v.Copy();
        }

        private void Load()
        {
            Collect();
            tasks = new List<Task>();
            var own = RootTasks != null && RootTasks.Count > 0;
            var source = own ? RootTasks : external != null ? external.RootTasks : null;
            if (source != null)
                foreach (var t in source)
                    if (t != null) tasks.Add(own ? t : t.Copy());
            foreach (var task in tasks)
            {
                task.Attach(this);
                Bind(task, null, !own);
            }
            foreach (var task in tasks) task.OnAwake();
        }

        // Points each Shared* field at the tree's variable of its name (or of the field's name); the other fields
        // keep their own variable (a copy when the task came from an ExternalBehavior, a blank one when unset).
        private void Bind(Task task, string only, bool copyLocals = false)
        {
            for (var type = task.GetType(); type != null && type != typeof(Task); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(SharedVariable).IsAssignableFrom(field.FieldType)) continue;
                    var current = field.GetValue(task) as SharedVariable;
                    var name = current != null && !string.IsNullOrEmpty(current.Name) ? current.Name : field.Name;
                    if (only != null && only != name && only != field.Name) continue;
                    if ((variables.TryGetValue(name, out var shared) || variables.TryGetValue(field.Name, out shared))
                        && field.FieldType.IsInstanceOfType(shared))
                        field.SetValue(task, shared);
                    else if (only == null && current == null && !field.FieldType.IsAbstract)
                        field.SetValue(task, Activator.CreateInstance(field.FieldType));
                    else if (only == null && current != null && copyLocals)
                        field.SetValue(task, current.Copy());
                }
            }
        }

        private bool Tick()
        {
            if (!running || this == null)
            {
                ticking = false;
                return false;
            }
            if (!enabled || !gameObject.activeInHierarchy) return true;
            try
            {
                for (var steps = 0; running && steps <= tasks.Count; steps++)
                {
                    if (index >= tasks.Count)
                    {
                        EndPass();
                        break;
                    }
                    var task = tasks[index];
                    if (!taskStarted)
                    {
                        taskStarted = true;
                        task.OnStart();
                    }
                    var status = task.OnUpdate();
                    if (status == TaskStatus.Running || !running) break;
                    taskStarted = false;
                    task.OnEnd();
                    if (status == TaskStatus.Failure)
                    {
                        EndPass();
                        break;
                    }
                    index++;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        private void EndPass()
        {
            index = 0;
            taskStarted = false;
            if (!RestartWhenComplete && (external == null || !external.Repeat)) running = false;
        }
    }

    public class BehaviorTree : Behavior { }
}

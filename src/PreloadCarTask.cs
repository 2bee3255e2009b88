/*
 * Preloads one car resource at low priority as a task. Equality and hashing both use CarDataName,
 * so two tasks for the same car compare equal. The load callback gets the task back through
 * AsyncState and marks its request fully done.
 */
using Base;
using UnityEngine;

class PreloadCarTask : Task
{
    public string CarDataName = string.Empty;

    public PreloadCarTask(string carDataName)
    {
        CarDataName = carDataName;
    }

    public override bool Equals(object obj)
    {
        var other = obj as PreloadCarTask;
        return other != null && other.CarDataName == CarDataName;
    }

    /// <summary>
    /// Hashes the car data name, so equal tasks hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return CarDataName.GetHashCode();
    }

    public override void Start()
    {
        base.Start();

        Base.Core.AssetMgr.LoadResourcesAsync(Base.AssetPriorityLevel.Low, CarDataName, (Base.LoadObjectResult lor) => 
        {
            var task = (PreloadCarTask)lor.AsyncState;
            if (task != null)
            {
                task.Request.Progress = 1;
                task.Request.IsDone = true;
            }
        }, this);

        base.Start();
    }
}

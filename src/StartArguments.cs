/*
 * Carries the chosen start mode across scenes; SetUp publishes this component as Instance.
 */
using UnityEngine;

public class StartArguments : PersistantBehaviour
{
    public static StartArguments Instance;
    public enum StartMode { RANDOM, TUTORIAL };
    public StartMode mode;

    public override void SetUp()
    {
        Instance = this;
    }

}

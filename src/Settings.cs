/*
 * A persistent component with an empty SetUp.
 */
using UnityEngine;

public class Settings : PersistantBehaviour
{
    public override void SetUp()
    {
    }
}

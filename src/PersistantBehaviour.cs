/*
 * Base for components that PersistentContainer initialises through SetUp.
 */
using UnityEngine;

public abstract class PersistantBehaviour  : MonoBehaviour
{
   public abstract void SetUp();
}

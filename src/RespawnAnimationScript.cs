using UnityEngine;

/// <summary>
/// Plays the packet's respawn animation when it is put back at the spawn point.
/// </summary>
public class RespawnAnimationScript : MonoBehaviour
{
    public Animator Animator;

    public void PlayAnimation()
    {
        Animator.SetTrigger("Respawn");
    }
}

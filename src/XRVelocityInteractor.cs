/*
 * Tracks how fast its object moves and turns, once per physics step, as a rolling average that
 * PackageScript reads after a grab. Reset clears the history, after which the averages rebuild
 * from a single sample.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Averages the per-physics-step velocity and Euler-angle rate over the last 8 steps. Each angle's
/// rate is the short way round, so a turn across 0/360 degrees counts as a small one.
/// </summary>
public class XRVelocityInteractor : MonoBehaviour
{

   public Vector3 velocity = Vector3.zero;
   public Vector3 rotation = Vector3.zero;
   private static readonly int PhysicsFramesToSample = 8;
   private List<Vector3> SampledVelocities = new List<Vector3>();
   private List<Vector3> SampledRotations = new List<Vector3>();
   /// <summary>
   /// Position and angles from the previous physics step; Start sets them so the first sample
   /// measures movement since then.
   /// </summary>
   private Vector3 positionLastFrame;
   private Vector3 rotationLastFrame;


   public void Reset()
   {
       SampledVelocities.Clear();
       SampledRotations.Clear();
   }
   
   void Start()
   {
      this.positionLastFrame = this.gameObject.transform.position;
      this.rotationLastFrame = this.gameObject.transform.eulerAngles;
   }

   void FixedUpdate()
   {
      // A velocity sample is the displacement since the last step divided by the step time; 0.01
      // units in 0.02 s gives 0.5 per second.
      SampledVelocities.Add((this.gameObject.transform.position - positionLastFrame) / Time.fixedDeltaTime);
      Vector3 angles = this.gameObject.transform.eulerAngles;
      SampledRotations.Add(new Vector3(Mathf.DeltaAngle(rotationLastFrame.x, angles.x), Mathf.DeltaAngle(rotationLastFrame.y, angles.y), Mathf.DeltaAngle(rotationLastFrame.z, angles.z)) / Time.fixedDeltaTime);
      
      // Stored after sampling so the next step measures from here.
      this.positionLastFrame = this.gameObject.transform.position;
      this.rotationLastFrame = angles;

      // Removing the oldest sample once there are nine keeps at most eight.
      if (SampledVelocities.Count > PhysicsFramesToSample)
      {
         SampledVelocities.RemoveAt(0);
      }
      
      if (SampledRotations.Count > PhysicsFramesToSample)
      {
         SampledRotations.RemoveAt(0);
      }

      // The sums restart each step, so the averages are recomputed from only the kept samples.
      velocity = Vector3.zero;
      rotation = Vector3.zero;
      
      foreach(Vector3 v in SampledVelocities)
      {
         velocity += v;
      }
      
      foreach(Vector3 w in SampledRotations)
      {
         rotation += w;
      }


      // Dividing by the actual count means the first average after Reset is just that one sample.
      velocity = new Vector3(velocity.x / SampledVelocities.Count, velocity.y / SampledVelocities.Count, velocity.z / SampledVelocities.Count);
      rotation = new Vector3(rotation.x / SampledRotations.Count, rotation.y / SampledRotations.Count, rotation.z / SampledRotations.Count);
   }
   

}

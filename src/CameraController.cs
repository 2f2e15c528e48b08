/*
 * Points the Cinemachine camera's Follow and LookAt at a new transform. If no camera is assigned,
 * the call does nothing.
 */
using UnityEngine;
using Unity.Cinemachine;

	public class CameraController : MonoBehaviour
	{
		public CinemachineCamera cinemachineCam;

		public void ChangeCameraTarget(Transform newTarget)
		{
			if (cinemachineCam != null)
			{
				cinemachineCam.Follow = newTarget;
				cinemachineCam.LookAt = newTarget;

				Debug.Log("Camera target changed to: " + newTarget.name);
			}
		}
	}

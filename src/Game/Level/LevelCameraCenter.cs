/*
 * Moves the main camera sideways, in edit mode and play mode, by a fraction of the gap between a
 * 16:9 view width and the actual view width.
 */
using UnityEngine;

namespace Belmera.Game.Level
{
	[ExecuteInEditMode]
	public class LevelCameraCenter : MonoBehaviour
	{
		[Range(-1f, 1f)]
		[SerializeField]
		private float _cameraOffset;

		private void MoveCamera()
		{
			if (!Camera.main)
			{
				return;
			}
			double viewHeight = Camera.main.orthographicSize * 2f;
			double viewWidth = viewHeight * Camera.main.aspect;
			// Example: orthographic size 5 and aspect 4:3 give widths 17.78 and 13.33, so an
			// offset of 1 puts x at 2.22.
			float x = (float)(viewHeight * 16.0 / 9.0 - viewWidth) * _cameraOffset / 2f;
			Camera.main.transform.position = new Vector3(x, Camera.main.transform.position.y, Camera.main.transform.position.z);
		}

		private void Awake()
		{
			MoveCamera();
		}

		private void OnValidate()
		{
			MoveCamera();
		}
	}
}

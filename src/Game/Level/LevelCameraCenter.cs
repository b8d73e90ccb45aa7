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
			double num = (double)(Camera.main.orthographicSize * 2f);
			double num2 = num * (double)Camera.main.aspect;
			float x = (float)(num * 16.0 / 9.0 - num2) * _cameraOffset / 2f;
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

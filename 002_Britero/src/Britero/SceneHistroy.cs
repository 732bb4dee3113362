using UnityEngine;

namespace Britero
{
	// 场景
	internal struct SceneHistroy
	{
		/// <summary>
		/// Stored together with option, so a scene can be restored with the same settings it was
		/// opened with.
		/// </summary>
		public string sceneClassName; // 场景名
		public string option; // 选项
	}
}

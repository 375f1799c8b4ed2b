// Stand-in for Unity's Standard Assets image effects (BloomOptimized, BlurOptimized): components
// that hold their settings. A plain stand-in written for this project: nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
		public float threshold = 0.25f, intensity = 0.75f, blurSize = 1;
		public int blurIterations = 1;
	}
	public class BlurOptimized : MonoBehaviour
	{
		public float blurSize = 3;
		public int blurIterations = 2, downsample = 1;
		public Shader blurShader;
	}
}

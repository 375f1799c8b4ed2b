// Stand-in for TextMesh Pro (TMPro): the game only imports the namespace. A plain stand-in, not TextMesh Pro.
namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Text { }
}

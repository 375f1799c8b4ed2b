// Stand-in for UnityEngine.UI as the game uses it: Graphic.color, Text, Image, Shadow.
// A plain stand-in written for this project, not Unity: nothing is drawn.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}
	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
	}
	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
		public void SetNativeSize() { }
	}
	public class Shadow : Behaviour
	{
		public Color effectColor = new Color(0, 0, 0, 0.5f);
	}
}

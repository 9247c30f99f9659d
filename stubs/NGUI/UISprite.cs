// Stand-in for NGUI: a widget showing a sprite from an atlas; keeps the sprite's name and fill amount.
public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
}

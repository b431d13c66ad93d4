namespace Trashman.Spirit
{
	/// <summary>
	/// A screen size the graphic options offer, with its aspect ratio written as "4:3", "16:9"...
	/// </summary>
	public class Resolution
	{
		public int Width;
		public int Height;
		public string Ratio;

		public Resolution(int width, int height, string ratio)
		{
			Width = width;
			Height = height;
			Ratio = ratio;
		}
	}
}

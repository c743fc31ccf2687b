/*
 * Checks that the convert command turns a BMP under Resources/Art into a PNG under
 * Resources/Converted, with near-white pixels made transparent, using a temporary asset folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ConvertTests
{
	// A 2x2 24-bit BMP, blue-green-red pixels from the bottom row up: blue, near white / white, red.
	static byte[] Bitmap()
	{
		byte[] pixels = {
			255, 0, 0, 253, 254, 255, 0, 0,
			255, 255, 255, 0, 0, 255, 0, 0 };
		MemoryStream stream = new MemoryStream();
		BinaryWriter w = new BinaryWriter(stream);
		w.Write((byte)'B');
		w.Write((byte)'M');
		// The header is 54 bytes, a 14-byte file header plus the 40-byte info header; each 2-pixel
		// row takes 6 bytes, padded to 8 because BMP rows are a multiple of four bytes.
		w.Write(54 + pixels.Length);
		w.Write(0);
		w.Write(54);
		w.Write(40);
		w.Write(2);
		w.Write(2);
		w.Write((short)1);
		w.Write((short)24);
		w.Write(0);
		w.Write(pixels.Length);
		w.Write(2835);
		w.Write(2835);
		w.Write(0);
		w.Write(0);
		w.Write(pixels);
		return stream.ToArray();
	}

	[Fact]
	public void BmpArtBecomesPngWithNearWhiteTransparent()
	{
		Run run = new Run();
		string assets = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Assets");
		Directory.CreateDirectory(Path.Combine(assets, "Resources", "Converted"));
		Directory.CreateDirectory(Path.Combine(assets, "Resources", "Art"));
		File.WriteAllBytes(Path.Combine(assets, "Resources", "Art", "panel7-extra.bmp"), Bitmap());
		Application.dataPath = assets;
		run.Type("convert");
		// The output name is cut at the hyphen: panel7-extra becomes Converted_panel7.
		Texture2D png = Texture2D.Decode(Path.Combine(assets, "Resources", "Converted", "Converted_panel7.png"));
		Directory.Delete(Path.GetDirectoryName(assets), true);
		Color32[] p = png.GetPixels32();
		Assert.Equal(new byte[] { 0, 0, 255, 255 }, new byte[] { p[0].r, p[0].g, p[0].b, p[0].a });
		Assert.Equal(0, p[1].a);
		Assert.Equal(0, p[2].a);
		Assert.Equal(new byte[] { 255, 0, 0, 255 }, new byte[] { p[3].r, p[3].g, p[3].b, p[3].a });
	}
}

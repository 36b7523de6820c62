// Bridge for ZXing.Net's Unity build (ZXing): the non-generic BarcodeReader and a BarcodeWriter that yields Color32[], over the real ZXing.Net package.
using UnityEngine;
using ZXing.Common;

namespace ZXing
{
	public class BarcodeReader : BarcodeReaderGeneric
	{
	}

	public class BarcodeWriter : BarcodeWriterGeneric
	{
		public Color32 Foreground = new Color32(0, 0, 0, 255);
		public Color32 Background = new Color32(255, 255, 255, 255);

		// Row by row from the matrix's top row, one pixel per matrix cell (the size comes from Options.Width/Height).
		public Color32[] Write(string contents)
		{
			BitMatrix matrix = Encode(contents);
			Color32[] pixels = new Color32[matrix.Width * matrix.Height];
			for (int y = 0; y < matrix.Height; y++)
				for (int x = 0; x < matrix.Width; x++)
					pixels[y * matrix.Width + x] = matrix[x, y] ? Foreground : Background;
			return pixels;
		}
	}
}

// Stand-in for the Vuforia AR SDK (Vuforia): the camera device and its images. No camera exists; images are the ones a test presents.
// Stand-in entry points (for tests):
//   CameraDevice.Instance.PresentImage(byte[] aPixels, int aWidth, int aHeight, Image.PIXEL_FORMAT aFormat = Image.PIXEL_FORMAT.GRAYSCALE)
//     sets the frame that GetCameraImage hands out (while the camera runs and that format is enabled by SetFrameFormat);
//   CameraDevice.Instance.ClearImage() removes it. The camera runs from the start (as Vuforia starts it with the AR scene).
using System.Collections.Generic;

namespace Vuforia
{
	public class Image
	{
		public enum PIXEL_FORMAT
		{
			UNKNOWN_FORMAT = 0,
			RGB565 = 1,
			RGB888 = 2,
			GRAYSCALE = 4,
			YUV = 8,
			RGBA8888 = 16
		}

		public byte[] Pixels { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public PIXEL_FORMAT PixelFormat { get; set; }
	}

	public class CameraDevice
	{
		public enum FocusMode
		{
			FOCUS_MODE_NORMAL,
			FOCUS_MODE_TRIGGERAUTO,
			FOCUS_MODE_CONTINUOUSAUTO,
			FOCUS_MODE_INFINITY,
			FOCUS_MODE_MACRO
		}

		private static readonly CameraDevice mInstance = new CameraDevice();
		private readonly HashSet<Image.PIXEL_FORMAT> mFormats = new HashSet<Image.PIXEL_FORMAT>();
		private Image mImage;

		public static CameraDevice Instance { get { return mInstance; } }

		public bool IsActive { get; private set; } = true;

		public bool Start()
		{
			IsActive = true;
			return true;
		}

		public bool Stop()
		{
			IsActive = false;
			return true;
		}

		public bool SetFocusMode(FocusMode aMode)
		{
			return true;
		}

		public bool SetFrameFormat(Image.PIXEL_FORMAT aFormat, bool aEnabled)
		{
			if (aEnabled)
				mFormats.Add(aFormat);
			else
				mFormats.Remove(aFormat);
			return true;
		}

		public Image GetCameraImage(Image.PIXEL_FORMAT aFormat)
		{
			Image image = mImage;
			if (!IsActive || image == null || image.PixelFormat != aFormat || !mFormats.Contains(aFormat))
				return null;
			return image;
		}

		#region Stand-in entry points
		public void PresentImage(byte[] aPixels, int aWidth, int aHeight, Image.PIXEL_FORMAT aFormat = Image.PIXEL_FORMAT.GRAYSCALE)
		{
			mImage = new Image { Pixels = aPixels, Width = aWidth, Height = aHeight, PixelFormat = aFormat };
		}

		public void ClearImage()
		{
			mImage = null;
		}
		#endregion
	}
}

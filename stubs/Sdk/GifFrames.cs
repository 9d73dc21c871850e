// Stand-in for Gif2Textures' GifFrames: decodes a GIF's first frame with SixLabors.ImageSharp 2.1.13
// into a Texture2D of the frame's size (the engine stand-in keeps no pixels).
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Metadata;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace Gif2Textures
{
	public class GifFrames
	{
		Texture2D mFrame;
		float mDelay;

		// Leaves no frame when the data is not a readable GIF.
		public void Load(Stream stream, bool loop)
		{
			mFrame = null;
			try
			{
				using (Image<Rgba32> image = Image.Load<Rgba32>(stream, new GifDecoder { DecodingMode = FrameDecodingMode.First }))
				{
					mFrame = new Texture2D(image.Width, image.Height);
					mDelay = image.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay / 100f;
				}
			}
			catch (ImageFormatException e)
			{
				Debug.LogWarning("GifFrames: " + e.Message);
			}
		}

		public bool GetNextFrame(out Texture2D frame, out float delay)
		{
			frame = mFrame;
			delay = mDelay;
			return frame != null;
		}
	}
}

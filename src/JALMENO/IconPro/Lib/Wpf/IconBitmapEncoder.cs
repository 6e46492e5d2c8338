/*
 * Writes the frames gathered in the inherited _Frames collection into one ICON-typed Core.File and
 * then to the output stream. Each frame is encoded with UsePngCompression passed through and
 * parsed back into a Core.Frame. Frames that carry an iconImage get a rebuilt AND mask and some
 * zeroed header fields first.
 */
using System.Windows.Media.Imaging;
using JALMENO.IconPro.Lib.Core;
using System;
using System.IO;
namespace JALMENO.IconPro.Lib.Wpf
{
	public class IconBitmapEncoder : Codec
	{
		private bool _UsePngCompression = true;
		public bool UsePngCompression
		{
			get
			{
				return _UsePngCompression;
			}
			set
			{
				_UsePngCompression = value;
			}
		}

		public void Save(Stream Output)
		{
			JALMENO.IconPro.Lib.Core.File F = new JALMENO.IconPro.Lib.Core.File();
			F.Type = FileType.ICON;
			foreach (BitmapFrame Frame in _Frames)
			{
				var FrameByteArray = GetImageFrameBuffer(Frame, this.UsePngCompression);
				JALMENO.IconPro.Lib.Core.Frame Frame_ = JALMENO.IconPro.Lib.Core.Frame.Create(FrameByteArray);
				if (Frame_.iconImage != null)
				{
					// The AND mask starts empty and is passed by ref to Helpers.MASK, together
					// with the XOR data, both strides, the size and the colour table.
					Frame_.iconImage.icAND = new byte[0];
					Helpers.MASK(Frame_.BitsPerPixel, ref Frame_.iconImage.icXOR, ref Frame_.iconImage.icAND, Frame_.iconImage.AndStride, Frame_.iconImage.XorStride, Frame_.Width, Frame_.Height, Frame_.iconImage.icColors);
					Frame_.iconImage.icHeader.biClrImportant = 0;
					Frame_.iconImage.icHeader.biClrUsed = 0;
					Frame_.iconImage.icHeader.biXPelsPerMeter = 0;
					Frame_.iconImage.icHeader.biYPelsPerMeter = 0;
				}
				F.Frames.Add(Frame_);
			}
			F.Write(Output);
		}
	}
}

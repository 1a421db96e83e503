// Stand-in for ImageBehavior of the WpfAnimatedGif package, which the package registry does not
// serve. It holds only the member the program calls: SetAnimatedSource, which plays the frames of
// a GIF on an Image, over and over, and shows any other source as it is.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace SoftphoneGUI2
{
    static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource source)
        {
            // Any running animation is removed first, so null clears the image.
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = source;

            BitmapImage bitmap = source as BitmapImage;
            if (bitmap == null || bitmap.UriSource == null || !bitmap.UriSource.ToString().EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            GifBitmapDecoder decoder = new GifBitmapDecoder(bitmap.UriSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            ObjectAnimationUsingKeyFrames animation = new ObjectAnimationUsingKeyFrames();
            TimeSpan time = TimeSpan.Zero;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(time)));
                time += FrameDelay(frame);
            }
            animation.Duration = time;
            animation.RepeatBehavior = RepeatBehavior.Forever;
            image.BeginAnimation(Image.SourceProperty, animation);
        }

        // The GIF's delay is in hundredths of a second; a missing or zero delay plays at 10 per second.
        private static TimeSpan FrameDelay(BitmapFrame frame)
        {
            BitmapMetadata metadata = frame.Metadata as BitmapMetadata;
            object delay = (metadata != null && metadata.ContainsQuery("/grctlext/Delay")) ? metadata.GetQuery("/grctlext/Delay") : null;
            int centiseconds = (delay is ushort) ? (ushort)delay : 0;
            return TimeSpan.FromMilliseconds((centiseconds > 0 ? centiseconds : 10) * 10);
        }
    }
}

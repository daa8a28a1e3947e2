// Stand-in for the native-plugins share service: prints the shared text and image path and answers "closed".
using System;
using System.IO;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult
    {
        CLOSED
    }

    public delegate void SharingCompletion(eShareResult result);

    public class ShareSheet
    {
        public string Text { get; set; }

        public string ImagePath { get; private set; }

        public void AttachImageAtPath(string path)
        {
            ImagePath = path;
        }
    }

    public class NativeUIService
    {
        public void SetPopoverPointAtLastTouchPosition()
        {
        }
    }

    public class SharingService
    {
        /// <summary>Host-facing: the image path of the last shared sheet.</summary>
        public string LastImagePath { get; private set; }

        /// <summary>
        /// Unlike the native share sheet, nothing is shown: the text and path are printed, and
        /// onCompletion gets CLOSED at once.
        /// </summary>
        public void ShowView(ShareSheet sheet, SharingCompletion onCompletion)
        {
            if (sheet.ImagePath != null && !File.Exists(sheet.ImagePath))
            {
                throw new FileNotFoundException("Shared image not found", sheet.ImagePath);
            }
            LastImagePath = sheet.ImagePath;
            Console.WriteLine("share: " + sheet.Text + " " + sheet.ImagePath);
            if (onCompletion != null)
            {
                onCompletion(eShareResult.CLOSED);
            }
        }

        internal void Clear()
        {
            LastImagePath = null;
        }
    }

    public static class NPBinding
    {
        public static NativeUIService UI { get; } = new NativeUIService();

        public static SharingService Sharing { get; } = new SharingService();
    }
}

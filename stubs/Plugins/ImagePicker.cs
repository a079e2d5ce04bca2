// Stand-in for the device's image picker plug-in (ImageVideoContactPicker): it answers with the
// image file that the start's setting names, or is cancelled when none is set.
using System;
using UnityEngine;

namespace ImageVideoContactPicker
{
    public static class PickerEventListener
    {
        public static event Action<string> onImageSelect;
        public static event Action<string, Texture2D> onImageLoad;
        public static event Action<string> onError;
        public static event Action onCancel;

        internal static void Answer(string imagePath)
        {
            if (string.IsNullOrEmpty(imagePath))
            {
                onCancel?.Invoke();
            }
            else
            {
                onImageSelect?.Invoke(imagePath);
            }
        }
    }

    public static class AndroidPicker
    {
        // Stand-in only: the image the player picks.
        public static string imagePath;

        public static void BrowseImage(bool cropping, int aspectX, int aspectY)
        {
            PickerEventListener.Answer(imagePath);
        }
    }
}

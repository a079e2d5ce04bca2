// Stand-in for the device's image picker plug-in (ImageVideoContactPicker).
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
    }

    public static class AndroidPicker
    {
        public static void BrowseImage(bool cropping, int aspectX, int aspectY)
        {
            throw new NotImplementedException("issue 4");
        }
    }
}

/*
 * Connects the ImageVideoContactPicker gallery picker to login. BrowseImage opens the Android
 * picker, and the chosen file path is handed to LogInManager.UpdatePicture; load, error and cancel
 * events are only logged. The handlers are attached to the picker's static events in OnEnable and
 * removed in OnDisable, so only an enabled instance reacts.
 */
using UnityEngine;
using ImageVideoContactPicker;
using UnityEngine.UI;

public class ImageBrowser : MonoBehaviour
{
    public static ImageBrowser _instance;

    void Awake()
    {
        // The last instance to wake becomes _instance and replaces any earlier one.
        _instance = this;
    }

    void OnEnable()
    {
        PickerEventListener.onImageSelect += OnImageSelect;
        PickerEventListener.onImageLoad += OnImageLoad;
        PickerEventListener.onError += OnError;
        PickerEventListener.onCancel += OnCancel;
    }

    void OnDisable()
    {
        PickerEventListener.onImageSelect -= OnImageSelect;
        PickerEventListener.onImageLoad -= OnImageLoad;
        PickerEventListener.onError -= OnError;
        PickerEventListener.onCancel -= OnCancel;
    }

    /// <summary>
    /// This method open gallery to pick up an image.
    /// </summary>
    public void BrowseImage()
    {
        AndroidPicker.BrowseImage(false, 1, 1);
    }

    private void OnImageSelect(string imgPath)
    {
        LogInManager._instance.UpdatePicture(imgPath);
        Debug.Log("Image Location : " + imgPath);
    }

    private void OnImageLoad(string imgPath, Texture2D tex)
    {
        Debug.Log("Image Location : " + imgPath);
    }

    private void OnError(string errorMsg)
    {
        Debug.Log("Error : " + errorMsg);
    }

    private void OnCancel()
    {
        Debug.Log("Cancel by user");
    }
}

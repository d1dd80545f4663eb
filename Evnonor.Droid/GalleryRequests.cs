namespace Evnonor.Droid
{
    /// <summary>
    /// Request codes of the photo pickers
    /// </summary>
    public enum GalleryRequests
    {
        CameraImageCapture = 0,
        SelectPictureFromGallery = 1
    }
}
